namespace MU320Configurator.Util
{
    /// <summary>
    /// Enumeration of possible logic matrix's states
    /// </summary>
    public enum MatrixStatus
    {
        /// <summary>
        /// Enabled state
        /// </summary>
        Enabled,

        /// <summary>
        /// Disabled state
        /// </summary>
        Disabled
    }
}
