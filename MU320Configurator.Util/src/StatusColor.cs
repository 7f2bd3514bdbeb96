using MU320Configurator.Util.Language;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Enumeration with all colours for state
    /// </summary>
    public enum StatusColor
    {
        /// <summary>
        /// Used colour type
        /// </summary>
        Used,

        /// <summary>
        /// Unused colour type
        /// </summary>
        Unused,

        /// <summary>
        /// Regular colour type
        /// </summary>
        Regular,

        /// <summary>
        /// Alert status colour type
        /// </summary>
        Alert,

        /// <summary>
        /// Warning (yellow) colour type
        /// </summary>
        Yellow
    }
}
