namespace Components.IEC61850.Base
{
    /// <summary>
    /// A data attribute of a data object instance, named the way the logic and its internal event
    /// table name it: "ldInst/prefixLnClassLnInst.DO.DA", e.g. "CTRL/CMDOUTGGIO1.Ind1.stVal".
    /// </summary>
    public class DABase
    {
        #region Properties

        public string name { get; private set; }

        /// <summary>
        /// Full name with the LN prefix; set by <see cref="SetFullName"/>.
        /// </summary>
        public string fullName { get; private set; }

        /// <summary>
        /// Full name without the LN prefix, e.g. "CB01/XCBR1.EEHealth.stVal".
        /// </summary>
        public string fullNameNoPrefix { get; private set; }

        public string parentDoiName { get; private set; }

        /// <summary>
        /// Description (user label) of the parent DOI, as the callers copy it here.
        /// </summary>
        public string parentDoiDescription { get; set; }

        /// <summary>
        /// LN class and instance of the parent LN, e.g. "GGIO1".
        /// </summary>
        public string parentLnNameNoPrefix { get; private set; }

        /// <summary>
        /// Short address of the DAI in the SCL; empty until loaded.
        /// </summary>
        public string sAddr { get; set; }

        #endregion

        public DABase(string name)
        {
            this.name = name;
            sAddr = string.Empty;
        }

        public void SetFullName(string ldInst, string prefix, string lnClass, string lnInst, string doiName)
        {
            parentDoiName = doiName;
            parentLnNameNoPrefix = string.Format("{0}{1}", lnClass, lnInst);
            fullName = string.Format("{0}/{1}{2}.{3}.{4}", ldInst, prefix, parentLnNameNoPrefix, doiName, name);
            fullNameNoPrefix = string.Format("{0}/{1}.{2}.{3}", ldInst, parentLnNameNoPrefix, doiName, name);
        }
    }
}
