using Components.Base.Properties;

namespace Components.Base.ViewModel
{
    /// <summary>
    /// Texts that several editors show.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The tooltip of a name or user label box: the characters it takes.
        /// </summary>
        public static string GetNameToolTip()
        {
            return string.Format("{0}: a-z, A-Z, 0-9, _", Resources.Allowed_Characters);
        }
    }
}
