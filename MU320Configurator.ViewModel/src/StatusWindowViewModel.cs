using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the status window: the device's live values (voltages, temperature, health,
    /// links, synchronisation and PTP state) from "muget monitor", read when the window opens and
    /// every few seconds while it stays open.
    /// </summary>
    public class StatusWindowViewModel : MonitoringViewModelBase
    {
        #region Properties

        /// <summary>
        /// True when the device gave no battery voltage on the first read; the window then drops
        /// the battery column.
        /// </summary>
        public bool VBATDisabled { get; private set; }

        public decimal VBATValue { get { return EquipmentStatus.VBATValue; } }
        public decimal Voltage_12_0 { get { return EquipmentStatus.Voltage_12_0; } }
        public decimal Voltage_1_2 { get { return EquipmentStatus.Voltage_1_2; } }
        public decimal Voltage_1_3 { get { return EquipmentStatus.Voltage_1_3; } }
        public decimal Voltage_2_5 { get { return EquipmentStatus.Voltage_2_5; } }
        public decimal Voltage_3_3 { get { return EquipmentStatus.Voltage_3_3; } }
        public decimal Voltage_5_0 { get { return EquipmentStatus.Voltage_5_0; } }
        public decimal InternalTemperature { get { return EquipmentStatus.InternalTemperature; } }
        public bool Eth0 { get { return EquipmentStatus.Eth0; } }
        public bool Eth1 { get { return EquipmentStatus.Eth1; } }
        public bool AlarmRelay { get { return EquipmentStatus.Alarm_Relay; } }
        public int TimeSource { get { return EquipmentStatus.TimeSource; } }
        public bool TimeTraceable { get { return EquipmentStatus.TimeTraceable; } }
        public decimal UTCOffset { get { return EquipmentStatus.UTCOffset; } }
        public bool UTCOffsetIsValid { get { return EquipmentStatus.UTCOffsetIsValid; } }
        public uint GMTimeAccuracy { get { return EquipmentStatus.GMTimeAccuracy; } }
        public string GMClockIdentity { get { return EquipmentStatus.GMClockIdentity; } }
        public decimal OffsetFromMasterInSec { get { return EquipmentStatus.OffsetFromMasterInSec; } }
        public decimal OffsetFromMasterInNanoSec { get { return EquipmentStatus.OffsetFromMasterInNanoSec; } }
        public int Port1State { get { return EquipmentStatus.Port1State; } }
        public int Port2State { get { return EquipmentStatus.Port2State; } }

        /// <summary>
        /// The PTP values are read only while PTP (time source 1) synchronises the device.
        /// </summary>
        public bool IsPTP { get { return EquipmentStatus.TimeSource == 1; } }

        /// <summary>
        /// The device's date and time in the language of the program.
        /// </summary>
        public string Date { get { return EquipmentStatus.GetTranslatedDate(EquipmentStatus.Date); } }

        public string Synch
        {
            get
            {
                switch (EquipmentStatus.Synch)
                {
                    case EquipmentStatus.ESynch.global:
                        return Resources.Global;
                    case EquipmentStatus.ESynch.local:
                        return Resources.Local;
                    default:
                        return Resources.Without_Synch;
                }
            }
        }

        public string PhyHealth
        {
            get
            {
                switch (EquipmentStatus.PhyHealth)
                {
                    case EquipmentStatus.EPhyHealth.OK:
                        return Resources.Ok;
                    case EquipmentStatus.EPhyHealth.WARN:
                        return Resources.Warning;
                    default:
                        return Resources.Alarm;
                }
            }
        }

        #endregion

        #region Constructor

        public StatusWindowViewModel() : base(true)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the status at once, so the window opens with the device's values, and starts
        /// the refresh.
        /// </summary>
        public void Connect()
        {
            ShowResult(ReadValues());
            VBATDisabled = EquipmentStatus.VBATValue == 0;
        }

        /// <summary>
        /// Stops the refresh; with close true it also closes the window.
        /// </summary>
        public void CloseStatus(bool close = true)
        {
            CloseWindow(close);
        }

        protected override MUResult ReadValues()
        {
            return EquipmentStatus.UpdateEquipmentStatus(Parameters.CommunicationConnection);
        }

        protected override void ShowValues()
        {
            RaisePropertyChanged(string.Empty);
        }

        protected override string ReadErrorMessage
        {
            get { return Resources.Error_reading_status_values; }
        }

        #endregion
    }
}
