/*
 * Main window view model for a CID configuration editor. It exposes menu labels, relay commands
 * that open, save, update, export and transfer configurations, and bindable flags that turn the
 * tabs and menu on and off. Long tasks run on a BackgroundWorker. The calling thread sets the busy
 * state, DoWork chains MUResult steps and stops at the first non-success, and RunWorkerCompleted
 * restores the UI and turns the result into a message or a Mediator broadcast. All methods read
 * and write the shared Parameters object: active configuration, driver, connection, credentials,
 * MustSave and IsSaved. The constructor registers for Connected and Disconnected messages, and
 * UnregisterEvents, called from ClosingWindow, removes them.
 */
using Commands;
using IEC61850.SCL;
using MU320DriverBase;
using NLog;
using Services;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;

using MU320Configurator.Util;
using System.Threading;
using MU320Configurator.Util.Properties;
using System.Xml;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using Components.Base.ViewModel;
using Connections.Base;
using Components.Communication.Objects;
using Components.Dataset.Model;
using Components.IEC61850.Util;
using System.Collections.Generic;
using Utility = MU320Configurator.Util.Utility;

namespace MU320Configurator.ViewModel
{
    public class MainWindowViewModel : ControlViewModelBase
    {
        #region Getters
        /// <summary>
        /// Label getters read the resource on every get, so when UpdateLanguage raises
        /// PropertyChanged with an empty name they return text in the current language.
        /// </summary>
        public string FileLabel
        {
            get
            {
                return Resources.File;
            }
        }

        public string NewCIDLabel
        {
            get
            {
                return Resources.New_CID;
            }
        }

        public string OpenCIDLabel
        {
            get
            {
                return Resources.Open_CID;
            }
        }

        public string SaveCIDLabel
        {
            get
            {
                return Resources.Save_CID;
            }
        }

        public string SaveCIDAsLabel
        {
            get
            {
                return Resources.Save_CID_As;
            }
        }
        
        public string UpdateCIDLabel
        {
            get
            {
                // The 6.2 target version here also appears in UpdateFile's confirmation and driver
                // load, and as the EnabledUpdateCID threshold in OpenConfig; they must change
                // together.
                return string.Format(Resources.Update_CID, 6.2m);
            }
        }

        public string ExportConfigurationReportLabel
        {
            get
            {
                return Resources.Export_Configuration_Report_as_PDF;
            }
        }

        public string ExitLabel
        {
            get
            {
                return Resources.Exit;
            }
        }

        public string CommunicationLabel
        {
            get
            {
                return Resources.Communication;
            }
        }

        public string ReceiveConfigurationLabel
        {
            get
            {
                return Resources.Receive_Configuration;
            }
        }

        public string SendConfigurationLabel
        {
            get
            {
                return Resources.Send_Configuration;
            }
        }

        public string IEDLabel
        {
            get
            {
                return Resources.IED;
            }
        }

        public string PowerSystemLabel
        {
            get
            {
                return Resources.Power_System;
            }
        }

        /// <summary>
        /// Unlike the other labels this text is stored. It is set in the constructor and after
        /// every Open, so a language change alone re-reads the stored string, not the resource.
        /// </summary>
        private string goose_label;
        public string GOOSELabel
        {
            get
            {
                return goose_label;
            }

            set
            {
                goose_label = value;
                RaisePropertyChanged("GOOSELabel");
            }
        }

        public string SampledValuesLabel
        {
            get
            {
                return Resources.Sampled_Values;
            }
        }

        public string LogicLabel
        {
            get
            {
                return Resources.Logic;
            }
        }

        public string BinaryLabel
        {
            get
            {
                // Taken from the shared Components language resources rather than this project's
                // Resources.
                return Components.LanguageResources.Properties.Resources.Binary;
            }
        }
        #endregion

        #region Commands
        private ICommand openCIDCommand;

        public ICommand OpenCIDCommand
        {
            get
            {
                // Each command is created on the first get and cached, so the view always binds to
                // the same instance.
                if (openCIDCommand == null)
                    openCIDCommand = new RelayCommand((param) =>
                    {
                        // The answer to the save prompt is ignored. The open dialog follows
                        // whether the user saved, declined, or the save failed.
                        MustSave(false);
                        string fileName = GetService<IMessageBoxService>().OpenFileDialog(".cid", "CID Files |*.cid|All Files|*.*");
                        // An empty name from the dialog skips the load; Open itself runs on a
                        // worker.
                        if (fileName != "")
                            Open(fileName);
                    });
                return openCIDCommand;
            }
        }

        private ICommand saveCIDCommand;

        public ICommand SaveCIDCommand
        {
            get
            {
                if (saveCIDCommand == null)
                    saveCIDCommand = new RelayCommand((param) => SaveFile());
                return saveCIDCommand;
            }
        }

        private ICommand saveCIDAsCommand;

        public ICommand SaveCIDAsCommand
        {
            get
            {
                if (saveCIDAsCommand == null)
                    saveCIDAsCommand = new RelayCommand((param) => SaveFileAs());
                return saveCIDAsCommand;
            }
        }

        private ICommand updateCIDCommand;

        public ICommand UpdateCIDCommand
        {
            get
            {
                if (updateCIDCommand == null)
                    updateCIDCommand = new RelayCommand((param) => UpdateFile());
                return updateCIDCommand;
            }
        }
        
        private ICommand exportConfigurationAsPDFCommand;

        public ICommand ExportConfigurationAsPDFCommand
        {
            get
            {
                if (exportConfigurationAsPDFCommand == null)
                    exportConfigurationAsPDFCommand = new RelayCommand((param) => ExportConfigurationAsPDF());
                return exportConfigurationAsPDFCommand;
            }
        }

        private ICommand readConfigurationCommand;

        public ICommand ReadConfigurationCommand
        {
            get
            {
                if (readConfigurationCommand == null)
                    readConfigurationCommand = new RelayCommand((param) => ReadConfiguration());
                return readConfigurationCommand;
            }
        }

        private ICommand sendConfigurationCommand;

        public ICommand SendConfigurationCommand
        {
            get
            {
                if (sendConfigurationCommand == null)
                    sendConfigurationCommand = new RelayCommand((param) => PrepareToSendConfiguration());
                return sendConfigurationCommand;
            }
        }

        private ICommand ihmStatusCommand;

        public ICommand IHMStatusCommand
        {
            get
            {
                if (ihmStatusCommand == null)
                {
                    ihmStatusCommand = new RelayCommand((param) =>
                    {
                        // The HMI status dialog opens straight away only if both the flag and the
                        // connection report connected. Otherwise Connect opens it once connected.
                        if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                            RaiseOpenDialog(WindowType.HMIStatus);
                        else
                        {
                            // Without a session the login comes first, as on the start window; a
                            // cancelled login connects nothing.
                            if (string.IsNullOrEmpty(Parameters.User) || string.IsNullOrEmpty(Parameters.Password))
                                RaiseOpenDialog(WindowType.UserLogged);
                            // Checked again instead of using else, so credentials entered in the
                            // login dialog raised just above are used at once.
                            if (!string.IsNullOrEmpty(Parameters.User) && !string.IsNullOrEmpty(Parameters.Password))
                                Connect(WindowType.HMIStatus);
                        }
                    });
                }
                return ihmStatusCommand;
            }
        }
        #endregion

