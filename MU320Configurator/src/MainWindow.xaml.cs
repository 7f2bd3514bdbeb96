using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Components.Base.ViewModel;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using NLog;

namespace MU320Configurator.View
{
    /// <summary>
    /// The configurator: a new, opened or received configuration edited in six tabs (IED, power
    /// system, GOOSE/report, sampled values, logic, binary), with the file, communication and HMI
    /// menus of its view model. While it is open it is the application's main window, the owner
    /// of the message boxes.
    /// </summary>
    public partial class MainWindow : Window, System.Windows.Forms.IWin32Window
    {
        private static Logger logger = LogManager.GetLogger("View.MainWindow");

        private MainWindowViewModel mwViewModel;
        private readonly string filePath;
        private readonly bool isNew;
        /// <summary>
        /// An editor of a tab is open: the other tabs and the menu wait for it to end.
        /// </summary>
        private bool editing;

        /// <param name="filePath">The .cid file to open; empty for a new or received configuration.</param>
        /// <param name="isNew">A new configuration from the part number and version chosen before.</param>
        public MainWindow(string filePath, bool isNew)
        {
            InitializeComponent();
            this.filePath = filePath;
            this.isNew = isNew;

            mwViewModel = new MainWindowViewModel();
            mwViewModel.OnOpenFile += (s, e) => LoadTabs();
            mwViewModel.OnIdentificationUpdated += (s, e) => treeViewIED.ReloadIdentification();
            mwViewModel.OnDatasetUpdated += (s, e) => Reload(treeViewReportGoose.ClearSelectedItem, treeViewReportGoose.Load);
            mwViewModel.OnSendFile += (s, e) => mwViewModel.IsHMIRunning = Utility.IsHMIRunning();
            mwViewModel.OnHMIRunning += (s, e) => Utility.CloseHMIWindows();
            mwViewModel.OpenDialogRequested += OpenDlgEvent;
            mwViewModel.CloseRequested += (s, e) => Close();
            // The update to 6.2 runs in the background: the menu and the tabs wait for it.
            mwViewModel.EditStarted += (s, e) => MainWindowEditChanged(s, new ParameterEventArgs(false));
            mwViewModel.EditEnded += (s, e) => MainWindowEditChanged(s, new ParameterEventArgs(true));
            // Opening a file sets the analog tabs on a worker thread.
            mwViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "EnabledAnalogicTab")
                    Dispatcher.BeginInvoke(new Action(UpdateTabs));
            };
            DataContext = mwViewModel;

            treeViewIED.MainWindowEditChanged += MainWindowEditChanged;
            treeViewPowerSystem.MainWindowEditChanged += MainWindowEditChanged;
            treeViewReportGoose.MainWindowEditChanged += MainWindowEditChanged;
            treeViewSampledValues.MainWindowEditChanged += MainWindowEditChanged;
            treeViewLogic.MainWindowEditChanged += MainWindowEditChanged;
            treeViewBinary.MainWindowEditChanged += MainWindowEditChanged;
            // Changed GOOSE subscriptions and labels are inputs of the logic.
            treeViewReportGoose.DataUpdated += (s, e) => treeViewLogic.RefreshSubscribedData();
            treeViewBinary.DataUpdated += (s, e) => treeViewLogic.RefreshUserLabels();

            SourceInitialized += (s, e) => Handle = new WindowInteropHelper(this).Handle;
            UpdateTabs();
        }

        /// <summary>
        /// Handle to implement IWin32Window; set once the window exists.
        /// </summary>
        public IntPtr Handle { get; private set; }

        #region Window events

        /// <summary>
        /// Opens the configuration the window was created for, as the view model does it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow = this;

            if (isNew)
                mwViewModel.OpenDefaultConfiguration();
            else if (!string.IsNullOrEmpty(filePath))
                mwViewModel.Open(filePath);
            else
                mwViewModel.ReadConfigurationCommand.Execute(null);
        }

        /// <summary>
        /// Asks whether to save a modified configuration; Cancel keeps the window open.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (mwViewModel.ClosingWindow() == null)
            {
                e.Cancel = true;
                return;
            }

            treeViewBinary.Dispose();
            treeViewLogic.Dispose();
        }

        /// <summary>
        /// The start window is the main window again.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window is StartWindow)
                    Application.Current.MainWindow = window;
            }
            base.OnClosed(e);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            treeViewLogic.ResizeBoards(ActualHeight);
        }

        #endregion

        #region Menu

        /// <summary>
        /// A new configuration from a part number and configuration version, as from the start
        /// window.
        /// </summary>
        private void menuitem_NewCID_Click(object sender, RoutedEventArgs e)
        {
            mwViewModel.MustSave(false);

            CortecWindow dialog = new CortecWindow();
            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
                mwViewModel.OpenDefaultConfiguration();
        }

        private void menuitem_Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region View model and tab events

        /// <summary>
        /// Parameters[0] is the window type: the login (with the user to preset) or the HMI.
        /// </summary>
        private void OpenDlgEvent(object sender, ParameterEventArgs e)
        {
            switch (e.Parameters?.FirstOrDefault())
            {
                case WindowType.Authentication:
                    AuthenticationWindow.Open(this, e.Parameters);
                    break;
                case WindowType.HMIStatus:
                    OpenHMIWindow();
                    break;
            }
        }

        /// <summary>
        /// Opens the HMI, or brings the open one forward.
        /// </summary>
        private void OpenHMIWindow()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window is HMIWindow)
                {
                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;
                    window.Activate();
                    return;
                }
            }

            new HMIWindow().Show();
        }

        /// <summary>
        /// With false an editor of the current tab started: the menu and the other tabs are locked
        /// until it ends (true).
        /// </summary>
        private void MainWindowEditChanged(object sender, ParameterEventArgs e)
        {
            bool enable = (bool)e.Parameters[0];
            editing = !enable;
            mwViewModel.EnableMenu = enable;
            UpdateTabs();
        }

        /// <summary>
        /// Reloads every tab from the configuration just opened.
        /// </summary>
        private void LoadTabs()
        {
            Reload(treeViewIED.ClearSelectedItem, treeViewIED.Load);
            Reload(treeViewPowerSystem.ClearSelectedItem, treeViewPowerSystem.Load);
            Reload(treeViewReportGoose.ClearSelectedItem, treeViewReportGoose.Load);
            Reload(treeViewSampledValues.ClearSelectedItem, treeViewSampledValues.Load);
            Reload(treeViewLogic.ClearSelectedItem, treeViewLogic.Load);
            Reload(treeViewBinary.ClearSelectedItem, treeViewBinary.Load);
            treeViewLogic.ResizeBoards(ActualHeight);
            editing = false;
            UpdateTabs();
        }

        private static void Reload(Action clear, Action load)
        {
            try
            {
                clear();
                load();
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Unable to load a tab: [{0}]", ex.Message), ex);
            }
        }

        /// <summary>
        /// The analog tabs need analog boards; while an editor is open only its tab is enabled.
        /// </summary>
        private void UpdateTabs()
        {
            foreach (TabItem tab in tabcontrol_Main.Items)
            {
                bool analog = tab == tabitem_PowerSystem || tab == tabitem_SampledValues;
                tab.IsEnabled = (!editing || tab.IsSelected) && (!analog || mwViewModel.EnabledAnalogicTab);
            }
        }

        #endregion
    }
}
