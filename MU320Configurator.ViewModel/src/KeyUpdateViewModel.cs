/*
 * Runs a license key update for a connected device. The user picks a signed license file through
 * SelectFileCommand, and OkClick deals with a running HMI and checks that the file exists before
 * calling Execute. Execute asks for confirmation, logs in as ADM if needed, then runs a chain of
 * steps on a BackgroundWorker: open the connection, read equipment info, back up, send the
 * license, and rebuild and resend the configuration. The completion handler restores the UI and
 * turns the result code into a message. The backup and driver fields carry state from the worker
 * steps into UpdateConfiguration and into the completion handler.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using Commands;
using Components.Base.ViewModel;
using Components.GOOSE.Model;
using Connections.Base;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using MU320DriverBase;
using Services;

namespace MU320Configurator.ViewModel
{
    public class KeyUpdateViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Set from outside this class; OkClick reads it to decide whether the HMI must be closed
        /// before updating.
        /// </summary>
        private bool isHMIRunning;

        /// <summary>
        /// Backing field for Enable, which is cleared while the background worker runs and restored
        /// when it completes.
        /// </summary>
        private bool enable;

        /// <summary>
        /// Bound by the view to open the file picker; see SelectFileClick.
        /// </summary>
        public RelayCommand SelectFileCommand { get; private set; }

        public bool Enable
        {
            get { return enable; }
            set
            {
                // Skips the change notification when the value is unchanged; IsHMIRunning has no
                // such guard and notifies on every set.
                if (enable == value)
                    return;

                enable = value;
                RaisePropertyChanged("Enable");
            }
        }

        public bool IsHMIRunning
        {
            get { return isHMIRunning; }
            set
            {
                isHMIRunning = value;
                RaisePropertyChanged("IsHMIRunning");
            }
        }

        public string FileName
        {
            get { return filename; }
            set
            {
                if (filename == value)
                    return;

                filename = value;
                RaisePropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Returns FileName, but the FileName setter raises only "FileName", so bindings to this
        /// property do not refresh on their own.
        /// </summary>
        public string FileNameToolTip
        {
            get { return FileName; }
        }

        private string filename;

        /// <summary>
        /// OnSendFile is raised at the start of every OkClick before any check; OnHMIRunning is
        /// raised only after the user agrees to close the HMI.
        /// </summary>
        public event EventHandler OnSendFile;
        public event EventHandler OnHMIRunning;

        public string LicenseFileLabel
        {
            get { return Resources.License_File; }
        }

        public string SelectLabel
        {
            get { return Resources.Select; }
        }

        /// <summary>
        /// Shared by Execute's worker and UpdateConfiguration: the backup step fills CidFilePath,
        /// which UpdateConfiguration then reads.
        /// </summary>
        private ConfigurationBackup backup = new ConfigurationBackup();

        /// <summary>
        /// Null until UpdateConfiguration loads a driver; the completion handler uses it to
        /// regenerate the default template.
        /// </summary>
        private IMU320DriverBase driver;

        public KeyUpdateViewModel()
        {
            // The command parameter is ignored.
            SelectFileCommand = new RelayCommand((obj) => { SelectFileClick(); });
            Enable = true;
        }

        private void Execute()
        {
            MUResult result;
            // Answering No aborts before any connection or UI state changes.
            if (GetService<IMessageBoxService>().
                ShowQuestionMessage(Resources.Confirm_update, false) == Services.MessageBoxResult.No) return;

            bool openConnection = false;
            // A new login is required when there is no connection, it is not connected, or its
            // user is not "adm", which is "ADM" lowercased by ToLower.
            if (Parameters.CommunicationConnection == null || !Parameters.IsConnected ||
                ((IConnection)Parameters.CommunicationConnection).User != "ADM".ToLower())
            {
                // Opens the login dialog for ADM; openConnection tells the worker to open a fresh
                // connection with the entered credentials.
                RaiseOpenDialog(WindowType.Login, "ADM");
                openConnection = true;
            }

            // Checked only after the login dialog: if the user is not ADM or the password is
            // empty, the update stops with an error.
            if (openConnection && (Parameters.User != "ADM" || String.IsNullOrEmpty(Parameters.Password)))
            {
                string msg = String.Format("{0}\n{1}",
                    Resources.Unable_to_update_license, Resources.Invalid_username_password);
                GetService<IMessageBoxService>().ShowErrorMessage(msg);
                return;
            }

            // Captured by both lambdas: DoWork writes it and RunWorkerCompleted reads it to choose
            // the message.
            result = MUResult.Success;
            BackgroundWorker worker = new BackgroundWorker();
            // These UI and process flags are all reverted in RunWorkerCompleted.
            Parameters.ProcessRunning = true;
            RaiseEditStarted();
            RaiseUpdateStatus(Resources.Updating_license_please_wait);
            ProgressBarVisibility = true;
            Enable = false;
            // Each step runs only if the previous one returned Success, so result ends up holding
            // the first failure code. If a connection already existed, the first check sees the
            // Success assigned above.
            worker.DoWork += (s, args) =>
            {
                if (openConnection)
                    result = ConfigurationTransfer.OpenConnection(true);

                if (result == MUResult.Success)
                {
                    // Tells other view models about the device before its info is read.
                    Mediator.NotifyColleagues(ViewModelMessages.NewDeviceChanged, this);
                    result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
                }

                if (result == MUResult.Success)
                {
                    // The folder name is formatted as day, month, year, underscore, then hour,
                    // minute and second, so each run gets its own folder unless two runs start
                    // within the same second.
                    string backupPath = Path.Combine(Constants.BACKUP_PATH, DateTime.Now.ToString("ddMMyyyy_HHmmss"));
                    // Besides writing the backup, this sets backup.CidFilePath, which
                    // UpdateConfiguration needs.
                    result = backup.Execute(Parameters.CommunicationConnection, backupPath);
                }

                if (result == MUResult.Success)
                    result = Transfer.UpdateLicense(Parameters.CommunicationConnection, FileName);

                if (result == MUResult.Success)
                    result = UpdateConfiguration();
            };

            // Runs after DoWork. The first block restores UI state whatever the result.
            worker.RunWorkerCompleted += (s, args) =>
            {
                Parameters.ProcessRunning = false;
                RaiseEditEnded();
                RaiseUpdateStatus(Resources.Administrative_Tools);
                ProgressBarVisibility = false;
                Enable = true;

                // Regenerates the default ICD template for the selected part number, which
                // UpdateConfiguration overwrote with the device's Cortec template.
                if(Parameters.ActiveConfiguration != null && driver != null && Parameters.SelectedPartNumber != null)
                    driver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber);
                
                // Most failure codes show the generic failure text followed by a specific reason.
                // The success message names the backup root, not the timestamped subfolder.
                switch (result)
                {
                    case MUResult.Success:
                        GetService<IMessageBoxService>().
                            ShowInfoMessage(String.Format("{0}\n{1} {2}",
                            Resources.Updated_license_successfully, Resources.Backup_data_is_stored_in, Constants.BACKUP_PATH));
                        break;
                    case MUResult.LicenseError:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.License_Update_Error));
                        break;
                    case MUResult.LicenseIOError:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.License_Update_IO_Error));
                        break;
                    case MUResult.LicenseSerialNumberMismatch:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.License_Update_Serial_Number_Mismatch));
                        break;
                    case MUResult.LicenseHwLicenseMismatch:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.License_Update_HW_License_Mismatch));
                        break;
                    case MUResult.AuthenticationFail:
                        // Authentication and connection failures also broadcast Logout so other
                        // view models drop the session.
                        Mediator.NotifyColleagues(ViewModelMessages.Logout, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                        break;
                    case MUResult.ConnectionError:
                        Mediator.NotifyColleagues(ViewModelMessages.Logout, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                        break;
                    case MUResult.InvalidDeviceInfo:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Unable_to_read_info_from_device));
                        break;
                    case MUResult.UnsupportedConfigurationObject:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.This_software_version_is_not_compatible_with_the_license));
                        break;
                    case MUResult.InvalidConfigurationVersion:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.This_software_version_is_not_compatible_with_current_firmware_version_installed));
                        break;
                    case MUResult.InvalidFirmwareVersion:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Invalid_Firmware_Version));
                        break;
                    case MUResult.InvalidModel:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Invalid_Model));
                        break;
                    case MUResult.InvalidConfiguration:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.The_configuration_file_is_invalid));
                        break;
                    case MUResult.WrongCRC:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Invalid_CRC));
                        break;
                    case MUResult.WrongSerialNumber:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Invalid_Serial_Number));
                        break;
                    case MUResult.WrongMACAddress:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Invalid_MAC_Address));
                        break;
                    case MUResult.WrongHWRevision:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Invalid_Hardware_Version));
                        break;
                    case MUResult.BackupError:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(String.Format("{0}\n{1}",
                            Resources.Unable_to_update_license,
                            Resources.Unable_to_backup_configuration));
                        break;
                    // Any code not listed, including those from OpenConnection or
                    // SendConfiguration, gets only the generic message.
                    default:
                        GetService<IMessageBoxService>().
                            ShowErrorMessage(Resources.Unable_to_update_license);
                        break;
                }
            };

            // The catch only covers starting the worker; exceptions thrown inside DoWork do not
            // reach it.
            try
            {
                worker.RunWorkerAsync();
            }
            catch
            {
                GetService<IMessageBoxService>().
                    ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
            }
        }

        private void SelectFileClick()
        {
            // The first argument is the default extension, and the filter offers .sdat files or
            // all files.
            string fileName = GetService<IMessageBoxService>().OpenFileDialog(".sdat",
                "Signed License Files | *.sdat|All Files|*.*");
            // An empty string means no file was chosen, and the previous FileName is kept.
            if (fileName != String.Empty) FileName = fileName;
        }

        /// <summary>
        /// Called last in the worker chain after the license is sent. It re-reads device info,
        /// builds a fresh configuration from the driver template, merges settings from the
        /// backed-up CID file, and sends the result to the device.
        /// </summary>
        private MUResult UpdateConfiguration()
        {
            // Info is read again because the license update may change what the device reports.
            MUResult result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
            if (result != MUResult.Success) return result;

            try
            {
                Configuration config = null;
                // The driver is chosen by the device's configuration version, parsed
                // culture-invariantly with only a decimal point allowed, so "7.1" gives 7.1m,
                // while a sign or thousands separator throws and lands in the catch below.
                driver = DriverUtility.LoadDriver(Decimal.Parse(EquipmentInfo.CfgVer,
                    NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture));

                if (driver != null)
                {
                    driver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, EquipmentInfo.Cortec);
                    config = new Configuration(Constants.DEFAULT_ICD_FILE);
                }

                // When no driver is found, config stays null and the method returns the Success
                // from ReadInfo without sending anything.
                if (config != null)
                {
                    // Loads the configuration saved by the backup step in Execute, so the backup
                    // must have run first.
                    Configuration newConfiguration = new Configuration(backup.CidFilePath);
                    // Passes both the backed-up SCL and the fresh template SCL to the Ethernet
                    // merge.
                    Components.Communication.Model.Communication.SaveNewEthernet(newConfiguration.SCLObject, config.SCLObject);
                    config.AdjustNewConfiguration(config);
                    // Private sections are added only when ConfigVersion is above 6.
                    if(Parameters.ConfigVersion > 6)
                        ConfigurationUpdate.AddPrivateSections(config, EquipmentInfo.Cortec);
                    driver.SaveNewConfiguration(newConfiguration.SCLObject,
                        config.SCLObject, EquipmentInfo.Cortec, EquipmentInfo.HwRev, null);

                    // Sends the rebuilt configuration with empty logic and external reference
                    // objects, and its result becomes the method's result.
                    result = ConfigurationTransfer.SendConfiguration(Parameters.CommunicationConnection, driver,
                            config, new Logic(String.Empty, config.SCLObject), new ExternalReference(String.Empty));
                }
            }
            catch
            {
                // Any exception, such as a parse error, a missing CID file or a driver failure, is
                // reported as UnsupportedConfigurationObject, which the completion handler shows
                // as a license or software incompatibility.
                result = MUResult.UnsupportedConfigurationObject;
            }

            return result;
        }

        /// <summary>
        /// Checks for subscribers, since raising an event with no handlers would throw.
        /// </summary>
        protected void RaiseSendFile()
        {
            if (OnSendFile != null)
                OnSendFile(this, new EventArgs());
        }

        protected void RaiseHMIRunning()
        {
            if (OnHMIRunning != null)
                OnHMIRunning(this, new EventArgs());
        }

        /// <summary>
        /// Order matters here: notify listeners, resolve a running HMI, check the file, then start
        /// the update. Cancelling the HMI prompt stops everything after OnSendFile.
        /// </summary>
        protected override void OkClick()
        {
            RaiseSendFile();

            if (IsHMIRunning)
            {
                string text = String.Format("{0} {1} \n{2}",
                    Resources.Unable_to_update_license, Resources.HMI_is_running, Resources.Would_you_like_to_close_the_HMI_window_and_update_the_license);
                // Uses the WPF MessageBox directly with OK as the default button, instead of the
                // message box service used elsewhere.
                System.Windows.MessageBoxResult result = MessageBox.Show(text,
                    Resources.Confirm, MessageBoxButton.OKCancel, MessageBoxImage.Question, System.Windows.MessageBoxResult.OK);
                
                if (result == System.Windows.MessageBoxResult.OK)
                    RaiseHMIRunning();
                else
                    return;
            }

            // A null, empty or missing file path stops here with an error, and Execute is not
            // called.
            if (String.IsNullOrEmpty(FileName) || !File.Exists(FileName))
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.License_File_Not_Found);
            else
                Execute();
        }

    }
}
