using MU320Configurator.Util.Language;

namespace MU320Configurator.Util
{
    /// <summary>
    /// An enumeration of all analog types
    /// </summary>
    public enum AnalogType
    {
        /// <summary>
        /// Current type
        /// </summary>
        Current,

        /// <summary>
        /// Voltage type
        /// </summary>
        Voltage,

        // The names the callers use.
        Cur = Current, Volt = Voltage
    }
}
