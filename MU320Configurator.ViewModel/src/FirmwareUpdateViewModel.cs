/*
 * Runs a firmware update of a merging unit from a WPF view model. The user picks a .sfw file, and
 * OkClick handles a running HMI window and checks that the file exists. Execute then asks for
 * confirmation, makes sure there is an administrator connection and runs the update on a
 * BackgroundWorker whose steps each run only while the previous one returned Success: connect,
 * read equipment info, validate the file, back up log and configuration, send firmware, update
 * configuration, reboot. The completion handler unlocks the UI, maps the MUResult to a message
 * and, on success, reconnects through Connect.
 */
using Commands;
using Components.Base.ViewModel;
using Components.GOOSE.Model;
using Components.Logic.Model;
using Connections.Base;
using MU320Configurator.Model;
using MU320Configurator.MU320Connections;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.Util.Extensions;
using MU320Configurator.Util.Properties;
using MU320Configurator.ViewModel;
using MU320Configurator.ViewModel.Connections;
using MU320DriverBase;
using NLog;
using Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;


namespace MU320Configurator.ViewModel
{
    public class FirmwareUpdateViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Created on first read of SelectFileCommand and reused after that.
        /// </summary>
        private ICommand selectFileCommand;

        /// <summary>
        /// Both are cleared at the start of Execute and filled by the FirmwareValidator inside the
        /// worker. UpdateConfiguration and the completion handler then read them.
        /// </summary>
        private Configuration newConfiguration;
        private IMU320DriverBase driverBase;

        /// <summary>
        /// Backing field for IsHMIRunning, which OkClick checks before starting an update.
        /// </summary>
        private bool isHMIRunning;

        private static Logger logger = LogManager.GetLogger("MU320Configurator.ViewModel.FirmwareUpdateViewModel");

        /// <summary>
        /// OnSendFile is raised at the very start of OkClick, before any checks. OnHMIRunning is
        /// raised only after the user agrees to close a running HMI window.
        /// </summary>
        public event EventHandler OnSendFile;
        public event EventHandler OnHMIRunning;

        public string FirmwareFileLabel
        {
            get
            {
                return Resources.Firmware_File;
            }
        }

        public string SelectLabel
        {
            get
            {
                return Resources.Select;
            }
        }

        public ICommand SelectFileCommand
        {
            get
            {
                if (this.selectFileCommand == null)
                    this.selectFileCommand = new RelayCommand(param => this.SelectFileClick());

                return this.selectFileCommand;
            }
        }

        /// <summary>
        /// Mirrors FileName. The FileName setter raises a change for this property too, so a bound
        /// tooltip refreshes along with the name.
        /// </summary>
        public string FileNameToolTip
        {
            get
            {
                return FileName;
            }
        }

        private bool enable;
        /// <summary>
        /// Cleared while a background job runs and set again in its completion handler.
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool Enable
        {
            get
            {
                return this.enable;
            }
            set
            {
                if (this.enable != value)
                {
                    this.enable = value;
                    RaisePropertyChanged("Enable");
                }
            }
        }

