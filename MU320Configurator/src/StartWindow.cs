/*
 * Serves as the application's start screen and opens every other top-level window from here. The
 * constructor builds a StartWindowViewModel from the saved culture and binds it as DataContext. It
 * handles the view model's dialog and language events: dialog requests are dispatched to the
 * authentication, HMI or admin tools windows, and language changes are written back to
 * configuration. Button handlers open the setup, configurator, new-project and about windows. The
 * configurator, HMI and admin tools windows are limited to one instance by scanning
 * Application.Current.Windows. Closing is cancelled whenever the view model's EndsApplication
 * returns true.
 */
namespace MU320Configurator.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Components.Communication.View;
    using Components.Communication.Objects;
    using NLog;
    using MU320Configurator.ViewModel;
    using Components.Base.Util;
    using Components.Base.ViewModel;
    using System;
    using MU320Configurator.Util;
    using Services;
    using System.Windows.Interop;
    using MU320Configurator.Util.Properties;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for StartWindow.xaml
    /// </summary>
    public partial class StartWindow : Window, System.Windows.Forms.IWin32Window
    {
        #region Attributes

        /// <summary>
        /// Created once in the constructor and used again by the setup handler, the file dialog
        /// service lookup and the closing handler.
        /// </summary>
        private StartWindowViewModel swViewModel;
        #endregion

        #region Constants

        /// <summary>
        /// Used only to record an exception thrown while creating or showing the communication
        /// setup window.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        public StartWindow()
        {
            InitializeComponent();
            // The handle exists once the native window does, before the window is shown.
            SourceInitialized += (s, e) => Handle = new WindowInteropHelper(this).Handle;

            // The saved culture seeds the view model, and LanguageChangedEvent writes a newly
            // chosen culture back to the same setting.
            string appCulture = AppConfiguration.AppCulture;

            // Create the view model and link its events 
            this.swViewModel = new StartWindowViewModel(appCulture);
            // The view model raises these events and this class does the window work: OpenDlgEvent
            // opens the requested dialog and LanguageChangedEvent stores the culture.
            this.swViewModel.OpenDialogRequested += new EventHandler<ParameterEventArgs>(this.OpenDlgEvent);
            this.swViewModel.OnLanguageChanged += LanguageChangedEvent;
            this.DataContext = this.swViewModel;

            // Caps the window height at the maximized primary screen height minus
            // Constants.WINDOW_HEIGHT_DIFF, so the window never reaches the full usable screen
            // height.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight - Constants.WINDOW_HEIGHT_DIFF;
        }

        //Handle to implement IWin32Window
        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Button setup click event to open the setup window
        /// </summary>
        /// <param name="sender">Object that rises event</param>
        /// <param name="e">Evenet information</param>
        private void button_Setup_Click(object sender, RoutedEventArgs e)
        {
            // Marks the routed click as handled so it stops routing past this handler.
            e.Handled = true;  //obligatory
            CommunicationSetupWindow setupWindow = null;
            CommunicationParameters parameters;

            parameters = new CommunicationParameters();
            // Stored settings are loaded into this object before the dialog opens, and the same
            // object is later passed to the view model.
            parameters.GetParametersFromSettings();

            try
            {
                setupWindow = new CommunicationSetupWindow(4230, 4231);
                // The setup window is shown with its serial communication configuration disabled.
                setupWindow.ChangeSerialCommConfigEnabled(false);
                // With this window as Owner, the modal dialog stays in front of it, and ShowDialog
                // blocks until the dialog closes.
                setupWindow.Owner = this;
                setupWindow.ShowDialog();
            }

            catch (Exception ex)
            {
                // Any failure while creating or showing the dialog is logged, and the method
                // returns without touching the view model.
                logger.ErrorException(ex.Message, ex);
                return;
            }

            // A null DialogResult, for example when the dialog is closed without a result being
            // set, is treated as false.
            bool dialogResult = setupWindow.DialogResult.HasValue ? setupWindow.DialogResult.Value : false;

            if (dialogResult)
                this.swViewModel.UpdateCommunicationParameters(parameters);
        }

        /// <summary>
        /// Button open click event to open an existing project
        /// </summary>
        /// <param name="sender">Object that rises event</param>
        /// <param name="e">Evenet information</param>
        private void button_Open_Click(object sender, RoutedEventArgs e)
        {
            // When a MainWindow already exists, the helper has already warned the user and brought
            // that window forward, so nothing more is opened.
            if (this.ExistsConfiguratorWindow())
                return;

            string filePath = this.swViewModel.GetService<IMessageBoxService>().OpenFileDialog(".cid", "CID Files |*.cid|All Files|*.*");
            // Only a non-empty path opens a configurator, loaded from that file with the second
            // argument false.
            if (filePath != "")
            {
                MainWindow window = new MainWindow(filePath, false);
                window.Show();
            }
        }

        private void button_Read_Click(object sender, RoutedEventArgs e)
        {
            // Same single-instance guard as Open, but the MainWindow starts with an empty path and
            // no file dialog is shown.
            if (!this.ExistsConfiguratorWindow())
            {
                MainWindow window = new MainWindow(string.Empty, false);
                window.Show();
            }
        }

        private void button_New_Click(object sender, RoutedEventArgs e)
        {
            if (this.ExistsConfiguratorWindow())
                return;

            // Forces a full collection, runs pending finalizers, waits on full GC completion with
            // a 3000 ms timeout and collects again, all before the new-project dialog is built.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.WaitForFullGCComplete(3000);
            GC.Collect();

            CortecWindow dialog = new CortecWindow();
            dialog.Owner = this;
            bool? dialogResult = dialog.ShowDialog();

            // ShowDialog returns bool?, so both null and false skip creating the MainWindow; only
            // true opens one, with its second argument set to true.
            if (dialogResult == true)
            {
                MainWindow window = new MainWindow(string.Empty, true);
                window.Show(); //Window is prepared previosly
            }
        }

        private void button_About_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally with this window as owner; its result is not used.
            AboutWindow dialog = new AboutWindow();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void OpenDlgEvent(object sender, ParameterEventArgs e)
        {
            // Parameters[0] must be a WindowType; a null array is ignored, and an unlisted type
            // falls through to default and returns.
            if (e.Parameters != null)
            {
                WindowType dialogType= (WindowType)e.Parameters[0];

                switch (dialogType)
                {
                    //Authentication
                    case WindowType.Authentication:
                        // Parameters[1], if present, is cast to string as the user name; with only
                        // one parameter, null is passed instead.
                        OpenAuthenticationWindow(e.Parameters.Length>1 ? (string)e.Parameters[1] : null);
                        break;
                    //HMI
                    case WindowType.HMI:
                        this.OpenHMIWindow();
                        break;
                    //Admin Tools
                    case WindowType.AdminTools:
                        this.OpenAdminTools();
                        break;
                    default:
                        return;
                }
            }
        }

        private void OpenAuthenticationWindow(string user)
        {
            // Modal and owned by this window, so the start window is blocked until authentication
            // closes.
            AuthenticationWindow authentication = new AuthenticationWindow(user);
            authentication.Owner = this;
            authentication.ShowDialog();
        }

        /// <summary>
        /// Opens the HMI Simulation if it is not already running
        /// </summary>
        private void OpenHMIWindow()
        {
            // Searches the application's open windows for an existing HMIWindow; when one is
            // found, the user is warned and that window is reused instead of opening a second one.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is HMIWindow)
                {
                    MessageBox.Show(MU320Configurator.Util.Properties.Resources.HMI_is_already_running, MU320Configurator.Util.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.OK);

                    // A minimized window is restored before Activate so that it actually becomes
                    // visible.
                    if (window.WindowState == System.Windows.WindowState.Minimized)
                        window.WindowState = System.Windows.WindowState.Normal;
                    window.Activate();
                    return;
                }
            }

            // Shown modeless and without an owner, so it runs alongside the start window.
            HMIWindow hmiWindow = new HMIWindow();
            hmiWindow.Show();
        }

        /// <summary>
        /// Opens the Admin Tools Window if it is not already running
        /// </summary>
        private void OpenAdminTools()
        {
            // Same single-instance pattern as OpenHMIWindow, applied to AdminToolsWindow.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is AdminToolsWindow)
                {
                    MessageBox.Show(MU320Configurator.Util.Properties.Resources.Administrative_Tools_is_already_running, MU320Configurator.Util.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.OK);

                    if (window.WindowState == System.Windows.WindowState.Minimized)
                        window.WindowState = System.Windows.WindowState.Normal;
                    window.Activate();
                    return;
                }
            }

            AdminToolsWindow adminToolsWindow = new AdminToolsWindow();
            adminToolsWindow.Show();
        }

        /// <summary>
        /// Returns true after warning about an open MainWindow and restoring and activating it, or
        /// false when none is open; the Open, Read and New handlers use it as a guard.
        /// </summary>
        private bool ExistsConfiguratorWindow()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window is MainWindow)
                {
                    MessageBox.Show(MU320Configurator.Util.Properties.Resources.MU_Configurator_is_already_running, MU320Configurator.Util.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.OK);

                    if(window.WindowState== System.Windows.WindowState.Minimized)
                        window.WindowState= System.Windows.WindowState.Normal;
                    window.Activate();
                    return true;
                }
            }
            return false;
        }
        #region LanguageButton
        /// <summary>
        /// Button language click event to open the language menu
        /// </summary>
        /// <param name="sender">Object that rises event</param>
        /// <param name="e">Evenet information</param>
        private void button_Language_Click(object sender, RoutedEventArgs e)
        {
            // The language menu is placed relative to the whole window rather than to the clicked
            // button.
            contextMenu_Language.PlacementTarget = this;
            contextMenu_Language.IsOpen = true;
        }

        /// <summary>
        /// Method used to change the current GUI language
        /// </summary>
        /// <param name="sender">Object that rises event</param>
        /// <param name="e">Event information</param>
        private void LanguageChangedEvent(object sender, ParameterEventArgs e)
        {
            //save configuration
            if (e.Parameters!=null)
                AppConfiguration.AppCulture = e.Parameters[0].ToString();
        }
        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A true result from EndsApplication cancels the close and keeps the window open;
            // false lets it close.
            e.Cancel = swViewModel.EndsApplication();
        }
    }
}
