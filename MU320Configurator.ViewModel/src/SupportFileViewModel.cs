using System;
using System.Collections.Generic;
using System.IO;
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
    public class SupportFileViewModel : DeviceToolViewModelBase
    {
        #region Members

        private static Logger logger = LogManager.GetLogger("MU320Configurator.ViewModel.SupportFileViewModel");

        #endregion

        #region Methods

        /// <summary>
        /// The Download button: logs in unless connected, asks for the file and makes it.
        /// </summary>
        protected override void OkClick()
        {
            bool openConnection = Parameters.CommunicationConnection == null || !Parameters.IsConnected || !Parameters.CommunicationConnection.IsConnected;
            if (openConnection && !LoggedIn(null, Resources.Unable_to_receive_support_file_from_device))
                return;

            string fileName = GetService<IMessageBoxService>().SaveFileDialog(".tar", "Support Files|*.tar|All Files|*.*",
                "support" + DateTime.Now.ToString("_ddMMyyyy_HHmmss"), string.Empty);
            if (string.IsNullOrEmpty(fileName))
                return;

            Run(openConnection, true, Resources.Downloading_support_file_please_wait, () => CreateSupportFile(fileName),
                Resources.Downloaded_support_file_successfully, Resources.Unable_to_receive_support_file_from_device);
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