        private string fileName;
        public string FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                if (fileName != value)
                {
                    this.fileName = value;
                    RaisePropertyChanged("FileName");
                    RaisePropertyChanged("FileNameToolTip");
                }
            }
        }

        public bool IsHMIRunning
        {
            get
            {
                return isHMIRunning;
            }
            set
            {
                // Unlike Enable and FileName, this setter raises PropertyChanged even when the
                // value is unchanged.
                isHMIRunning = value;
                RaisePropertyChanged("IsHMIRunning");
            }
        }

        /// <summary>
        /// fwVersion comes from the validator and is written into the device configuration.
        /// password keeps a copy of Parameters.Password after a successful update so Connect can
        /// log in again. backup supplies the CID, logic and external-reference file paths that
        /// UpdateConfiguration reads.
        /// </summary>
        private string fwVersion;
        private string password;
        private ConfigurationBackup backup = new ConfigurationBackup();

        public FirmwareUpdateViewModel()
        {
            Enable = true;
        }

        private void SelectFileClick()
        {
            // An empty string from the dialog leaves the previously selected FileName in place.
            string strFileName = GetService<IMessageBoxService>().OpenFileDialog(".sfw", "Merging Unit Firmware Files |*.sfw|All Files|*.*");

            if (strFileName != string.Empty)
                FileName = strFileName;
        }

        private void Execute()
        {
            // Cleared so that UpdateConfiguration and the completion handler never work with
            // objects from an earlier run.
            newConfiguration = null;
            driverBase = null;

            // Declining returns before any UI state is changed.
            if (GetService<IMessageBoxService>().ShowQuestionMessage(Resources.Confirm_update, false) == Services.MessageBoxResult.No)
                return;

            bool openConnection = false;

            // "ADM".ToLower() yields "adm", so the existing connection is reused only when its
            // user is "adm". Otherwise the connection dialog is opened for "ADM", and the worker
            // has to open a new connection.
            if (Parameters.CommunicationConnection == null || !Parameters.IsConnected || Parameters.CommunicationConnection.User != "ADM".ToLower())
            {
                RaiseOpenDialog(new object[] { WindowType.ConnectionDialog, "ADM" });
                openConnection = true;
            }

            // After the dialog, Parameters.User must equal "ADM" exactly and a password must be
            // present, or the update stops with an error.
            if (openConnection && (Parameters.User != "ADM" || string.IsNullOrEmpty(Parameters.Password)))
            {
                GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.Invalid_username_password}");
                return;
            }

            // Shared by the DoWork and completion closures. It starts as Success, so an already
            // open admin connection lets the chain go straight to reading equipment info.
            MUResult result = MUResult.Success;
            string backupDirectoryPath;
            BackgroundWorker bw = new BackgroundWorker();

            // This busy state and locked UI are undone in RunWorkerCompleted.
            Parameters.ProcessRunning = true;
            RaiseEditStarted();
            RaiseUpdateStatus(Resources.Updating_firmware_please_wait);
            ProgressBarVisibility = true;
            Enable = false;

            // Each step runs only if result is still Success. The first failing step's code is
            // what the completion switch reports.
            bw.DoWork += delegate
            {
                if (openConnection)
                    result = ConfigurationTransfer.OpenConnection(true);

                if (result == MUResult.Success)
                {
                    // Colleagues are notified even when the existing connection was reused.
                    Mediator.NotifyColleagues(ViewModelMessages.OpenConnection, this);
                    result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
                }

                if (result == MUResult.Success)
                {
                    // The validator is disposed once its results are copied out. fwVersion,
                    // driverBase and newConfiguration are copied even when Validate fails.
                    using (FirmwareValidator validator = new FirmwareValidator(this.fileName))
                    {
                        result = validator.Validate();
                        fwVersion = validator.VersionFileData;
                        driverBase = validator.DriverBase;
                        newConfiguration = validator.NewConfiguration;
                    }
                }

                if (result == MUResult.Success)
                {
                    // A failed log backup is only logged and does not stop the update. Its
                    // UnableToBackupLog result is never assigned to result.
                    if (MakeLogBackup() != MUResult.Success)
                        logger.Error("Unable to complete log backup");
                    
                    // The folder name is the time as day, month, year, then hours, minutes and
                    // seconds. Two runs within the same second would share a folder.
                    backupDirectoryPath = Path.Combine(Constants.BACKUP_PATH, DateTime.Now.ToString("ddMMyyyy_HHmmss"));
                    // Besides writing the backup, this leaves the backup file paths that
                    // UpdateConfiguration reads.
                    result = backup.Execute(Parameters.CommunicationConnection, backupDirectoryPath);
                }

                if (result == MUResult.Success)
                    result = Transfer.SendFirmware(Parameters.CommunicationConnection, FileName);
                
                if (result == MUResult.Success)
                    result = UpdateConfiguration();

                // The reboot's return value is ignored. It runs only after the configuration
                // update succeeded.
                if (result == MUResult.Success)
                    Transfer.RebootEquipment(Parameters.CommunicationConnection);
            };

            // Raised on the thread that started the worker. An exception thrown in DoWork arrives
            // here as e.Error and is turned into UnknownError, so the default message is shown.
            bw.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    logger.Error(e.Error.ToString());
                    result = MUResult.UnknownError;
                }
                Parameters.ProcessRunning = false;
                RaiseEditEnded();
                RaiseUpdateStatus(Resources.Administrative_Tools);
                ProgressBarVisibility = false;
                Enable = true;

                // The template is regenerated whenever validation produced a driver, even if a
                // later step failed.
                if (Parameters.ActiveConfiguration != null && driverBase != null && Parameters.SelectedPartNumber != null)
                    driverBase.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber);

                switch (result)
                {
                    case MUResult.Success:
                        // The password is kept before the connection is closed, so Connect(true)
                        // can restore the credentials if Parameters no longer holds them.
                        password = Parameters.Password;
                        Mediator.NotifyColleagues(ViewModelMessages.CloseConnection, this);
                        // Reconnects with retries while the device restarts after the reboot.
                        Connect(true);
                        GetService<IMessageBoxService>().ShowInfoMessage($"{Resources.Updated_firmware_successfully} {Resources.The_device_is_being_started}\n{Resources.Backup_data_is_stored_in} {Constants.BACKUP_PATH}");
                        break;
                    // Only Authenticationfail and Failure close the connection here. The other
                    // failures leave it as it is.
                    case MUResult.Authenticationfail:
                        Mediator.NotifyColleagues(ViewModelMessages.CloseConnection, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                        break;
                    case MUResult.Failure:
                        Mediator.NotifyColleagues(ViewModelMessages.CloseConnection, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                        break;
                    case MUResult.ErrorSendingFile:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.Unable_to_read_info_from_device}");
                        break;
                    case MUResult.VersionIncompatible:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.Firmware_version_is_older_than_the_one_currently_installed}");
                        break;
                    case MUResult.ModelIncompatible:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.The_equipment_model_is_different_than_the_one_currently_installed}");
                        break;
                    case MUResult.SoftwareVersionIncompatible:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.This_software_version_is_not_able_to_update_firmware}");
                        break;
                    case MUResult.CurrentSoftwareVersionIncompatible:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.This_software_version_is_not_compatible_with_current_firmware_version_installed}");
                        break;
                    case MUResult.InvalidBackup:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.Invalid_firmware_file}");
                        break;
                    case MUResult.UnableToBackupConfiguration:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.Unable_to_backup_configuration}");
                        break;
                    case MUResult.UnableToBackupLog:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.Unable_to_update_firmware}\n{Resources.Unable_to_backup_log}");
                        break;
                    // The firmware is already installed at this point, but the configuration
                    // migration reported unresolved dataset references.
                    case MUResult.UpdateSuccessWithErrors:
                        GetService<IMessageBoxService>().ShowErrorMessage($"{Resources.The_firmware_was_updated_but_an_error_occurred_while_updating_the_configuration}\n{Components.LanguageResources.Properties.Resources.There_is_data_without_reference_in_datasets}\n{Resources.See_log_for_details}");
                        break;
                    default:
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_update_firmware);
                        break;
                }
            };

            try
            {
                // If starting the worker throws, only a generic error is shown.
                bw.RunWorkerAsync();
            }
            catch
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
            }
        }

        /// <summary>
        /// With reconecting set, the login is retried for a device that is still booting. Without
        /// it, a single attempt is made.
        /// </summary>
        private void Connect(bool reconecting = false)
        {
            MUResult result = MUResult.Success;

            // The credentials are reset to "ADM" and the saved password when the user is not "ADM"
            // or the password is empty.
            if (reconecting && (Parameters.User != "ADM" || string.IsNullOrEmpty(Parameters.Password)))
            {
                Parameters.User = "ADM";
                Parameters.Password = password;
            }

            BackgroundWorker bw = new BackgroundWorker();
            Parameters.ProcessRunning = true;
            RaiseEditStarted();
            RaiseUpdateStatus(Resources.Connecting_to_device_please_wait);
            ProgressBarVisibility = true;
            Enable = false;

            bw.DoWork += delegate
            {
                if (reconecting)
                {
                    // The loop waits 5 s before each attempt and stops at the first Success. With
                    // 12 tries, tries goes from 12 down to 0, so at most 12 attempts are made
                    // after about 60 s of sleeping in total.
                    int tries = 12;

                    do
                    {
                        System.Threading.Thread.Sleep(5000);
                        result = ConfigurationTransfer.OpenConnection(true);
                        --tries;
                    } while (tries != 0 && result != MUResult.Success);
                }
                else
                {
                    result = ConfigurationTransfer.OpenConnection(true);
                }
            };

            bw.RunWorkerCompleted += delegate
            {
                Parameters.ProcessRunning = false;
                RaiseEditEnded();
                RaiseUpdateStatus(Resources.Administrative_Tools);
                ProgressBarVisibility = false;
                Enable = true;

                // This shorter mapping has no firmware-specific cases. Any result not listed falls
                // into the generic connection error.
                switch (result)
                {
                    case MUResult.Success:
                        Mediator.NotifyColleagues(ViewModelMessages.OpenConnection, this);
                        GetService<IMessageBoxService>().ShowInfoMessage(Resources.Connection_Successfull);
                        break;
                    case MUResult.Authenticationfail:
                        Mediator.NotifyColleagues(ViewModelMessages.CloseConnection, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                        break;
                    case MUResult.ErrorSendingFile:
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_read_info_from_device);
                        break;
                    default:
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                        break;
                }
            };

            try
            {
                bw.RunWorkerAsync();
            }
            catch
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
            }
        }
        
        /// <summary>
        /// Reads the device log and writes it to a text file. Success or EmptyLog both lead to the
        /// file being written, and an empty log gives an empty file. Failure from the read is
        /// passed through, an exception becomes UnableToBackupLog, and every other non-Success
        /// result is folded into UnableToBackupLog by the check at the end.
        /// </summary>
        private MUResult MakeLogBackup()
        {
            MUResult result = MUResult.UnknownError;

            try
            {
                List<LogObject> logList = new List<LogObject>();
                result = Log.ReadLogRecords(Parameters.CommunicationConnection, ref logList);

                if (result == MUResult.Success || result == MUResult.EmptyLog)
                {
                    if (!Directory.Exists(Constants.LOG_BACKUP_PATH))
                        Directory.CreateDirectory(Constants.LOG_BACKUP_PATH);

                    // The result is a path of the form LOG_BACKUP_PATH/log_ddMMyyyy_HHmmss.txt.
                    string filePath = string.Format("{0}.txt", Path.Combine(Constants.LOG_BACKUP_PATH, "log" + DateTime.Now.ToString("_ddMMyyyy_HHmmss")));
                    result = Log.SaveLogFile(filePath, logList) ? MUResult.Success : MUResult.UnknownError;
                }
            }
            catch
            {
                result = MUResult.UnableToBackupLog;
            }

            if (result != MUResult.Success && result != MUResult.Failure)
                result = MUResult.UnableToBackupLog;

            return result;
        }

        /// <summary>
        /// Brings the device configuration from the backup onto the firmware's configuration
        /// version, then sends it back to the device. If newConfiguration is null, nothing is done
        /// and Success is returned. Any exception is reported as SoftwareVersionIncompatible.
        /// </summary>
        private MUResult UpdateConfiguration()
        {
            MUResult result = MUResult.Success;

            try
            {
                if (newConfiguration != null)
                {
                    Configuration backupConfig = new Configuration(backup.CidFilePath);

                    // An older backup version is migrated. An equal version only has its firmware
                    // version stamped. A newer backup returns Success without sending anything.
                    if (backupConfig.ConfigVersion < newConfiguration.ConfigVersion)
                    {
                        // A version 6 configuration first goes through ConfigurationUpdate before
                        // the driver saves the merged result.
                        if (backupConfig.ConfigVersion == 6)
                            ConfigurationUpdate.Update(backupConfig, newConfiguration, EquipmentInfo.Cortec);

                        result = driverBase.SaveNewConfiguration(backupConfig.SCLObject, newConfiguration.SCLObject, EquipmentInfo.Cortec, EquipmentInfo.HwRev, fwVersion);
                        // From here on the field refers to the migrated backup configuration.
                        newConfiguration = backupConfig;

                        // UpdateSuccessWithErrors returns without sending the configuration. Any
                        // other result of the save is replaced by the result of SendConfiguration
                        // below.
                        if (result == MUResult.UpdateSuccessWithErrors)
                            return result;
                    }
                    else if (backupConfig.ConfigVersion == newConfiguration.ConfigVersion)
                    {
                        // For equal versions only the identification's FirmwareVersion changes,
                        // and it is written back into the backup's SCL object.
                        IdentificationObject backupIdent = DriverUtility.LoadIdentification(backupConfig.SCLObject, backupConfig.ConfigVersion);
                        backupIdent.FirmwareVersion = fwVersion;
                        DriverUtility.SaveIdentification(backupConfig.SCLObject, backupConfig.ConfigVersion, backupIdent, null, null, null);
                    }
                    else
                    {
                        return result;
                    }

                    // The configuration goes back together with the logic file and external
                    // references taken from the same backup.
                    result = ConfigurationTransfer.SendConfiguration(Parameters.CommunicationConnection, driverBase, backupConfig, new Logic(backup.StFilePath, backupConfig.SCLObject), new ExternalReference(backup.ExtRefFilePath));
                }
            }
            catch
            {
                result = MUResult.SoftwareVersionIncompatible;
            }

            return result;
        }

        protected void RaiseSendFile()
        {
            if (this.OnSendFile != null)
                this.OnSendFile(this, new EventArgs());
        }

        protected void RaiseHMIRunning()
        {
            if (this.OnHMIRunning != null)
                this.OnHMIRunning(this, new EventArgs());
        }

        /// <summary>
        /// Entry point for the OK action. It raises OnSendFile, then lets the user close a running
        /// HMI or cancel, then checks that the chosen file exists before calling Execute.
        /// </summary>
        protected override void OkClick()
        {
            RaiseSendFile();

            if (IsHMIRunning)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(Resources.Unable_to_update_firmware);
                stringBuilder.Append(" ");
                stringBuilder.Append(Resources.HMI_is_running);
                stringBuilder.Append(" \n");
                stringBuilder.Append(Resources.Would_you_like_to_close_the_HMI_window_and_update_the_firmware);

                // A direct WPF MessageBox is used here instead of IMessageBoxService, with OK as
                // the default button. Cancel aborts the whole update.
                System.Windows.MessageBoxResult result = MessageBox.Show(stringBuilder.ToString(), Resources.Confirm, MessageBoxButton.OKCancel, MessageBoxImage.Question, System.Windows.MessageBoxResult.OK);

                if (result == System.Windows.MessageBoxResult.OK)
                    RaiseHMIRunning();
                else
                    return;
            }

            // This check runs after the HMI prompt, so an invalid file is reported even after the
            // user agreed to close the HMI.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                GetService<IMessageBoxService>().ShowErrorMessage("Invalid File.");
                return;
            }

            Execute();
        }

    }
}
