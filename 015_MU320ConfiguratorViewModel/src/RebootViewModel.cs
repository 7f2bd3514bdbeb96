using System.ComponentModel;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using Services;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the reboot tool: after the user confirms, and logs in as ADM unless the
    /// connection already is ADM's, it asks the device to restart ("sudo user_reboot").
    /// </summary>
    public class RebootViewModel : ControlViewModelBase
    {
        #region Members

        private bool enable = true;

        #endregion

        #region Properties

        public bool Enable
        {
            get { return enable; }
            set
            {
                enable = value;
                RaisePropertyChanged("Enable");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The Execute button.
        /// </summary>
        protected override void OkClick()
        {
            if (GetService<IMessageBoxService>().ShowQuestionMessage(string.Format("{0}\n{1}",
                Resources.The_device_will_be_restarted, Resources.Do_you_want_to_continue), false) != MessageBoxResult.Yes)
                return;

            // Another user's connection, or none, sends the user through the login as ADM first.
            bool openConnection = false;
            if (Parameters.CommunicationConnection == null || !Parameters.IsConnected || Parameters.CommunicationConnection.User != "ADM".ToLower())
            {
                RaiseOpenDialog(WindowType.Login, "ADM");
                openConnection = true;

                if (Parameters.User != "ADM" || string.IsNullOrEmpty(Parameters.Password))
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}",
                        Resources.Unable_to_restart_the_device, Resources.Invalid_username_password));
                    return;
                }
            }

            MUResult result = MUResult.Success;
            BackgroundWorker worker = new BackgroundWorker();
            Parameters.ProcessRunning = true;
            RaiseEditStarted();
            RaiseUpdateStatus(Resources.Restarting_the_device_please_wait);
            ProgressBarVisibility = true;
            Enable = false;

            worker.DoWork += (s, args) =>
            {
                if (openConnection)
                    result = ConfigurationTransfer.OpenConnection(false);

                if (result == MUResult.Success)
                    result = Transfer.RebootEquipment(Parameters.CommunicationConnection);
            };

            worker.RunWorkerCompleted += (s, args) =>
            {
                Parameters.ProcessRunning = false;
                RaiseEditEnded();
                RaiseUpdateStatus(Resources.Administrative_Tools);
                ProgressBarVisibility = false;
                Enable = true;

                switch (result)
                {
                    case MUResult.Success:
                        // The device goes down: the session ends, and the next action logs in again.
                        Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
                        GetService<IMessageBoxService>().ShowInfoMessage(Resources.The_device_is_being_started);
                        break;
                    case MUResult.AuthenticationFail:
                        Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                        break;
                    case MUResult.ConnectionError:
                        Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                        break;
                    default:
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_restart_the_device);
                        break;
                }
            };

            worker.RunWorkerAsync();
        }

        #endregion
    }
}
