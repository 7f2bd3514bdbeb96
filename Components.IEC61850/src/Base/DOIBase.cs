using System.Linq;
using IEC61850.SCL;

namespace Components.IEC61850.Base
{
    /// <summary>
    /// A data object instance of an LN with its status value (stVal). It is tied to the DOI of the
    /// loaded SCL by <see cref="Load"/>, whose description it shows.
    /// </summary>
    public abstract class DOIBase
    {
        private tDOI sclDOI;

        public string name { get; private set; }

        /// <summary>
        /// Description (user label) of the DOI in the SCL.
        /// </summary>
        public string description { get; set; }

        public readonly DABase stVal = new DABase("stVal");

        protected DOIBase(string name)
        {
            this.name = name;
        }

        public void SetFullName(string ldInst, string prefix, string lnClass, string lnInst)
        {
            stVal.SetFullName(ldInst, prefix, lnClass, lnInst, name);
        }

        /// <summary>
        /// Ties the object to its DOI in the SCL and reads its description.
        /// </summary>
        public void Load(tDOI doi)
        {
            sclDOI = doi;
            description = doi.desc;
        }

        /// <summary>
        /// Reads the description again from the DOI it was loaded from (the user label may have
        /// changed) and hands it on to stVal.
        /// </summary>
        public void SetDescription()
        {
            if (sclDOI != null)
                description = sclDOI.desc;

            stVal.parentDoiDescription = description;
        }

        /// <summary>
        /// Takes the short address of stVal from the DAI of the same name; empty when there is none.
        /// </summary>
        public void LoadShortAddress(tDOI doi)
        {
            tDAI dai = doi != null && doi.DAI != null ? doi.DAI.FirstOrDefault(o => o.name == stVal.name) : null;
            stVal.sAddr = dai != null && dai.sAddr != null ? dai.sAddr : string.Empty;
        }
    }
}
