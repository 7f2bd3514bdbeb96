using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using System;
using System.Windows.Threading;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for GeneralInformationWindow.xaml
    /// </summary>
    public partial class GeneralInformationWindow
    {
        /// <summary>
        /// Gets the generalInfoViewModel.
        /// </summary>
        /// <value>
        /// The generalInfoViewModel.
        /// </value>
        private GeneralInformationWindowViewModel generalInfoViewModel;

        /// <summary>
        /// Gets a value indicating whether this window is open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is open; otherwise, <c>false</c>.
        /// </value>
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralInformationWindow"/> class.
        /// </summary>
        public GeneralInformationWindow()
        {
            InitializeComponent();

            // The view model is subscribed before it can raise CloseRequested, and is bound before
            // UpdateValues fills it, so bindings pick up the new values.
            generalInfoViewModel = new GeneralInformationWindowViewModel();
            generalInfoViewModel.CloseRequested += OnCloseRequested;

            DataContext = generalInfoViewModel;

            generalInfoViewModel.UpdateValues();

            // IsOpen is static, so it tracks one window at a time. It turns true at construction,
            // before the window is shown.
            IsOpen = true;
        }

        /// <summary>
        /// Delegate for event "CloseRequested". Closes the window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        private void OnCloseRequested(object sender, ParameterEventArgs e)
        {
            // A non-null first parameter is used as the dialog result. Assigning DialogResult
            // closes a window shown with ShowDialog.
            object[] parameters = e.Parameters;
            if (parameters.Length > 0 && parameters[0] != null)
            {
                DialogResult = (bool?)parameters[0];
            }
            else
            {
                // With no result, closing is queued on the dispatcher, so Close runs after the
                // current handler returns rather than inside it.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        Close();
                    }));
            }
        }

        /// <summary>
        /// Indicates that this window was closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Tells the view model the window closed with a false result, then clears IsOpen so
            // another instance can be tracked.
            generalInfoViewModel.CloseWindow(false);
            IsOpen = false;
        }
    }
}
