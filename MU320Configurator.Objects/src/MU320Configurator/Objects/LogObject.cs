/*
 * Holds one device log entry together with its raw line and any parse exception, and builds an
 * error message for lines that failed to parse.
 */
using System;

namespace MU320Configurator.Objects
{
    /// <summary>
    /// Device Log Class Object
    /// </summary>
    public class LogObject
    {
        /// <summary>
        /// Time Stamp of Log.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Value { get; set; }
        public string[] Parameters { get; set; }
        public Exception Exception { get; set; }
        public uint LineNumber { get; set; }
        public uint EventID { get; set; }
        public string LineText { get; set; }
        /// <summary>
        /// True only when no exception was recorded, so storing an Exception is what marks the
        /// entry as failed.
        /// </summary>
        public bool ParseSuccess { get { return Exception == null; } }

        /// <summary>
        /// For example, file "a.log", LineNumber 12 and LineText "x" give "... a.log - Line: 12 -
        /// Value: x".
        /// </summary>
        public string InvalidLogFormatMessage(string filename)
        {
            string cloneString = "Invalid log format on device log file: {0} - Line: {1} - Value: {2}";
            string lineNumberString = LineNumber.ToString();
            return string.Format(cloneString, filename, lineNumberString, LineText);
        }
    }
}