        #region Propeties
        /// <summary>
        /// OnOpenFile is raised after a configuration loads (OpenConfig, UpdateFile completion) and
        /// when EnableOptionsOpen disables the options.
        /// </summary>
        public event EventHandler OnOpenFile;

        public event EventHandler OnIdentificationUpdated;

        public event EventHandler OnDatasetUpdated;

        public event EventHandler OnSendFile;

        public event EventHandler OnHMIRunning;

        /// <summary>
        /// The handlers are kept in fields so the same delegate instances can be passed to
        /// Mediator.Unregister.
        /// </summary>
        Action<object> deviceConnectedAction;
        Action<object> deviceDisconnectedAction;

        /// <summary>
        /// Hold the credentials across the reconnect after an IP change in SendConfiguration.
        /// Connect copies them back when it finds Parameters.User or Password empty.
        /// </summary>
        private string currentUser;
        private string currentPassword;

        private string statusBarText;
        private string connectedDevice;

        private bool enableTabControl;
        private bool enableMenu;
        private bool enableMenuItens;
        private bool enabledAnalogicTab;
        private bool enabledUpdateCID;
        private bool isHMIRunning;

        /// <summary>
        /// Filled by ValidateDatasets through its ref argument and consumed by UpdateDatasets, so
        /// UpdateDatasets only has data to act on after a failed ValidateDatasets.
        /// </summary>
        List<tDataSet> datasetsToChange = new List<tDataSet>();

        public string WindowTitle
        {
            get
            {
                // The file name is appended only when the configuration has a file on disk. For
                // example, FileName "C:\cfg\a.cid" gives "MU320 Extended Configurator -
                // C:\cfg\a.cid".
                string windowTitle = "MU320 Extended Configurator";
                if (IsSaved && Parameters.ActiveConfiguration != null)
                    windowTitle = string.Format("{0} - {1}", windowTitle, Parameters.ActiveConfiguration.FileName);
                return windowTitle;
            }
        }
        public string StatusBarText
        {
            get
            {
                return statusBarText;
            }

            set
            {
                // These setters raise PropertyChanged only on a real change. IsSaved,
                // IsHMIRunning, EnabledAnalogicTab and GOOSELabel raise it on every set.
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
                if (connectedDevice != value)
                {
                    connectedDevice = value;
                    RaisePropertyChanged("ConnectedDevice");
                }
            }
        }

        public bool EnableTabControl
        {
            get
            {
                return enableTabControl;
            }

            set
            {
                if (enableTabControl != value)
                {
                    enableTabControl = value;
                    RaisePropertyChanged("EnableTabControl");
                }
            }
        }

        public bool EnableMenu
        {
            get
            {
                return enableMenu;
            }

            set
            {
                if (enableMenu != value)
                {
                    enableMenu = value;
                    RaisePropertyChanged("EnableMenu");
                }
            }
        }

        public bool EnableMenuItens
        {
            get
            {
                return enableMenuItens;
            }

            set
            {
                if (enableMenuItens != value)
                {
                    enableMenuItens = value;
                    RaisePropertyChanged("EnableMenuItens");
                }
            }
        }

        public bool EnabledUpdateCID
        {
            get
            {
                return enabledUpdateCID;
            }

            set
            {
                if (enabledUpdateCID != value)
                {
                    enabledUpdateCID = value;
                    RaisePropertyChanged("EnabledUpdateCID");
                }
            }
        }

