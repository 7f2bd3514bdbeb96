using MU320Configurator.Util.Language;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Validity of a value; members take implicit values Good=0, Invalid=1, Questionable=2, so
    /// reordering renumbers them.
    /// </summary>
    public enum ValidityType
    {
        /// <summary>
        /// The value is Good
        /// </summary>
        Good,
        /// <summary>
        /// The value is invalid
        /// </summary>
        Invalid,
        /// <summary>
        /// The value is Questionable
        /// </summary>
        Questionable,
        /// <summary>
        /// The validity bits hold a reserved combination
        /// </summary>
        Reserved
    }
}
