using MU320Configurator.Model;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the local time settings kept in the LTIM node of the BASE device: the time zone
    /// (automatic from the time source or a manual UTC offset) and daylight saving time
    /// (disabled, automatic or manual start and end).
    /// </summary>
    public class LocalTimeSettingsViewModel : EditorViewModelBase
    {
        private Synchronization synchronization;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Local_Time_Settings; } }
        public string TimezoneLabel { get { return Properties.Resources.Timezone; } }
        public string UTCOffsetLabel { get { return Properties.Resources.UTC_Offset; } }
        public string DaylightSavingTimeLabel { get { return Properties.Resources.Daylight_saving_time; } }
        public string AutoLabel { get { return Properties.Resources.Auto_IRIG_B_with_extensions_or_PTP; } }
        public string ManualLabel { get { return Properties.Resources.Manual; } }
        public string DisabledLabel { get { return Properties.Resources.Disabled; } }
        public string StartLabel { get { return Properties.Resources.Start; } }
        public string EndsLabel { get { return Properties.Resources.Ends; } }

        #endregion

        #region ItemSource

        /// <summary>
        /// Whole-hour offsets from UTC-12 to UTC+14.
        /// </summary>
        public List<int> UTCOffsetItemSource { get { return Enumerable.Range(-12, 27).ToList(); } }
        public List<int> HourItemSource { get { return Enumerable.Range(0, 24).ToList(); } }
        public List<int> MinuteItemSource { get { return Enumerable.Range(0, 60).ToList(); } }
        public Dictionary<int, string> WeekItemSource { get { return Synchronization.GetWeeksOfMonth(); } }
        public Dictionary<int, string> DayOfWeekItemSource { get { return Synchronization.GetDaysOfWeek(); } }
        public Dictionary<int, string> MonthItemSource { get { return Synchronization.GetMonthsOfYear(); } }

        #endregion

        /// <summary>
        /// The settings being edited; the view binds to its time zone and daylight saving
        /// properties.
        /// </summary>
        public Synchronization Synchronization
        {
            get { return synchronization; }
            private set
            {
                synchronization = value;
                RaisePropertyChanged("Synchronization");
            }
        }

        public LocalTimeSettingsViewModel()
        {
            Load();
        }

        #region Public Methods

        protected override void OkClick()
        {
            if (Synchronization.ManualDst)
            {
                try
                {
                    Synchronization.ValidateLocalTimeSettings();
                }
                catch (Exception ex)
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                    return;
                }

                // The manual start and end nodes are taken from the template, since a
                // configuration without manual dates holds none to write into.
                Synchronization.LoadDaylightTimeDatesFromDefault();
            }
            else
            {
                Synchronization.RemoveDaylightTimeManual();
            }

            Synchronization.SaveLocalTimeSettings();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            Synchronization synch = new Synchronization();
            synch.LoadLocalTimeSettings();
            Synchronization = synch;
        }
    }
}
