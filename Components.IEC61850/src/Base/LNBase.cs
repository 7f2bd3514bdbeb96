using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Components.IEC61850.Util;
using IEC61850.SCL;
using NLog;

namespace Components.IEC61850.Base
{
    /// <summary>
    /// A logical node of the device as the logic sees it. A subclass declares its data objects as
    /// public DOIBase fields; they make up the public DOI list, in declaration order, and get their
    /// full names when the node is built. Load and LoadShortAddress tie them to the LN of the loaded
    /// SCL, found by LD instance, prefix, class and instance.
    /// </summary>
    public class LNBase
    {
        private static Logger logger = LogManager.GetLogger("Components.IEC61850.Base.LNBase");

        #region Properties

        public string lnClass { get; private set; }
        public string prefix { get; set; }
        public string inst { get; private set; }
        public string lnType { get; private set; }
        public string ldInst { get; private set; }

        /// <summary>
        /// Prefix, class and instance, e.g. "CMDOUTGGIO1".
        /// </summary>
        public string name { get { return string.Format("{0}{1}{2}", prefix, lnClass, inst); } }

        /// <summary>
        /// The name under which the logic tree shows the node, the same as <see cref="name"/>.
        /// </summary>
        public string lnName { get { return name; } }

        /// <summary>
        /// The public DOI fields of the subclass; a subclass may add more before calling
        /// <see cref="SetFullName"/> again.
        /// </summary>
        protected readonly List<DOIBase> publicDoiList;

        #endregion

        #region Constructor

        /// <summary>
        /// The subclass's field initializers have run before this constructor, so its DOI fields
        /// are already set here.
        /// </summary>
        public LNBase(string lnClass, string prefix, string lnInst, string lnType, string ldInst)
        {
            this.lnClass = lnClass;
            this.prefix = prefix ?? string.Empty;
            this.inst = lnInst;
            this.lnType = lnType;
            this.ldInst = ldInst;

            publicDoiList = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(o => typeof(DOIBase).IsAssignableFrom(o.FieldType))
                .Select(o => (DOIBase)o.GetValue(this))
                .Where(o => o != null)
                .ToList();

            SetFullName();
        }

        #endregion

        #region Public methods

        public void SetFullName()
        {
            foreach (DOIBase doi in publicDoiList)
            {
                doi.SetFullName(ldInst, prefix, lnClass, inst);
            }
        }

        public List<DOIBase> GetDOList()
        {
            return publicDoiList;
        }

        /// <summary>
        /// Ties each DOI to the DOI of the same name in the SCL and reads its description. False
        /// when the LN is not in the SCL.
        /// </summary>
        public bool Load(OpenSCL.Object sclObject)
        {
            tLN ln = FindLN(sclObject);
            if (ln == null)
                return false;

            foreach (DOIBase doi in publicDoiList)
            {
                tDOI sclDoi = FindDOI(ln, doi.name);
                if (sclDoi != null)
                    doi.Load(sclDoi);
            }

            return true;
        }

        /// <summary>
        /// Reads the short address of each stVal from the SCL. False when the LN is not in the SCL.
        /// </summary>
        public bool LoadShortAddress(OpenSCL.Object sclObject)
        {
            tLN ln = FindLN(sclObject);
            if (ln == null)
                return false;

            foreach (DOIBase doi in publicDoiList)
            {
                doi.LoadShortAddress(FindDOI(ln, doi.name));
            }

            return true;
        }

        #endregion

        #region Private methods

        private tLN FindLN(OpenSCL.Object sclObject)
        {
            tLN ln = SCLObjectManagerBase.GetLN(sclObject, ldInst, prefix, lnClass, inst);
            if (ln == null)
                logger.Error(string.Format("Logical node {0} not found in logical device {1}.", name, ldInst));

            return ln;
        }

        private static tDOI FindDOI(tLN ln, string doiName)
        {
            return ln.DOI != null ? ln.DOI.FirstOrDefault(o => o.name == doiName) : null;
        }

        #endregion
    }
}
