/*
 * The view model behind the start window. It exposes resource-backed label strings, commands that
 * open dialogs or connect to a device, and a switch between the en-US and pt-BR languages.
 * Connection state and credentials live in the shared Parameters object, and the Mediator carries
 * connection and language messages to other view models. The HMI command opens its dialog directly
 * when a live connection exists; otherwise it asks for a login and connects on a background worker
 * before opening the dialog. The constructor registers a DeviceDisconnected handler that
 * disconnects and clears the stored credentials.
 */
using Components.Base.ViewModel;
using Components.Communication.Objects;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Comparers;
using MU320Configurator.Util.Extensions;
using NLog;
using Services;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    public class StartWindowViewModel : ControlViewModelBase 
    {
        private static Logger logger = LogManager.GetLogger("ViewModel.StarWindowViewModel");
        /// <summary>
        /// Raised by RaiseLanguageChanged with the new culture name in ParameterEventArgs, before
        /// the matching mediator message goes out.
        /// </summary>
        public event EventHandler<ParameterEventArgs> OnLanguageChanged;

        #region Labels

        /// <summary>
        /// Each label getter reads its resource on every access instead of caching it, so the text
        /// is looked up again when a binding refreshes.
        /// </summary>
        public string SettingsLabel { get { return Properties.Resources.Settings; } }
        public string NewLabel { get { return Properties.Resources.New; } }
        public string CreateNewConfigurationLabel { get { return Properties.Resources.Create_new_configuration; } }
        public string ReceiveLabel { get { return Properties.Resources.Receive; } }
        public string ReceiveConfigurationFromADeviceLabel { get { return Properties.Resources.Receive_configuration_from_a_device; } }
        public string OpenLabel { get { return Properties.Resources.Open; } }
        public string OpenPreviouslySavedConfigurationLabel { get { return Properties.Resources.Open_previously_saved_configuration; } }
        public string SetupLabel { get { return Properties.Resources.Setup; } }
        public string CommunicationLabel { get { return Properties.Resources.Communication; } }
        /// <summary>
        /// The title is a fixed literal rather than a resource, so it does not change when the
        /// language is switched.
        /// </summary>
        public string WindowTitle { get { return "MU320 Extended Configurator"; } }
        public string ConfigureCommunicationParametersForAConnection { get { return Properties.Resources.Configure_communication_parameters_for_a_connection; } }
        public string ToolsLabel { get { return Properties.Resources.Tools; } }
        public string HMILabel { get { return Properties.Resources.HMI; } }
        public string AccessEquipmentInformationAndLog { get { return Properties.Resources.Access_equipment_information_and_log; } }
        public string AdminToolsLabel { get { return Properties.Resources.Administrative_Tools; } }
        public string AllowUpdateFirmwareAndKey { get { return Properties.Resources.Allow_update_firmware_and_license; } }
        public string en_USLabel { get { return Properties.Resources.en_US; } }
        public string pt_BRLabel { get { return Properties.Resources.pt_BR; } }
        /// <summary>
        /// Yields "EN" whenever the pt-BR flag is false, including when neither language flag is
        /// set.
        /// </summary>
        public string LanguageChecked { get { return PtBRLanguageChecked ? "PT" : "EN"; } }

        #endregion

        #region Command Actions

        /// <summary>
        /// The command is created on first access and cached, so every later get returns the same
        /// instance.
        /// </summary>
        ICommand ihmCommand;
        public ICommand HMICommand
        {
            get
            {
                if (ihmCommand == null)
                {
                    ihmCommand = new Commands.RelayCommand(param =>
                    {
                        // All three checks must pass: the shared flag plus a non-null connection
                        // that itself reports connected. Any other state falls through to the
                        // login path.
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                            RaiseOpenDialog(WindowType.HMI);
                        else
                        {
                            // While another process runs, no login or connection attempt is made,
                            // and only an informational message is shown.
                            if (Parameters.ProcessRunning)
                            {
                                GetService<IMessageBoxService>().ShowInfoMessage(string.Format("{0} {1}", Properties.Resources.Unable_to_execute_this_action, Properties.Resources.There_are_some_process_in_running));
                            }
                            else
                            {
                                RaiseOpenDialog(WindowType.UserLogged);
                                // Connect runs only if both User and Password are non-empty after
                                // the UserLogged dialog call. It receives WindowType.HMI so that a
                                // successful connection opens the HMI dialog.
                                if (!string.IsNullOrEmpty(Parameters.User) && !string.IsNullOrEmpty(Parameters.Password))
                                    Connect(WindowType.HMI);
                            }
                        }
                    });
                }
                return ihmCommand;
            }
        }

        ICommand adminToolsCommand;
        public ICommand AdminToolsCommand
        {
            get
            {
                if (adminToolsCommand == null)
                {
                    adminToolsCommand = new Commands.RelayCommand(param =>
                    {
                        // Unlike the HMI command, this opens its dialog with no connection or
                        // running-process check.
                        RaiseOpenDialog(WindowType.AdminTools);
                    });
                }
                return adminToolsCommand;
            }
        }

        ICommand changeLanguageCommand;
        public ICommand ChangeLanguageCommand
        {
            get
            {
                if (changeLanguageCommand == null)
                    changeLanguageCommand = new Commands.DelegateCommand<string>(param => ChangeLanguage(param));

                return changeLanguageCommand;
            }
        }

        #endregion
        #region Properties

        private bool enUSLanguageChecked;
        public bool EnUSLanguageChecked
        {
            get {  return enUSLanguageChecked; }
            set
            {
                // Both language setters also raise LanguageChecked, because that label is derived
                // from the pt-BR flag.
                enUSLanguageChecked = value;
                RaisePropertyChanged("EnUSLanguageChecked");
                RaisePropertyChanged("LanguageChecked");
            }
        }

        private bool ptBRLanguageChecked;
        public bool PtBRLanguageChecked
        {
            get { return ptBRLanguageChecked; }
            set
            {
                ptBRLanguageChecked = value;
                RaisePropertyChanged("PtBRLanguageChecked");
                RaisePropertyChanged("LanguageChecked");
            }
        }

        /// <summary>
        /// Set to false while Connect's background work runs and back to true when it completes,
        /// whatever the result.
        /// </summary>
        private bool buttonsPanelEnabled;
        public bool ButtonsPanelEnabled
        {
            get { return buttonsPanelEnabled; }
            set
            {
                buttonsPanelEnabled = value;
                RaisePropertyChanged("ButtonsPanelEnabled");
            }
        }



        #endregion
        #region Constructors

        public StartWindowViewModel(string culture)
        {
            ButtonsPanelEnabled = true;
            // If the culture passed in is neither "pt-BR" nor "en-US", both flags stay false, and
            // ChangeLanguage then ignores every request.
            UpdateLanguageCheck(culture);
            this.Mediator.Register(ViewModelMessages.DeviceDisconnected, s => DeviceDisconnected(), false);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Rebuilds parameters from the saved settings and compares them with the previous set. A
        /// difference announces ConnectionClosed, clears IsConnected and drops a live connection.
        /// </summary>
        public void UpdateCommunicationParameters(CommunicationParameters previousConfig)
        {
            CommunicationParameters newConfig = new CommunicationParameters();
            newConfig.GetParametersFromSettings();

            if (newConfig != previousConfig)
            {
                this.Mediator.NotifyColleagues(ViewModelMessages.ConnectionClosed, this);
                Parameters.IsConnected = false;
                // Only a connection that reports itself connected is disconnected and set to null;
                // a non-null idle connection object is kept.
                if (Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                {
                    Parameters.CommunicationConnection.Disconnect();
                    Parameters.CommunicationConnection = null;
                }
            }
            // Sent whenever the shared flag is false, even when the settings did not change.
            if (!Parameters.IsConnected)
                this.Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
        }

        public bool EndsApplication()
        {
            bool keepOpen = true;
            // Starting at No means the running-process branch keeps the window open without asking
            // the user.
            var dialogResult = MessageBoxResult.No;

            if (Parameters.ProcessRunning)
                GetService<Services.IMessageBoxService>().ShowInfoMessage(string.Format("{0} {1}", Properties.Resources.Unable_to_exit, Properties.Resources.There_are_some_process_in_running));
            else
                dialogResult = GetService<Services.IMessageBoxService>().ShowQuestionMessage(Properties.Resources.Do_you_really_want_to_exit, false);

            // True means keep the application open. Confirming exit disconnects and returns false,
            // and a refusal or a running process returns true.
            if (dialogResult == MessageBoxResult.Yes)
            {
                Disconnect();
                keepOpen = false;
            }

            return keepOpen;
        }

        /// <summary>
        /// Only disconnects the connection; it does not set it to null. Clearing User and Password
        /// makes the next HMI command ask for a login again.
        /// </summary>
        private void Disconnect()
        {
            if (Parameters.CommunicationConnection != null)
                Parameters.CommunicationConnection.Disconnect();

            Parameters.IsConnected = false;
            Parameters.User = null;
            Parameters.Password = null;
        }

        private void DeviceDisconnected()
        {
            Disconnect();
        }

        /// <summary>
        /// Both lambdas share the captured result. DoWork fills it on a worker thread, and
        /// RunWorkerCompleted reads it afterwards in the context that started the worker. With type
        /// null, success shows a message instead of opening a dialog.
        /// </summary>
        private void Connect(WindowType? type = null)
        {
            MUResult result = MUResult.Success;
            BackgroundWorker workerITT = new BackgroundWorker();
            // The panel is disabled and the progress bar shown before the worker starts, so the
            // user cannot start a second connection meanwhile.
            ButtonsPanelEnabled = false;
            ProgressBarVisibility = true;
            workerITT.DoWork += (s, args) => 
            {
                result = ConfigurationTransfer.OpenConnection(true);
            };

            workerITT.RunWorkerCompleted += (s, args) =>
            {
                ButtonsPanelEnabled = true;
                ProgressBarVisibility = false;
                switch (result)
                {
                    case MUResult.Success:
                        if (type != null)
                            RaiseOpenDialog(type);
                        else 
                            GetService<IMessageBoxService>().ShowInfoMessage(Properties.Resources.Connection_Successfull);
                        // ConnectionOpened is sent after the dialog call or the message, in both
                        // success cases.
                        this.Mediator.NotifyColleagues(ViewModelMessages.ConnectionOpened, this);
                        break;
                    case MUResult.AuthenticationFailure:
                        // Every failure case announces DeviceDisconnected before it shows an
                        // error, so listeners treat a failed attempt as disconnected.
                        this.Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Authentication_fail);
                        break;
                    case MUResult.ParsingError:
                        this.Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Unable_to_read_info_from_device);
                        break;
                    default:
                        this.Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Unable_to_connect_to_device);
                        break;
                }
            };

            // This catch covers only starting the worker; anything thrown inside DoWork is not
            // caught here.
            try { workerITT.RunWorkerAsync(); }
            catch(Exception)
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.An_illegal_operation_was_performed_See_log_for_details);
            }
            
        }
        private void ChangeLanguage(string param)
        {
            // Switches only to the language that is not currently checked. For example, with pt-BR
            // checked, "en-US" switches and "pt-BR" does nothing; unknown strings are ignored.
            if ((PtBRLanguageChecked && param == "en-US") || (EnUSLanguageChecked && param == "pt-BR"))
            {

                // Only the current thread's UI culture is changed, using the shared read-only
                // CultureInfo for the name.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(param);

                // The notification is sent before the flags are updated, so handlers that read
                // LanguageChecked during it still see the old value.
                RaiseLanguageChanged(param);
                UpdateLanguageCheck(param);
            }
        }

        private void UpdateLanguageCheck(string param)
        {
            // For the two known cultures exactly one flag ends up true; any other string clears
            // both.
            PtBRLanguageChecked = (param == "pt-BR");
            EnUSLanguageChecked = (param == "en-US");
        }

        protected void RaiseLanguageChanged(string lang)
        {
            // The event is invoked only when it has subscribers, but the mediator message with the
            // culture string is always sent.
            if (OnLanguageChanged != null)
                OnLanguageChanged(this, new ParameterEventArgs(lang));
            this.Mediator.NotifyColleagues(ViewModelMessages.LanguageChanged, lang);
        }
         
        #endregion
    }
}