        /// <summary>
        /// Stored in Parameters, not a field. It marks that the configuration has a file to save
        /// to, while Parameters.MustSave marks unsaved changes. Setting it refreshes WindowTitle,
        /// which depends on it.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return Parameters.IsSaved;
            }
            set
            {
                Parameters.IsSaved = value;
                RaisePropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Set from outside this class; PrepareToSendConfiguration asks to close the HMI window
        /// while it is true.
        /// </summary>
        public bool IsHMIRunning
        {
            get
            {
                return isHMIRunning;
            }
            set
            {
                isHMIRunning = value;
                RaisePropertyChanged("IsHMIRunning");
            }
        }

        public bool EnabledAnalogicTab
        {
            get
            {
                return enabledAnalogicTab;
            }

            set
            {
                enabledAnalogicTab = value;
                RaisePropertyChanged("EnabledAnalogicTab");
            }
        }
        #endregion
        /// <summary>
        /// The UI thread's context (the dispatcher's in the program), null where none runs.
        /// </summary>
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        /// <summary>
        /// The uiContext initializer runs as part of construction, so it captures the context of
        /// the thread that creates the view model.
        /// </summary>
        public MainWindowViewModel()
        {
            ProgressBarVisibility = false;
            StatusBarText = "MU320 Extended Configurator";
            UpdateConnectedDevice();

            EnableTabControl = true;
            EnableMenu = true;
            // Passing true only enables the tab control and menu items; OnOpenFile is raised only
            // when disabling.
            EnableOptionsOpen(true);

            GOOSELabel = Resources.Goose_and_Report;

            deviceConnectedAction = (obj) => 
            {
                UpdateConnectedDevice();
            };

            deviceDisconnectedAction = (obj) =>
            {
                DeviceDisconnected();
            };

            // This view model also answers its own broadcasts: Connected refreshes the device
            // text, and Disconnected closes the connection through DeviceDisconnected.
            Mediator.Register(ViewModelMessages.Connected, deviceConnectedAction);
            Mediator.Register(ViewModelMessages.Disconnected, deviceDisconnectedAction);
        }

        public override void UnregisterEvents()
        {
            // The base class events are removed first, then the two Mediator registrations made in
            // the constructor.
            base.UnregisterEvents();

            Mediator.Unregister(ViewModelMessages.Connected, deviceConnectedAction);
            Mediator.Unregister(ViewModelMessages.Disconnected, deviceDisconnectedAction);
        }

        #region Methods
        /// <summary>
        /// Returns null when the closing prompt is cancelled or its save does not complete. It
        /// returns false when nothing needed saving or the user chose No, and otherwise the result
        /// of SaveFile. The non-closing prompt has no cancel, so it never returns null.
        /// </summary>
        public bool? MustSave(bool isClosing = true)
        {
            // Stays null only when the closing prompt returns Cancel, the default button. For
            // example, closing with Yes gives true if SaveFile succeeds and null if it fails,
            // which keeps the window open.
            bool? resultSave = null;
            if (Parameters.MustSave)
            {
                if (isClosing)
                {
                    var messageBoxResult = System.Windows.MessageBox.Show(
                            Resources.The_configuration_was_modified_Save_modification_now,
                            Resources.Exit_Confirmation,
                            MessageBoxButton.YesNoCancel,
                            MessageBoxImage.Warning,
                            System.Windows.MessageBoxResult.Cancel
                        );
                    if (messageBoxResult == System.Windows.MessageBoxResult.Yes)
                        resultSave = SaveFile() ? (bool?)true : null;
                    else if (messageBoxResult == System.Windows.MessageBoxResult.No)
                        resultSave = false;
                }
                else
                {
                    // The non-closing prompt goes through the message service; any answer other
                    // than Yes counts as No.
                    Services.MessageBoxResult messageBoxResult = GetService<IMessageBoxService>().ShowQuestionMessage(
                            Resources.The_configuration_was_modified_Save_modification_now
                        );
                    if (messageBoxResult == Services.MessageBoxResult.Yes)
                        resultSave = SaveFile();
                    else
                        resultSave = false;
                }

            }
            else
            {
                resultSave = false;
            }
            return resultSave;
        }

        public bool SaveFile()
        {
            bool result = true;
            // IsSaved means the configuration already has a file, so it is written in place;
            // otherwise the work goes to SaveFileAs.
            if (IsSaved)
            {
                bool updateDataset = false;
                // Datasets are checked before writing. If data lacks references, the user is asked
                // to update them. Declining, or a failed update, returns false without writing,
                // and MustSave stays as it was.
                if (ValidateDatasets() == MUResult.MUX0025SCL_DATA_DATASET_WITHOUT_DATA_SET_REFERENCE)
                { 
                    updateDataset = UpdateDatasets();

                    if (updateDataset)
                        RaiseDatasetUpdated();
                    else
                        return false;
                }

                Parameters.ActiveConfiguration.SaveFile(Parameters.ActiveConfiguration.FileName, true, true);
                // Cleared only after the write returns. An exception from the write is not caught
                // here and leaves MustSave set.
                Parameters.MustSave = false;
            }
            else
            {
                result = SaveFileAs();
            }
            return result;
        }

        public bool SaveFileAs()
        {
            string fileName = string.Empty;
            string path = string.Empty;
            // The save dialog starts at the current file's folder and name when one exists,
            // otherwise at configuration.cid in DEFAULT_CID_PATH.
            if (IsSaved)
            {
                fileName = Path.GetFileName(Parameters.ActiveConfiguration.FileName);
                path = Path.GetDirectoryName(Parameters.ActiveConfiguration.FileName);
            }
            else
            {
                fileName = Path.GetFileName("configuration.cid");
                path = Constants.DEFAULT_CID_PATH;
            }

            string filePath = GetService<IMessageBoxService>().SaveFileDialog(".cid", "CID Files |*.cid|All Files|*.*", fileName, path);
            // A null or empty path means the dialog produced no file; nothing is validated or
            // written and false is returned.
            if (!string.IsNullOrEmpty(filePath))
            {
                bool updateDataset = false;
                if (ValidateDatasets() == MUResult.MUX0025SCL_DATA_DATASET_WITHOUT_DATA_SET_REFERENCE)
                {
                    updateDataset = UpdateDatasets();

                    if (updateDataset)
                        RaiseDatasetUpdated();
                    else
                        return false;
                }

                Parameters.ActiveConfiguration.SaveFile(filePath, true, true);
                Parameters.MustSave = false;
                // Set after the write so WindowTitle now includes the file name and later saves go
                // through SaveFile's in-place branch.
                IsSaved = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public MUResult UpdateFile()
        {
            // Returned before the worker finishes. It stays success unless the user answers No or
            // starting the worker throws, and the command binding discards it.
            MUResult result = MUResult.MUX0000MU320_SUCCESS;

            BackgroundWorker bw = new BackgroundWorker();

            string changesToCompatibility = string.Format(" - {0} {1} {2}", Resources.Firmware_Version, "04A03", Resources.Or_higher_Check_compatibility_on_FW_release_notes);
            string confirmUpdate = string.Format(Resources.Confirm_Update_CID, 6.2m, changesToCompatibility);
            Services.MessageBoxResult confirm = GetService<IMessageBoxService>().ShowQuestionMessage(confirmUpdate);
            // No returns INTERNAL_ERROR as the cancel marker; any other answer goes on.
            if (confirm == Services.MessageBoxResult.No)
                return MUResult.MUX0001MU320_INTERNAL_ERROR;

            // RaiseEditStarted here is paired with RaiseEditEnded in the completion handler, which
            // runs whatever the result.
            RaiseEditStarted();
            ProgressBarVisibility = true;

            bw.DoWork += (s, args) =>
            {
                Configuration activeConfiguration = Parameters.ActiveConfiguration;

                // The target is built by loading the 6.2 driver, writing its template for the
                // selected part number to DEFAULT_ICD_FILE, and reading that file back as a
                // Configuration.
                IMU320DriverBase driver = DriverUtility.LoadDriver(6.2m);
                driver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber);

                Configuration configVC = new Configuration(Constants.DEFAULT_ICD_FILE);

                // Runs only when the version equals 6. For example, a 6.1 configuration skips this
                // step and goes straight to SaveNewConfiguration.
                if (activeConfiguration.ConfigVersion == 6)
                    ConfigurationUpdate.Update(activeConfiguration, configVC, Parameters.SelectedPartNumber);

                // "04A03" is the firmware string also written into the confirmation text and the
                // success log.
                result = driver.SaveNewConfiguration(activeConfiguration.SCLObject, configVC.SCLObject, Parameters.SelectedPartNumber, string.Empty, "04A03");

                if (result == MUResult.MUX0000MU320_SUCCESS)
                {
                    //Save configuration
                    string filePath = GetService<IMessageBoxService>().SaveFileDialog(".cid", "CID Files |*.cid|All Files|*.*", Path.GetFileName(Parameters.ActiveConfiguration.FileName), Path.GetDirectoryName(Parameters.ActiveConfiguration.FileName));
                    // If the user saves, the written configuration is reopened through Open, which
                    // starts its own worker. Cancelling leaves the change in memory and marks it
                    // unsaved.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        activeConfiguration.SaveFile(filePath, true, true);
                        //Open activeConfiguration to generate a clean startup
                        Open(Parameters.ActiveConfiguration.FileName, false, true);
                    }
                    else
                    {
                        Parameters.MustSave = true;
                    }
                }
            };

            bw.RunWorkerCompleted += (s, args) =>
            {
                // An exception thrown in DoWork reaches here as args.Error and is reported as
                // INTERNAL_ERROR.
                if (args.Error != null)
                    result = MUResult.MUX0001MU320_INTERNAL_ERROR;
                RaiseEditEnded();
                // Raised for every outcome so the view reflects whatever state the configuration
                // was left in.
                RaiseOpenFile();
                ProgressBarVisibility = false;

                switch (result)
                {
                    case MUResult.MUX0000MU320_SUCCESS:
                        logger.Info(string.Format("The configuration was updated to be compatible to the Firmware version {0}.", "04A03"));
                        GetService<IMessageBoxService>().ShowInfoMessage(Resources.The_updated_configuration_was_loaded);
                        break;
                    case MUResult.MUX0025SCL_DATA_DATASET_WITHOUT_DATA_SET_REFERENCE:
                        GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}\n{2}", Resources.Unable_to_update_configuration, Components.LanguageResources.Properties.Resources.There_is_data_without_reference_in_datasets, Resources.See_log_for_details));
                        break;
                    default:
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_update_configuration);
                        break;
                }
            };

            try
            {
                // The try only covers starting the worker; exceptions inside DoWork arrive through
                // args.Error instead.
                bw.RunWorkerAsync();
            }
            catch (Exception e)
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
                logger.ErrorException(string.Format("Unable to update configuration: [{0}]", e.Message), e);

