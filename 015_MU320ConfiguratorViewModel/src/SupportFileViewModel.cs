using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using NLog;
using Services;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the support file tool: it gathers the device's info ("muget info"), its
    /// event log and its configuration into one tar file that the user names.
    /// </summary>
    public class SupportFileViewModel : ControlViewModelBase
    {
        #region Members

        private static Logger logger = LogManager.GetLogger("MU320Configurator.ViewModel.SupportFileViewModel");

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
        /// The Download button: logs in unless connected, asks for the file and makes it.
        /// </summary>
        protected override void OkClick()
        {
            bool openConnection = false;
            if (Parameters.CommunicationConnection == null || !Parameters.IsConnected || !Parameters.CommunicationConnection.IsConnected)
            {
                RaiseOpenDialog(WindowType.Login);
                openConnection = true;

                if (string.IsNullOrEmpty(Parameters.User) || string.IsNullOrEmpty(Parameters.Password))
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}",
                        Resources.Unable_to_receive_support_file_from_device, Resources.Invalid_username_password));
                    return;
                }
            }

            string fileName = GetService<IMessageBoxService>().SaveFileDialog(".tar", "Support Files|*.tar|All Files|*.*",
                "support" + DateTime.Now.ToString("_ddMMyyyy_HHmmss"), string.Empty);
            if (string.IsNullOrEmpty(fileName))
                return;

            MUResult result = MUResult.Success;
            BackgroundWorker worker = new BackgroundWorker();
            Parameters.ProcessRunning = true;
            RaiseEditStarted();
            RaiseUpdateStatus(Resources.Downloading_support_file_please_wait);
            ProgressBarVisibility = true;
            Enable = false;

            worker.DoWork += (s, args) =>
            {
                if (openConnection)
                    result = ConfigurationTransfer.OpenConnection(true);

                if (result == MUResult.Success)
                    result = CreateSupportFile(fileName);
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
                        GetService<IMessageBoxService>().ShowInfoMessage(Resources.Downloaded_support_file_successfully);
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
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_receive_support_file_from_device);
                        break;
                }
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Puts info.txt (the device info), log.txt (its event log) and the configuration folder
        /// (cfg.cid, logic.st, references.extref) in a folder of the temp path and packs it.
        /// </summary>
        private MUResult CreateSupportFile(string fileName)
        {
            string folder = Path.Combine(Constants.TEMP_PATH, "support");
            try
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);

                string info = string.Empty;
                MUResult result = RunCommand.Execute(Parameters.CommunicationConnection, "sudo muget info", ref info);
                if (result == MUResult.Success)
                    File.WriteAllText(Path.Combine(folder, "info.txt"), info);

                List<LogObject> records = new List<LogObject>();
                if (result == MUResult.Success)
                {
                    // Records in a wrong format are left out of the log, as the log window does.
                    result = Log.ReadLogRecords(Parameters.CommunicationConnection, ref records);
                    if (result == MUResult.WrongLogFormat)
                        result = MUResult.Success;
                }

                if (result == MUResult.Success && !Log.SaveLogFile(Path.Combine(folder, "log.txt"), records))
                    result = MUResult.UnableToBackupLog;

                if (result == MUResult.Success)
                    result = new ConfigurationBackup().Execute(Parameters.CommunicationConnection, Path.Combine(folder, "configuration"));

                if (result == MUResult.Success && !Utility.CreateTar(fileName, folder))
                    result = MUResult.UnknownError;

                Directory.Delete(folder, true);
                return result;
            }
            catch (Exception e)
            {
                logger.ErrorException(Resources.Unable_to_receive_support_file_from_device, e);
                return MUResult.UnknownError;
            }
        }

        #endregion
    }
}
