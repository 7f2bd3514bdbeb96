using MU320Configurator.Util.Language;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Enumeration of possible log source quality type
    /// </summary>
    public enum SourceQualityType
    {
        /// <summary>
        /// Process source type
        /// </summary>
        Process,

        /// <summary>
        /// Substituted source type
        /// </summary>
        Substituted,
    }
}