                result = MUResult.MUX0001MU320_INTERNAL_ERROR;
            }

            return result;
        }

        public bool ExportConfigurationAsPDF()
        {
            // The dialog suggests configuration.pdf in TEMP_PATH. Cancelling returns false with no
            // message.
            string filePath = GetService<IMessageBoxService>().SaveFileDialog(".pdf", "PDF Files |*.pdf|All Files|*.*", "configuration.pdf", Constants.TEMP_PATH);
            bool exported = false;
            if (!string.IsNullOrEmpty(filePath))
            {
                exported = Parameters.ActiveDriver.ExportConfigurationAsPDF(filePath);
                if (!exported)
                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_export_the_configuration_report);
                else
                {
                    // A report that was written but cannot be opened is only logged, and the
                    // method still returns true.
                    try
                    {
                        // The report opens in the program the system gives to .pdf files.
                        Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException(string.Format("Unable to open the PDF file: [{0}]", filePath), e);
                    }
                }
            }

            return exported;
        }

        public void ReadConfiguration()
        {
            MUResult result;

            // Only one transfer runs at a time; ProcessRunning is set by each transfer before its
            // worker starts and cleared in its completion handler.
            if (Parameters.ProcessRunning)
            {
                GetService<IMessageBoxService>().ShowInfoMessage(string.Format("{0} {1}", Resources.Unable_to_receive_configuration_from_device, Resources.There_are_some_process_in_running));
            }
            else
            {

                // The save prompt's answer is ignored, so reading goes ahead even when a save was
                // declined or failed.
                MustSave(false);

                if (!ValidateAuthentication())
                {
                    // With no configuration loaded, a failed or cancelled login closes the window,
                    // because there is nothing to show.
                    if (Parameters.ActiveConfiguration == null)
                        RaiseCloseRequested();
                    return;
                }

                result = MUResult.MUX0000MU320_SUCCESS;
                BackgroundWorker bw = new BackgroundWorker();
                Parameters.ProcessRunning = true;
                StatusBarText = Resources.Receiving_configuration_please_wait;
                ProgressBarVisibility = true;
                EnableTabControl = false;
                EnableMenu = false;

                bw.DoWork += (s, args) =>
                {
                    // A new connection is opened when there is none, it is not marked connected,
                    // or it was made as user "mon". An existing connection is reused otherwise.
                    if (Parameters.CommunicationConnection == null || !Parameters.IsConnected || Parameters.CommunicationConnection.User == "mon")
                        result = ConfigurationTransfer.OpenConnection(true);

                    if (result == MUResult.MUX0000MU320_SUCCESS)
                        result = ConfigurationTransfer.ReceiveConfiguration(Parameters.CommunicationConnection);
                };

                bw.RunWorkerCompleted += (s, args) =>
                {
                    if (args.Error != null)
                        result = MUResult.MUX0001MU320_INTERNAL_ERROR;
                    Parameters.ProcessRunning = false;
                    StatusBarText = "MU320 Extended Configurator";
                    ProgressBarVisibility = false;
                    EnableTabControl = true;
                    EnableMenu = true;

                    switch (result)
                    {
                        case MUResult.MUX0000MU320_SUCCESS:
                            // The received file is loaded directly on this thread with mustSave
                            // true and isSaved false. It counts as modified, has no file name in
                            // the title, and its first save goes through Save As.
                            if (OpenConfig(Path.Combine(Constants.TEMP_PATH, "configuration.cid"), true, false) == MUResult.MUX0000MU320_SUCCESS)
                                GetService<IMessageBoxService>().ShowInfoMessage(Resources.Configuration_successfully_received_The_new_configuration_was_loaded);

                            // Connected is broadcast after a successful receive even when loading
                            // the received file failed.
                            Mediator.NotifyColleagues(ViewModelMessages.Connected, this);
                            break;
                        case MUResult.MUX0003HWTRANSP_AUTH_FAIL:
                            Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                            break;
                        case MUResult.MUX0002HWTRANSP_CONNECTION_FAIL:
                            Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                            break;
                        case MUResult.MUX0010CONFIG_TRANSFER_UNABLE_TO_READ_INFO:
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_read_info_from_device);
                            break;
                        default:
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_receive_configuration_from_device);
                            break;
                    }

                    UpdateConnectedDevice();

                    // If the read failed and no configuration was ever loaded, the window closes.
                    if (result != MUResult.MUX0000MU320_SUCCESS && Parameters.ActiveConfiguration == null)
                        RaiseCloseRequested();
                };

                try
                {
                    bw.RunWorkerAsync();
                }
                catch
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
                    UpdateConnectedDevice();
                }
            }
        }

        private void PrepareToSendConfiguration()
        {
            string message;

            // Raised before any check, so the view is notified even when the send is then refused.
            RaiseSendFile();

            if (IsHMIRunning)
            {
                string messageError = Resources.Unable_to_send_configuration_to_device + " " + Resources.HMI_is_running + " \n" + Resources.Would_you_like_to_close_the_HMI_window_and_send_the_configuration;
                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(messageError, Resources.Confirm, MessageBoxButton.OKCancel, MessageBoxImage.Question, System.Windows.MessageBoxResult.OK);

                // OK raises OnHMIRunning for the view to act on and then continues with the send;
                // Cancel stops here.
                if (result == System.Windows.MessageBoxResult.OK)
                    RaiseHMIRunning();
                else
                    return;
            }

            if (Parameters.ProcessRunning)
            {
                GetService<IMessageBoxService>().ShowInfoMessage(string.Format("{0} {1}", Resources.Unable_to_send_configuration_to_device, Resources.There_are_some_process_in_running));
            }
            else
            {
                if (!ValidateAuthentication())
                    return;

                message = Resources.Send_this_configuration;

                // Warns when the configuration's network settings differ from those used to
                // connect to the device.
                if (Parameters.NetworkConfigurationChanged())
                    message = Resources.The_configuration_IP_address_is_different_from_the_IP_address_that_has_been_configured_to_connect_to_device + "\n" + message;

                if (GetService<IMessageBoxService>().ShowQuestionMessage(message) == Services.MessageBoxResult.Yes)
                    if (Parameters.ActiveConfiguration.FileName != "")
                    {
                        MUResult result = MUResult.MUX0000MU320_SUCCESS;
                        BackgroundWorker bw = new BackgroundWorker();
                        Parameters.ProcessRunning = true;
                        StatusBarText = Resources.Reading_device_info_please_wait;
                        ProgressBarVisibility = true;
                        EnableTabControl = false;
                        EnableMenu = false;

                        bw.DoWork += (s, args) =>
                        {
                            // The checks stop at the first failure. For example, a dataset check
                            // that returns MUX0025 skips the connection and all device checks; the
                            // completion then offers UpdateDatasets and calls
                            // SendConfiguration(true), which connects on its own.
                            result = ValidateDatasets();

                            if (result == MUResult.MUX0000MU320_SUCCESS && (Parameters.CommunicationConnection == null || !Parameters.IsConnected || Parameters.CommunicationConnection.User == "mon"))
                                result = ConfigurationTransfer.OpenConnection(true);

                            if (result == MUResult.MUX0000MU320_SUCCESS)
                                result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);

                            if (result == MUResult.MUX0000MU320_SUCCESS)
                                result = CheckModel();

                            if (result == MUResult.MUX0000MU320_SUCCESS)
                                result = ValidateConfigVersion();

                            if (result == MUResult.MUX0000MU320_SUCCESS)
                                result = ValidateInfo();
                        };

                        bw.RunWorkerCompleted += (s, args) =>
                        {
                            // MUX0008 means the stored identification differs from the device's.
                            // Yes saves the device's serial, firmware and hardware values with the
                            // default vendor and treats the result as success. No leaves MUX0008,
                            // which the switch below ignores.
                            message = String.Format("{0}\n{1}", Resources.Some_part_of_IED_information_does_not_match_with_current_configuration, Resources.Do_you_want_to_overwrite_your_setting_and_send_it_to_device);

                            if (result == MUResult.MUX0008WARN_DIFFERENT_EQUIPMENT_INFO && GetService<IMessageBoxService>().ShowQuestionMessage(message) == Services.MessageBoxResult.Yes)
                            {
                                Identification id = new Identification();
                                id.SerialNumber = EquipmentInfo.Serial;
                                id.FirmwareVersion = EquipmentInfo.FwRev;
                                id.HardwareVersion = EquipmentInfo.HwRev;
                                id.Vendor = Parameters.DefaultConfiguration.Vendor;
                                id.Save();
                                RaiseIdentificationUpdated();
                                result = MUResult.MUX0000MU320_SUCCESS;
                            }

                            // ProcessRunning must be cleared before the switch, because
                            // SendConfiguration refuses to start while it is true.
                            Parameters.ProcessRunning = false;
                            StatusBarText = "MU320 Extended Configurator";
                            ProgressBarVisibility = false;
                            EnableTabControl = true;
                            EnableMenu = true;

                            switch (result)
                            {
                                case MUResult.MUX0000MU320_SUCCESS:
                                    // Starts a second worker that does the actual transfer.
                                    SendConfiguration();
                                    break;
                                case MUResult.MUX0003HWTRANSP_AUTH_FAIL:
                                    Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                                    break;
                                case MUResult.MUX0002HWTRANSP_CONNECTION_FAIL:
                                    Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                                    break;
                                case MUResult.MUX0001MU320_INTERNAL_ERROR:
                                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_send_configuration_to_device);
                                    break;
                                case MUResult.MUX0010CONFIG_TRANSFER_UNABLE_TO_READ_INFO:
                                    GetService<IMessageBoxService>().ShowInfoMessage(string.Format("{0}\n{1}", Resources.Unable_to_send_configuration_to_device, Resources.Unable_to_read_info_from_device));
                                    break;
                                case MUResult.MUX0006CONFIG_TRANSFER_WARN_DIFFERENT_CONFIG_VERSION:
                                    GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}", Resources.Unable_to_send_configuration_to_device, Resources.The_firmware_version_and_the_configuration_version_do_not_match));
                                    break;
                                case MUResult.MUX0005CONFIG_TRANSFER_WARN_DIFFERENT_CORTEC:
                                    GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}", Resources.Unable_to_send_configuration_to_device, Resources.The_equipment_model_is_different_from_the_current_configuration_model));
                                    break;
                                case MUResult.MUX0008WARN_DIFFERENT_EQUIPMENT_INFO:
                                    //The operation was canceled by user;
                                    break;
                                case MUResult.MUX0025SCL_DATA_DATASET_WITHOUT_DATA_SET_REFERENCE:
                                    if (UpdateDatasets())
                                        SendConfiguration(true);
                                    break;
                                default:
                                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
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
            }
        }

        /// <summary>
        /// reloadInterface is passed on to Connect or Reload, which raise OnDatasetUpdated when
        /// they finish.
        /// </summary>
        public void SendConfiguration(bool reloadInterface = false)
        {
            MUResult result;
            string ipAddress;

            if (Parameters.ProcessRunning)
            {
                GetService<IMessageBoxService>().ShowInfoMessage(string.Format("{0} {1}", Resources.Unable_to_send_configuration_to_device, Resources.There_are_some_process_in_running));
            }
            else
            {
                result = MUResult.MUX0000MU320_SUCCESS;
                BackgroundWorker bw = new BackgroundWorker();
                Parameters.ProcessRunning = true;
                StatusBarText = Resources.Sending_configuration_please_wait;
                ProgressBarVisibility = true;
                EnableTabControl = false;
                EnableMenu = false;
                ipAddress = "";

                bw.DoWork += (s, args) =>
                {
                    // Unlike the receive and prepare paths, a connection made as "mon" is reused
                    // here.
                    if (Parameters.CommunicationConnection == null || !Parameters.IsConnected)
                        result = ConfigurationTransfer.OpenConnection(true);

                    if (result == MUResult.MUX0000MU320_SUCCESS)
                        result = ConfigurationTransfer.SendConfiguration(Parameters.CommunicationConnection, Parameters.ActiveDriver, null, null, null);

                    // After a successful send the configuration's network settings become the
                    // active ones, and the new device address is read for the reconnect.
                    if (result == MUResult.MUX0000MU320_SUCCESS)
                    {
                        Parameters.SetActiveNetworkConfiguration();

                        ipAddress = ConfigurationTransfer.GetIpAddress();
                    }
                };

                bw.RunWorkerCompleted += (s, args) =>
                {
                    Parameters.ProcessRunning = false;
                    StatusBarText = "MU320 Extended Configurator";
                    ProgressBarVisibility = false;
                    EnableTabControl = true;
                    EnableMenu = true;

                    switch (result)
                    {
                        case MUResult.MUX0000MU320_SUCCESS:

                            #region Changed device address
                            // If the address used to connect differs from the configuration's
                            // address list, the device must be reached at a new IP. Otherwise the
                            // existing connection is reloaded.
                            if (Utility.ChangedIpAddress(Components.Communication.Objects.Settings.IpAddress, Parameters.GetIpAddressList()))
                            {
                                //Get current user name and password to keep connection
                                currentUser = Parameters.User;
                                // The credentials are copied before the Disconnected broadcast so
                                // Connect can restore them if the disconnect leaves them empty.
                                currentPassword = Parameters.Password;

                                //Changed device address
                                Components.Communication.Objects.Settings.IpAddress = ipAddress;

                                //Disconnect
                                Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                                // Passing reconnecting true makes Connect wait 15 seconds on its
                                // worker before opening the connection at the new address.
                                Connect(null, true, reloadInterface);
                            }
                            else
                            {
                                Reload(reloadInterface);
                            }
                            #endregion

                            // Shown at once, while the reconnect or reload started above is still
                            // running in the background.
                            GetService<IMessageBoxService>().ShowInfoMessage(Resources.Configuration_successfully_sent);
                            break;
                        case MUResult.MUX0003HWTRANSP_AUTH_FAIL:
                            Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                            break;
                        case MUResult.MUX0002HWTRANSP_CONNECTION_FAIL:
                            Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                            break;
                        case MUResult.MUX0001MU320_INTERNAL_ERROR:
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_send_configuration_to_device);
                            break;
                        case MUResult.MUX0010CONFIG_TRANSFER_UNABLE_TO_READ_INFO:
                            GetService<IMessageBoxService>().ShowInfoMessage(Resources.Unable_to_read_info_from_device);
                            break;
                        case MUResult.MUX0007WARN_INVALID_CONFIGURATION:
                            GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}\n{1}", Resources.Unable_to_send_configuration_to_device, Resources.The_configuration_file_is_invalid));
                            break;
                        default:
                            GetService<IMessageBoxService>().ShowErrorMessage(Resources.An_illegal_operation_was_performed_See_log_for_details);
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
                    UpdateConnectedDevice();
                }
            }
        }

        /// <summary>
        /// Re-reads device information after a send. It disables the UI but does not set
        /// ProcessRunning.
        /// </summary>
        public void Reload(bool reloadInterface = false)
        {
            MUResult result = MUResult.MUX0000MU320_SUCCESS;
            BackgroundWorker bw = new BackgroundWorker();
            StatusBarText = Resources.Reading_device_info_please_wait;
            ProgressBarVisibility = true;
            EnableTabControl = false;
            EnableMenu = false;

            bw.DoWork += (s, args) =>
            {
                // A fixed 15 second wait on the worker thread comes before the read; the UI stays
                // disabled for that time.
                Thread.Sleep(15000);
                result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
            };

            bw.RunWorkerCompleted += (s, args) =>
            {
                StatusBarText = "MU320 Extended Configurator";
                ProgressBarVisibility = false;
                EnableTabControl = true;
                EnableMenu = true;
                UpdateConnectedDevice();

                // UpdateConnection is broadcast whether or not the read succeeded.
                Mediator.NotifyColleagues(ViewModelMessages.UpdateConnection, this);

                if (result != MUResult.MUX0000MU320_SUCCESS)
                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_read_info_from_device);

                if (reloadInterface)
                    RaiseDatasetUpdated();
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
        /// type names a dialog to open after a successful connection; without it an info message is
        /// shown. reconecting restores saved credentials and adds a 15 second delay.
        /// </summary>
        public void Connect(WindowType? type = null, bool reconecting = false, bool reloadInterface = false)
        {
            MUResult result = MUResult.MUX0000MU320_SUCCESS;

            if (reconecting)
            {
                if (string.IsNullOrEmpty(Parameters.User) || string.IsNullOrEmpty(Parameters.Password))
                {
                    //Restore current user name and password
                    Parameters.User = currentUser;
                    Parameters.Password = currentPassword;
                }
            }

            BackgroundWorker bw = new BackgroundWorker();

            StatusBarText = Resources.Connecting_to_device_please_wait;
            ProgressBarVisibility = true;
            EnableTabControl = false;
            EnableMenu = false;

            bw.DoWork += (s, args) =>
            {
                if (reconecting)
                    Thread.Sleep(15000);

                // A connection is always opened here, even if one is already marked connected.
                result = ConfigurationTransfer.OpenConnection(true);
            };

            bw.RunWorkerCompleted += (s, args) =>
            {
                StatusBarText = "MU320 Extended Configurator";
                ProgressBarVisibility = false;
                EnableTabControl = true;
                EnableMenu = true;
                UpdateConnectedDevice();

                Mediator.NotifyColleagues(ViewModelMessages.UpdateConnection, this);

                switch (result)
                {
                    case MUResult.MUX0000MU320_SUCCESS:
                        if (type != null)
                            RaiseOpenDialog(type);
                        else
                            GetService<IMessageBoxService>().ShowInfoMessage(Resources.Connection_Successfull);
                        // Connected is broadcast after the dialog is raised or the message shown,
                        // which also refreshes ConnectedDevice through this view model's own
                        // handler.
                        Mediator.NotifyColleagues(ViewModelMessages.Connected, this);
                        break;
                    case MUResult.MUX0003HWTRANSP_AUTH_FAIL:
                        Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Authentication_fail);
                        break;
                    case MUResult.MUX0010CONFIG_TRANSFER_UNABLE_TO_READ_INFO:
                        Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_read_info_from_device);
                        break;
                    // Any other failure, connection failure included, is reported as unable to
                    // connect and broadcast as Disconnected.
                    default:
                        Mediator.NotifyColleagues(ViewModelMessages.Disconnected, this);
                        GetService<IMessageBoxService>().ShowErrorMessage(Resources.Unable_to_connect_to_device);
                        break;

                }

                if (reloadInterface)
                    RaiseDatasetUpdated();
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
        /// Runs OpenConfig on a worker and reports its result. Success and codes not listed below
        /// show no message.
        /// </summary>
        public void Open(string fileName, bool mustSave = false, bool isSaved = true)
        {
            BackgroundWorker bw = new BackgroundWorker();

            MUResult result = MUResult.MUX0000MU320_SUCCESS;
            ProgressBarVisibility = true;

            bw.DoWork += (s, args) =>
            {
                result = OpenConfig(fileName, mustSave, isSaved);
            };

            bw.RunWorkerCompleted += (s, args) =>
            {
                ProgressBarVisibility = false;
                string messageResult = string.Empty;
                switch (result)
                {

                    case MUResult.MUX0006CONFIG_TRANSFER_WARN_DIFFERENT_CONFIG_VERSION:
                        messageResult = Resources.Configuration_version_not_supported;
                        break;
                    case MUResult.MUX0005CONFIG_TRANSFER_WARN_DIFFERENT_CORTEC:
                        messageResult = Resources.Configuration_not_supported;
                        break;
                    case MUResult.MUX0024CONFIG_TRANSFER_UNABLE_TO_READ_TEMPLATE_FILE:
                        messageResult = Resources.Unable_to_load_the_template_for_this_configuration;
                        break;
                    case MUResult.MUX0001MU320_INTERNAL_ERROR:
                        messageResult = Resources.Unable_to_load_configuration;
                        break;
                }
                if (!string.IsNullOrEmpty(messageResult))
                {
                    messageResult = string.Format("{0}\n{1}", messageResult, Resources.The_configuration_will_not_be_loaded);
                    GetService<IMessageBoxService>().ShowErrorMessage(messageResult);
                }
                // The window closes when no configuration ended up loaded, for example when the
                // very first open fails.
                if (Parameters.ActiveConfiguration == null)
                    RaiseCloseRequested();

                // The GOOSE label is reset to its resource text after every load, whatever the
                // result.
                GOOSELabel = Resources.Goose_and_Report;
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

        public MUResult OpenConfig(string fileName, bool mustSave = false, bool isSaved = true)
        {
            MUResult result = MUResult.MUX0000MU320_SUCCESS;
            try
            {
                SCLManager xmlSCLManager = new SCLManager();
                XmlDocument xmlDocument = xmlSCLManager.Load(fileName);

                XmlNode xmlIED = xmlDocument.SelectSingleNode(String.Format("//scl:{0}", "IED"), xmlSCLManager.XMLManager);
                if (xmlIED == null)
                    return MUResult.MUX0001MU320_INTERNAL_ERROR;

                // A missing attribute makes the indexer return null, and reading Value then
                // throws, which the catch turns into INTERNAL_ERROR.
                string configVersion = xmlIED.Attributes["configVersion"].Value;
                // An empty version counts as 0. The parse accepts only digits and a dot, so "6.2"
                // gives 6.2 while "6,2" throws and ends in the catch.
                decimal value = !string.IsNullOrEmpty(configVersion) ? decimal.Parse(configVersion, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) : 0;
                // Versions below 6 are rejected, for example "5.1", without touching Parameters.
                if (value < 6)
                {
                    logger.Error(string.Format("Configuration version not supported: {0}", configVersion));
                    return MUResult.MUX0006CONFIG_TRANSFER_WARN_DIFFERENT_CONFIG_VERSION;
                }

                // When the file is the already selected template (as from
                // OpenDefaultConfiguration), the model check and driver setup are skipped.
                // ConfigVersion and the driver then keep the values set before the call.
                if (fileName != Parameters.SelectedICD)
                {
                    // The model string is read from the Val of DA "model" under DOType "PhyNam". A
                    // missing node throws and ends in the catch.
                    XmlNode dOTypeXml = xmlDocument.SelectSingleNode(String.Format("//scl:{0}/scl:{1}[@{2}='{3}']", "DataTypeTemplates", "DOType", "id", "PhyNam"), xmlSCLManager.XMLManager);
                    XmlNode cortecXml = dOTypeXml.SelectSingleNode(String.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}", "DA", "name", "model", "Val"), xmlSCLManager.XMLManager);
                    string cortec = cortecXml.FirstChild.Value;
                    // The model string must be exactly 25 characters and map to equipment type
                    // "MU320".
                    if (string.IsNullOrEmpty(cortec) || cortec.Length != 25 || Utility.GetEquipmentTypeFromCortec(cortec) != "MU320")
                    {
                        logger.Error(string.Format("Cortec not supported: {0}", cortec));
                        return MUResult.MUX0005CONFIG_TRANSFER_WARN_DIFFERENT_CORTEC;
                    }

                    IMU320DriverBase driver = DriverUtility.LoadDriver(value);
                    if(driver != null)
                    {
                        Parameters.SelectedPartNumber = cortec;
                        Parameters.ActiveDriver = driver;
                        // The template is generated before SelectedICD points at it, because
                        // DefaultConfiguration is read from SelectedICD below.
                        Parameters.ActiveDriver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, cortec);
                        Parameters.SelectedICD = Constants.DEFAULT_ICD_FILE;
                        Parameters.ConfigVersion = value;
                        EnabledAnalogicTab = Parameters.ActiveDriver.HasAnalogic(Parameters.SelectedPartNumber);

                        //Update configuration default mode state
                        Parameters.ActiveDriver.UpdateModStatus(fileName, EquipmentInfo.Base_Mod, EquipmentInfo.MU01_Mod, EquipmentInfo.MU02_Mod, EquipmentInfo.Ctrl_Mod);

                    }
                    else
                    {
                        return MUResult.MUX0024CONFIG_TRANSFER_UNABLE_TO_READ_TEMPLATE_FILE;
                    }
                }

                //load configurations
                Parameters.DefaultConfiguration = new Configuration(Parameters.SelectedICD);
                Parameters.ActiveConfiguration = new Configuration(fileName);

                Parameters.ActiveExternalReferences = new Components.GOOSE.Model.ExternalReference(GetPrivateSection("REASON_GOOSE_REFERENCES"));
                Parameters.ActiveStructuredTextConfiguration = new Logic(GetPrivateSection("REASON_LOGIC"), Parameters.ActiveConfiguration.SCLObject);
                // The driver is given the active SCL object so the LCCH settings and later exports
                // work on the loaded file.
                Parameters.ActiveDriver.ActiveConfiguration = Parameters.ActiveConfiguration.SCLObject;

                Parameters.SetActiveNetworkConfiguration();

                //Binaries
                if (Parameters.ConfigVersion > 6)
                {
                    Parameters.ActiveBinaryInputSetting = new Components.Binary.Model.BinaryInputSetting(GetPrivateSection("REASON_BINARY_INPUTS"), Utility.GetAllInputs(Parameters.SelectedPartNumber));
                    Parameters.ActiveGooseInputDefaultState = new Components.GOOSE.Model.GooseInputDefaultState(GetPrivateSection("REASON_GOOSE_INPUTS"), 32, "OFF");
                }

                // Update CID is offered only below 6.2. For example, 6 and 6.1 enable it and 6.2
                // does not.
                EnabledUpdateCID = Parameters.ConfigVersion < 6.2m;

                Configuration defaultConfig = new Configuration(Constants.DEFAULT_ICD_FILE);
                MU320Communication mu320Hardware = new MU320Communication();
                mu320Hardware.LoadNetworkRedundancy();

                Parameters.ActiveDriver.SaveLCCHSettings(Parameters.ActiveDriver.ActiveConfiguration, defaultConfig.SCLObject, mu320Hardware.NetworkRedundancy);

                // The saved flags are set only after everything above succeeded; an early return
                // or exception leaves them unchanged.
                Parameters.MustSave = mustSave;
                IsSaved = isSaved;

                if (Parameters.ActiveConfiguration.NewConfig)
                    Parameters.ActiveConfiguration.AdjustNewConfiguration(Parameters.ActiveConfiguration);
                else
                    Synchronization.UpdatePtpProfile();

                // OpenConfig runs on a BackgroundWorker thread when called from Open.
                // RaiseOpenFile is marshalled to the UI thread the view model was made on, so that
                // handlers can touch WPF objects.
                if (uiContext != null)
                    uiContext.Send(o => RaiseOpenFile(), null);
                else
                    RaiseOpenFile();
            }
            catch (Exception e)
            {
                logger.ErrorException(string.Format("Unable to load configuration: [{0}]", e.Message), e);
                RestoreDefaultConfiguration();
                result = MUResult.MUX0001MU320_INTERNAL_ERROR;
            }
            return result;
        }

        /// <summary>
        /// Uses ConfigVersion and SelectedPartNumber set before the call. It does nothing when no
        /// driver exists or the part number is empty. The template opens with isSaved false, so its
        /// first save goes through Save As.
        /// </summary>
        public void OpenDefaultConfiguration()
        {
            IMU320DriverBase driver = DriverUtility.LoadDriver(Parameters.ConfigVersion);
            if(driver != null && !string.IsNullOrEmpty(Parameters.SelectedPartNumber))
            {
                Parameters.ActiveDriver = driver;
                Parameters.ActiveDriver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber);
                Parameters.SelectedICD = Constants.DEFAULT_ICD_FILE;
                EnabledAnalogicTab = Parameters.ActiveDriver.HasAnalogic(Parameters.SelectedPartNumber);
                Open(Parameters.SelectedICD, false, false);
            }
        }

        public void Disconnect()
        {
            if (Parameters.CommunicationConnection != null)
                Parameters.CommunicationConnection.Disconnect();

            // Marked disconnected even when there was no connection object.
            Parameters.IsConnected = false;
        }

        /// <summary>
        /// Handler for the Disconnected broadcast. It closes the connection, broadcasts
        /// ConnectionChanged and refreshes the device text.
        /// </summary>
        private void DeviceDisconnected()
        {
            Disconnect();
            Mediator.NotifyColleagues(ViewModelMessages.ConnectionChanged, this);
            UpdateConnectedDevice();
        }

        public void UpdateConnectedDevice()
        {
            ConnectedDevice = Parameters.ConnectedString;
        }

        public bool? ClosingWindow()
        {
            // null means the user cancelled or the save failed, and the window must stay open.
            bool? save = MustSave();

            if (!save.HasValue)
                return null;

            UnregisterEvents();

            Parameters.MustSave = false;
            Parameters.DefaultConfiguration = null;
            Parameters.ActiveConfiguration = null;

            // Returns true for both a completed save and a declined one; either way the
            // configurations are dropped and the messages unregistered.
            return true;
        }

        private void EnableOptionsOpen(bool enable)
        {
            EnableTabControl = enable;
            EnableMenuItens = enable;

            // Disabling also raises OnOpenFile so the view can refresh.
            if (!enable)
                RaiseOpenFile();
        }

        private MUResult CheckModel()
        {
            // Compares the loaded configuration's model with the model string from the last
            // ReadInfo. A missing configuration or empty model counts as a mismatch.
            if (Parameters.ActiveConfiguration != null && !string.IsNullOrEmpty(Parameters.ActiveConfiguration.Model) && Parameters.ActiveConfiguration.Model == EquipmentInfo.Cortec)
                return MUResult.MUX0000MU320_SUCCESS;
            else
                return MUResult.MUX0005CONFIG_TRANSFER_WARN_DIFFERENT_CORTEC;
        }

        private MUResult ValidateConfigVersion()
        {
            try
            {
                // The device version is parsed with the same rules as in OpenConfig. For example,
                // "6.20" equals a 6.2 configuration, while null or "6,2" falls to the catch and
                // reads as a version mismatch.
                decimal configVersion = decimal.Parse(EquipmentInfo.CfgVer, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                if (configVersion != Parameters.ActiveConfiguration.ConfigVersion)
                    return MUResult.MUX0006CONFIG_TRANSFER_WARN_DIFFERENT_CONFIG_VERSION;
                else
                    return MUResult.MUX0000MU320_SUCCESS;
            }
            catch
            {
                return MUResult.MUX0006CONFIG_TRANSFER_WARN_DIFFERENT_CONFIG_VERSION;
            }
        }

        private MUResult ValidateInfo()
        {
            Identification id = new Identification();

            // Any one differing field gives MUX0008. After the user accepts the device's values in
            // PrepareToSendConfiguration, they are saved, so the next check can match.
            if (id.SerialNumber != EquipmentInfo.Serial ||
            id.FirmwareVersion != EquipmentInfo.FwRev ||
            id.HardwareVersion != EquipmentInfo.HwRev ||
            id.Vendor != Parameters.DefaultConfiguration.Vendor)
                return MUResult.MUX0008WARN_DIFFERENT_EQUIPMENT_INFO;

            return MUResult.MUX0000MU320_SUCCESS;
        }

        private bool ValidateAuthentication()
        {
            // The login dialog opens, asking for CFG, when no user is set or the user is "MON".
            if (string.IsNullOrEmpty(Parameters.User) || Parameters.User == "MON")
                RaiseOpenDialog(WindowType.Authentication, "CFG");

            // Checked after the dialog: only CFG or ADM with a non-empty password may transfer.
            // For example, a MON user who cancels the dialog gets false.
            return (Parameters.User == "CFG" || Parameters.User == "ADM") && !string.IsNullOrEmpty(Parameters.Password);
        }

        private bool RestoreDefaultConfiguration()
        {
            // Stays true when there is no active configuration or no driver for its version;
            // otherwise it is GenerateTemplate's result. OpenConfig ignores it.
            bool validade = true;
            if (Parameters.ActiveConfiguration != null)
            {
                // Part number and version are taken back from the active configuration, so the
                // driver and template match the file that is still loaded.
                Parameters.SelectedPartNumber = Parameters.ActiveConfiguration.Model;
                Parameters.ConfigVersion = Parameters.ActiveConfiguration.ConfigVersion;
                IMU320DriverBase driver = DriverUtility.LoadDriver(Parameters.ConfigVersion);
                if(driver != null)
                {
                    Parameters.ActiveDriver = driver;
                    validade = Parameters.ActiveDriver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber);
                    EnabledAnalogicTab = Parameters.ActiveDriver.HasAnalogic(Parameters.SelectedPartNumber);
                    Parameters.DefaultConfiguration = new Configuration(Parameters.SelectedICD);
                }
            }
            return validade;
        }

        private tPrivate GetPrivateSection(string name)
        {
            try
            {
                // A section missing from the file is taken from the template and added to the
                // active configuration, so it is saved with it.
                tPrivate privateSection = Parameters.ActiveConfiguration.GetPrivateSection(name);
                //Load default if the configuration is from old versions
                if (privateSection == null)
                {
                    privateSection = Parameters.DefaultConfiguration.GetPrivateSection(name);
                    Parameters.ActiveConfiguration.AddPrivateSection(privateSection);
                }
                return privateSection;
            }
            catch
            {
                // Any exception, such as a missing active or default configuration, gives a new
                // empty section instead.
                return new tPrivate();
            }
        }

        private MUResult ValidateDatasets()
        {
            // Checks the datasets of logical device "CTRL" against all devices in the file,
            // collecting the ones to change into datasetsToChange.
            if (DatasetModel.ValidateDatasets(Parameters.ActiveConfiguration.GetLDevice("CTRL"), SCLObjectManagerBase.GetAllDevices(Parameters.ActiveConfiguration.SCLObject), ref datasetsToChange, true))
                return MUResult.MUX0000MU320_SUCCESS;

            return MUResult.MUX0025SCL_DATA_DATASET_WITHOUT_DATA_SET_REFERENCE;
        }

        private bool UpdateDatasets()
        {
            string msg = string.Format("{0} {1}\n{2}\n{3}", Components.LanguageResources.Properties.Resources.There_is_data_without_reference_in_datasets, Resources.See_log_for_details, Components.LanguageResources.Properties.Resources.Continuing_this_action_datasets_and_control_blocks_linked_will_be_updated_or_removed, Resources.Would_you_like_to_continue);
            // Only Yes changes anything. The update acts on the datasets collected by the last
            // ValidateDatasets, and failure shows an error and returns false.
            if (GetService<IMessageBoxService>().ShowQuestionMessage(msg) == Services.MessageBoxResult.Yes)
            {
                if (DatasetModel.UpdateDatasets(datasetsToChange, "CTRL", null, Parameters.ActiveConfiguration.SCLObject))
                    return true;

                msg = string.Format("{0}\n{1}", Components.LanguageResources.Properties.Resources.Unable_to_update_datasets, Resources.See_log_for_details);
                GetService<IMessageBoxService>().ShowErrorMessage(msg);
            }

            return false;
        } 
        #endregion

        #region Events
        /// <summary>
        /// The Raise methods call handlers on the current thread; OpenConfig marshals RaiseOpenFile
        /// to uiContext itself.
        /// </summary>
        protected void RaiseOpenFile()
        {
            if (OnOpenFile != null)
                OnOpenFile(this, new EventArgs());
        }

        protected void RaiseIdentificationUpdated()
        {
            if (OnIdentificationUpdated != null)
                OnIdentificationUpdated(this, new EventArgs());
        }

        protected void RaiseDatasetUpdated()
        {
            if (OnDatasetUpdated != null)
                OnDatasetUpdated(this, new EventArgs());
        }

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
        #endregion

        protected override void UpdateLanguage()
        {
            // An empty property name makes WPF re-read every bound property, which refreshes all
            // label getters in the new language.
            RaisePropertyChanged(string.Empty);
            RaiseUpdatedLanguage();
            UpdateConnectedDevice();
        }

        /// <summary>
        /// Shared by all instances; the methods above log load, update and PDF failures through it.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("ViewModel.MainWindowViewModel ");
    }
}
