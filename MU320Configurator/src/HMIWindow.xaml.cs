/*
 * Code-behind for the HMI main window, which opens and manages its satellite windows on request
 * from its view model. The constructor creates an HMIWindowViewModel, subscribes to its dialog and
 * close events and sets it as DataContext, so every window request arrives through OpenDlgEvent as
 * a WindowType in the first event parameter. Each Open method either creates and shows a new
 * window or restores and activates the open one, so a request never stacks a second copy. When the
 * window loads, the status window opens, and when it closes, the view model's CloseHMI runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Components.Base.ViewModel;
using MU320Configurator.Util;
using MU320Configurator.View.Monitoring;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    public partial class HMIWindow : Window
    {
        /// <summary>
        /// Created in the constructor and kept for the window's lifetime; Window_Closing calls back
        /// into it.
        /// </summary>
        private HMIWindowViewModel hmiViewModel;

        /// <summary>
        /// The window properties start out null and are assigned only when their window is first
        /// created; the IsOpen check, not this reference, decides whether a new window is built.
        /// </summary>
        private StatusWindow StatusWindow { get; set; }

        private GeneralInformationWindow GeneralInformationWindow { get; set; }

        private LogWindow LogWindow { get; set; }

        private BinaryMonitoringWindow BinaryMonitoringWindow { get; set; }

        private AnalogMonitoringWindow AnalogMonitoringWindow { get; set; }

        private SubscribedIEDsMonitoringWindow SubscribedIEDWindow { get; set; }

        public HMIWindow()
        {
            InitializeComponent();
            hmiViewModel = new HMIWindowViewModel();
            // Subscribe before DataContext is set, so a request raised by the bindings is not
            // missed.
            hmiViewModel.OpenDialogRequested += OpenDlgEvent;
            hmiViewModel.CloseRequested += OnCloseRequested;
            DataContext = hmiViewModel;
        }

        /// <summary>
        /// Parameters[0] is cast to WindowType, so the view model must put the enum value first; a
        /// value with no matching case is ignored and nothing opens.
        /// </summary>
        private void OpenDlgEvent(object sender, ParameterEventArgs e)
        {
            object[] parameters = e.Parameters;
            if (parameters == null)
            {
                return;
            }

            switch ((WindowType)parameters[0])
            {
                case WindowType.Log:
                    OpenLogWindow();
                    break;
                case WindowType.Status:
                    OpenStatusWindow();
                    break;
                case WindowType.GeneralInformation:
                    OpenGeneralInformationWindow();
                    break;
                case WindowType.BinaryMonitoring:
                    OpenBinaryMonitoringWindow();
                    break;
                case WindowType.AnalogMonitoring:
                    OpenAnalogMonitoringWindow();
                    break;
                case WindowType.SubscribedIEDsMonitoring:
                    OpenGooseSubscriberMonitoringWindow();
                    break;
            }
        }

        /// <summary>
        /// A non-null first parameter becomes the DialogResult, which in WPF also closes a window
        /// shown with ShowDialog; an empty array or a null first item falls through to a plain
        /// Close.
        /// </summary>
        private void OnCloseRequested(object sender, ParameterEventArgs e)
        {
            object[] parameters = e.Parameters;
            if (parameters.Length != 0 && parameters[0] != null)
            {
                DialogResult = (bool?)parameters[0];
                return;
            }

            // Close is queued on the dispatcher rather than called directly, so it runs after the
            // view model's event handler has returned instead of inside it.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Close()));
        }

        /// <summary>
        /// All six Open methods follow one pattern: if no window of that type is open, create and
        /// show a fresh one; otherwise un-minimize the existing one and bring it to the front.
        /// </summary>
        private void OpenStatusWindow()
        {
            if (!StatusWindow.IsOpen)
            {
                StatusWindow = new StatusWindow();
                StatusWindow.Show();
                return;
            }

            // Activate alone does not restore a minimized window, so its state is set back to
            // Normal first.
            if (StatusWindow.WindowState == WindowState.Minimized)
            {
                StatusWindow.WindowState = WindowState.Normal;
            }
            StatusWindow.Activate();
        }

        private void OpenGeneralInformationWindow()
        {
            if (!GeneralInformationWindow.IsOpen)
            {
                GeneralInformationWindow = new GeneralInformationWindow();
                GeneralInformationWindow.Show();
                return;
            }

            if (GeneralInformationWindow.WindowState == WindowState.Minimized)
            {
                GeneralInformationWindow.WindowState = WindowState.Normal;
            }
            GeneralInformationWindow.Activate();
        }

        private void OpenBinaryMonitoringWindow()
        {
            if (!BinaryMonitoringWindow.IsOpen)
            {
                BinaryMonitoringWindow = new BinaryMonitoringWindow();
                BinaryMonitoringWindow.Show();
                return;
            }

            if (BinaryMonitoringWindow.WindowState == WindowState.Minimized)
            {
                BinaryMonitoringWindow.WindowState = WindowState.Normal;
            }
            BinaryMonitoringWindow.Activate();
        }

        private void OpenAnalogMonitoringWindow()
        {
            if (!AnalogMonitoringWindow.IsOpen)
            {
                AnalogMonitoringWindow = new AnalogMonitoringWindow();
                AnalogMonitoringWindow.Show();
                return;
            }

            if (AnalogMonitoringWindow.WindowState == WindowState.Minimized)
            {
                AnalogMonitoringWindow.WindowState = WindowState.Normal;
            }
            AnalogMonitoringWindow.Activate();
        }

        private void OpenLogWindow()
        {
            if (!LogWindow.IsOpen)
            {
                LogWindow = new LogWindow();
                LogWindow.Show();
                return;
            }

            if (LogWindow.WindowState == WindowState.Minimized)
            {
                LogWindow.WindowState = WindowState.Normal;
            }
            LogWindow.Activate();
        }

        private void OpenGooseSubscriberMonitoringWindow()
        {
            // The check reads IsOpen on the type name; the instance reference is kept in
            // SubscribedIEDWindow.
            if (!SubscribedIEDsMonitoringWindow.IsOpen)
            {
                SubscribedIEDWindow = new SubscribedIEDsMonitoringWindow();
                SubscribedIEDWindow.Show();
                return;
            }

            if (SubscribedIEDWindow.WindowState == WindowState.Minimized)
            {
                SubscribedIEDWindow.WindowState = WindowState.Normal;
            }
            SubscribedIEDWindow.Activate();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Passes false to the view model whenever this window closes, whether through
            // OnCloseRequested or by the user.
            hmiViewModel.CloseHMI(false);
        }

        private void Window_OnLoad(object sender, RoutedEventArgs e)
        {
            // The status window is the only satellite window opened automatically, once the window
            // has loaded.
            OpenStatusWindow();
        }
    }
}
