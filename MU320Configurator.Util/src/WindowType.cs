using MU320Configurator.Util.Language;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Enumeration with all pages of application
    /// </summary>
    public enum WindowType
    {
        /// <summary>
        /// LOG window
        /// </summary>
        Log = 1,

        /// <summary>
        /// STATUS window
        /// </summary>
        Status,

        /// <summary>
        /// HMI window
        /// </summary>
        HMI,

        /// <summary>
        /// ADMIN TOOLS window
        /// </summary>
        AdminTools,

        /// <summary>
        /// AUTHENTICATION window
        /// </summary>
        Authentication,

        /// <summary>
        /// GENERAL INFORMATION window
        /// </summary>
        GeneralInformation,

        /// <summary>
        /// Binary Monitoring window
        /// </summary>
        BinaryMonitoring,

        /// <summary>
        /// Analog Monitoring window
        /// </summary>
        AnalogMonitoring,

        /// <summary>
        /// GOOSE SUBSCRIBER window
        /// </summary>
        GooseSubscriber,

        // The names the callers use for the same windows.
        Status_Monitoring = Status, HMIStatus = Status,
        General_Information = GeneralInformation,
        Binarys_Monitoring = BinaryMonitoring,
        Analog_Monitoring = AnalogMonitoring,
        GOOSE_Subscriber_Monitoring = GooseSubscriber, SubscribedIEDsMonitoring = GooseSubscriber,
        UserLogged = Authentication, ConnectionDialog = Authentication, Login = Authentication
    }
}
