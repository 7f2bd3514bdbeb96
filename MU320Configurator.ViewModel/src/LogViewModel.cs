using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using Services;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the log window: the device's event log (general_log and general_log.old),
    /// newest first, filtered by event codes, with the time between two selected records, read
    /// again every few seconds while auto refresh is on and nothing is selected.
    /// </summary>
    public class LogViewModel : MonitoringViewModelBase
    {
        #region Members

        private List<LogObject> records = new List<LogObject>();
        private List<LogObject> readRecords;
        private List<LogObject> logRecords = new List<LogObject>();
        private bool wrongFormat;
        private bool firstRead = true;
        private string codes;
        private string timestampDifference = string.Empty;
        private bool autoRefresh = true;

        #endregion

        #region Properties

        /// <summary>
        /// The records shown: those whose code the filter takes.
        /// </summary>
        public List<LogObject> LogRecords
        {
            get { return logRecords; }
            private set
            {
                logRecords = value;
                RaisePropertyChanged("LogRecords");
            }
        }

        /// <summary>
        /// The code filter: codes separated by commas, a '?' standing for any character; a code
        /// without '?' is padded to three digits as the log's codes are ("6" takes "006"). Empty
        /// shows every record.
        /// </summary>
        public string Codes
        {
            get { return codes; }
            set
            {
                codes = value;
                RaisePropertyChanged("Codes");
                ApplyFilter();
            }
        }

        /// <summary>
        /// The time between the two selected records, empty unless two are selected.
        /// </summary>
        public string TimestampDifference
        {
            get { return timestampDifference; }
            private set
            {
                timestampDifference = value;
                RaisePropertyChanged("TimestampDifference");
            }
        }

        /// <summary>
        /// The user's auto refresh switch.
        /// </summary>
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                autoRefresh = value;
                RaisePropertyChanged("AutoRefresh");
            }
        }

        /// <summary>
        /// Set by the window: false while records are selected, so a refresh does not drop the
        /// selection.
        /// </summary>
        public bool AutoRefreshEnabled { get; set; }

        protected override bool RefreshAllowed
        {
            get { return AutoRefresh && AutoRefreshEnabled; }
        }

        protected override string ReadErrorMessage
        {
            get { return Resources.Unable_to_receive_log_from_device; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts reading the log at once.
        /// </summary>
        public LogViewModel() : base(true)
        {
            AutoRefreshEnabled = true;
            UpdateValues();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the time between two records, whichever comes first; anything but two records
        /// clears it.
        /// </summary>
        public void UpdateTimestampDifference(object first, object second)
        {
            LogObject firstRecord = first as LogObject;
            LogObject secondRecord = second as LogObject;
            TimestampDifference = firstRecord != null && secondRecord != null
                ? (firstRecord.TimeStamp - secondRecord.TimeStamp).Duration().ToString(@"d\.hh\:mm\:ss\.fff")
                : string.Empty;
        }

        /// <summary>
        /// Stops the refresh; with close true it also closes the window.
        /// </summary>
        public void CloseLog(bool close = true)
        {
            CloseWindow(close);
        }

        /// <summary>
        /// Records in a wrong format are left out and still count as a good read.
        /// </summary>
        protected override MUResult ReadValues()
        {
            List<LogObject> list = new List<LogObject>();
            MUResult result = Log.ReadLogRecords(Parameters.CommunicationConnection, ref list);
            wrongFormat = result == MUResult.WrongLogFormat;
            readRecords = list;
            return wrongFormat ? MUResult.Success : result;
        }

        protected override void ShowValues()
        {
            records = readRecords;
            ApplyFilter();

            // The wrong format is told once, and the code filter takes the focus once the first
            // records are there.
            if (firstRead)
            {
                firstRead = false;
                if (wrongFormat)
                    GetService<IMessageBoxService>().ShowInfoMessage(Resources.There_are_records_with_invalid_format_See_log_for_details);
                RaiseSetFocusRequested("Codes");
            }
        }

        private void ApplyFilter()
        {
            List<Regex> filters = (Codes ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(code => code.Contains("?") ? code : code.PadLeft(3, '0'))
                .Select(code => new Regex("^" + Regex.Escape(code).Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase))
                .ToList();

            LogRecords = filters.Count == 0 ? records : records.Where(record => filters.Any(filter => filter.IsMatch(record.Code))).ToList();
        }

        #endregion
    }
}
