namespace Components.ReportControlBlock.Util
{
    /// <summary>
    /// Constants
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Report Control Min Integrit Period
        /// </summary>
        public const int REPORT_CONTROL_MIN_INTEGRIT_PERIOD = 1000;

        /// <summary>
        /// Report Control Max Integrit Period
        /// </summary>
        public const int REPORT_CONTROL_MAX_INTEGRIT_PERIOD = 3600000;

        /// <summary>
        /// Report Control Min Buffer Time
        /// </summary>
        public const int REPORT_CONTROL_MIN_BUFFER_TIME = 1;

        /// <summary>
        /// Report Control Max Buffer Time
        /// </summary>
        public const int REPORT_CONTROL_MAX_BUFFER_TIME = 3600000;

        /// <summary>
        /// Report Control Min Instances
        /// </summary>
        public const int REPORT_CONTROL_MIN_INSTANCES = 1;

        /// <summary>
        /// Max length Message Name
        /// </summary>
        public const int MAX_LENGTH_MESSAGE_NAME = 32;
    }
}
