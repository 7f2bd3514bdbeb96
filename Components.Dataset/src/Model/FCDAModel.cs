using IEC61850.SCL;

namespace Components.Dataset.Model
{
    public static class FCDAModel
    {
        /// <summary>
        /// Reference of a dataset member with its functional constraint, e.g.
        /// "CTRL/BININGGIO1.Ind1.stVal [ST]"; the attribute part is left out when the member is a
        /// whole data object.
        /// </summary>
        public static string GetFCDAText(tFCDA fcda)
        {
            string text = string.Format("{0}/{1}{2}{3}.{4}", fcda.ldInst, fcda.prefix, fcda.lnClass, fcda.lnInst, fcda.doName);

            if (!string.IsNullOrEmpty(fcda.daName))
                text = string.Format("{0}.{1}", text, fcda.daName);

            return string.Format("{0} [{1}]", text, fcda.fc);
        }
    }
}
