/*
 * View model for the HMI window: it exposes localized labels, six commands that open monitoring
 * dialogs, status-bar and connected-device text, and two flags that show or hide parts of the
 * view. The constructor loads equipment information if it is not yet loaded, subscribes to
 * mediator messages for closing and for identification updates, and derives the flags from that
 * information. Each command opens its dialog only while the device connection is up; otherwise it
 * does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Commands;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Objects;
using MU320Configurator.Util.Properties;


namespace MU320Configurator.ViewModel
{
    public class HMIWindowViewModel : ControlViewModelBase
    {
        #region Members
        private string statusBarText;
        private string connectedDevice;
        private bool hasAnalog;
        private bool isNotBaseCfgVersion;
        #endregion

        #region Bindable Properties
        /// <summary>
        /// Each label re-reads the resource on every get and never raises a change notification, so
        /// the view keeps whatever text it read when it bound.
        /// </summary>
        public string HMILabel { get { return Resources.HMI; } }
        public string StatusLabel { get { return Resources.Status; } }
        public string GeneralInformationLabel { get { return Resources.General_Information; } }
        public string BinaryMonitoringLabel { get { return Resources.Binary_Monitoring; } }
        public string AnalogMonitoringLabel { get { return Resources.Analog_Monitoring; } }
        public string LogLabel { get { return Resources.Log; } }
        public string GOOSESubscriberMonitoringLabel { get { return Resources.GOOSE_Subscriber_Monitoring; } }
       
        #endregion

        #region Commands
        /// <summary>
        /// Backing field for the lazily built command: the RelayCommand is created on the first
        /// read of StatusCommand and the same instance is returned afterwards.
        /// </summary>
        private ICommand statusCommand;
        public ICommand StatusCommand
        {
            get
            {
                if (statusCommand == null)
                {
                    statusCommand = new RelayCommand(param =>
                    {
                        // Three checks in order: the global flag, a non-null connection, then the
                        // connection's own flag. Short-circuiting keeps the last check from
                        // reading a null connection. If any check fails, the command returns
                        // silently with no message to the user.
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                        {
                            RaiseOpenDialog(WindowType.Status_Monitoring);
                        }
                    });
                }
                return statusCommand;
            }
        }

        private ICommand generalInfoCommand;
        public ICommand GeneralInformationCommand
        {
            get
            {
                if (generalInfoCommand == null)
                {
                    generalInfoCommand = new RelayCommand(param =>
                    {
                        // Same connection guard as StatusCommand, opening the General_Information
                        // dialog.
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected) RaiseOpenDialog(WindowType.General_Information);
                    });
                }
                return generalInfoCommand;
            }
        }

        private ICommand binaryMonitoringCommand;
        public ICommand BinaryMonitoringCommand
        {
            get
            {
                if (binaryMonitoringCommand == null)
                {
                    binaryMonitoringCommand = new RelayCommand(param =>
                    {
                        // The binary, analog, log and GOOSE subscriber commands below repeat this
                        // guard and differ only in the WindowType passed to RaiseOpenDialog.
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected) RaiseOpenDialog(WindowType.Binarys_Monitoring);

                    });
                }
                return binaryMonitoringCommand;
            }
        }

        private ICommand analogMonitoringCommand;
        public ICommand AnalogMonitoringCommand
        {
            get
            {
                if (analogMonitoringCommand == null)
                {
                    analogMonitoringCommand = new RelayCommand(param =>
                    {
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)  RaiseOpenDialog(WindowType.Analog_Monitoring);

                       });
                }
                return analogMonitoringCommand;
            }
        }

        private ICommand logCommand;
        public ICommand LogCommand
        {
            get
            {
                if (logCommand == null)
                {
                    logCommand = new RelayCommand(param =>
                    {
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected) RaiseOpenDialog(WindowType.Log);

                       });
                }
                return logCommand;
            }
        }



        private ICommand gooseSubscriberCommand;
        public ICommand GooseSubscriberMonitoringCommand
        {
            get
            {
                if (gooseSubscriberCommand == null)
                {
                    gooseSubscriberCommand = new RelayCommand(param =>
                    {
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected) RaiseOpenDialog(WindowType.GOOSE_Subscriber_Monitoring);
                     });
                }
                return gooseSubscriberCommand;
            }
        }


        #endregion

        #region Properties
        public string WindowTitle { get { return Resources.HMI; } }

        public string StatusBarText
        {
            get
            {
                return statusBarText;
            }
            set
            {
                // Comparing before assigning means that setting the same text again raises no
                // PropertyChanged event.
                if (statusBarText != value)
                {
                    statusBarText = value;
                    RaisePropertyChanged("StatusBarText");
                }
            }
        }

       
        public string ConnectedDevice
        {
            get
            {
                return connectedDevice;
            }
            set
            {
                // Same change check as StatusBarText, so a repeated UpdateIdentification with an
                // unchanged string does not notify the view.
                if (connectedDevice != value)
                {
                    connectedDevice = value;
                    RaisePropertyChanged("ConnectedDevice");
                }
            }
        }

        public bool HasAnalog
        {
            get { return hasAnalog; }
            set
            {
                // Unlike the string properties, the boolean setters raise PropertyChanged on every
                // set, even when the value is unchanged.
                hasAnalog = value;
                RaisePropertyChanged("HasAnalog");
            }
        }
        public bool IsNotBaseCfgVersion
        {
            get { return isNotBaseCfgVersion; }
            set
            {
                isNotBaseCfgVersion = value;
                RaisePropertyChanged("IsNotBaseCfgVersion");
            }
        }
        #endregion

        #region Constructor

        public HMIWindowViewModel()
        {
            // Equipment information is read from the device only when IedName is null or empty;
            // otherwise the values already held are reused. This must run before the CfgVer parse
            // and the Cortec check below, because both read EquipmentInfo.
            if (String.IsNullOrEmpty(EquipmentInfo.IedName)) EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
            // Both mediator callbacks ignore the message payload. CloseAllWindowsNotification
            // calls CloseHMI with its default argument, so this window raises its own close
            // request.
            Mediator.Register(ViewModelMessages.CloseAllWindowsNotification, s => CloseHMI(), false);
            Mediator.Register(ViewModelMessages.UpdateIdentification, s => UpdateIdentification(), false);
            StatusBarText = "MU320 Extended Configurator";
            ConnectedDevice = Parameters.ConnectedString;
            // Throws if CfgVer is null or not a decimal in the invariant culture's format, so
            // construction fails rather than defaulting. A CfgVer of "6" or "6.0" gives false; any
            // other number gives true.
            IsNotBaseCfgVersion = decimal.Parse(EquipmentInfo.CfgVer, System.Globalization.CultureInfo.InvariantCulture) != 6;
            // Sets HasAnalog from whatever Utility.HasAnalogSlot returns for the Cortec value.
            HasAnalog = Utility.HasAnalogSlot(EquipmentInfo.Cortec);
        }
        #endregion

        #region Methods

        /// <summary>
        /// With close true, the window is asked to close through RaiseCloseRequested. With false,
        /// nothing closes here; CloseHMINotification is broadcast with this instance, and mediator
        /// colleagues decide what to do.
        /// </summary>
        public void CloseHMI(bool close = true)
        {
            if (close) RaiseCloseRequested();
            else Mediator.NotifyColleagues(ViewModelMessages.CloseHMINotification, this);
        }
        private void UpdateIdentification()
        {
            // Re-reads the connection string after an UpdateIdentification message, so the
            // displayed device follows the current connection.
            ConnectedDevice = Parameters.ConnectedString;
        }
        #endregion
    }
}
