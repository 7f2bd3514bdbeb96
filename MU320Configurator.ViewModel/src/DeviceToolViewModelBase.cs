using System;
using System.ComponentModel;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using Services;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Base of the administrative tools that run one job on the device (reboot, support file):
    /// the login when the session can't serve, then the job on a background worker while the
    /// tool is disabled, and the message of its result.
    /// </summary>
    public abstract class DeviceToolViewModelBase : ControlViewModelBase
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
        /// Opens the login dialog (for user, or any user when null); false, after the error
        /// "failedMessage / invalid user or password", when it leaves no such credentials.
        /// </summary>
        protected bool LoggedIn(string user, string failedMessage)
        {
            RaiseOpenDialog(user == null ? new object[] { WindowType.Login } : new object[] { WindowType.Login, user });
            if ((user == null ? string.IsNullOrEmpty(Parameters.User) : Parameters.User != user) || string.IsNullOrEmpty(Parameters.Password))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}", failedMessage, Resources.Invalid_username_password));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs job on a worker, connecting first when openConnection (withInfo as
        /// ConfigurationTransfer.OpenConnection takes it). Success shows successMessage after
        /// succeeded; a failed login or connection ends the session; anything else shows
        /// failedMessage.
        /// </summary>
        protected void Run(bool openConnection, bool withInfo, string status, Func<MUResult> job, string successMessage, string failedMessage, Action succeeded = null)
        {
            MUResult result = MUResult.Success;
            BackgroundWorker worker = new BackgroundWorker();
            Parameters.ProcessRunning = true;
            RaiseEditStarted();
            RaiseUpdateStatus(status);
            ProgressBarVisibility = true;
            Enable = false;

            worker.DoWork += (s, args) =>
            {
                if (openConnection)
                    result = ConfigurationTransfer.OpenConnection(withInfo);

                if (result == MUResult.Success)
                    result = job();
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
                        succeeded?.Invoke();
                        GetService<IMessageBoxService>().ShowInfoMessage(successMessage);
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
                        GetService<IMessageBoxService>().ShowErrorMessage(failedMessage);
                        break;
                }
            };

            worker.RunWorkerAsync();
        }

        #endregion
    }
}
