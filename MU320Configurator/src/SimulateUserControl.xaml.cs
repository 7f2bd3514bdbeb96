/*
 * Hosts the simulation view. The first Loaded event creates a SimulateViewModel, binds it as
 * DataContext and relays its edit events as this control's EditStarted and EditEnded. Getting
 * keyboard focus enables OK and Cancel and also raises EditStarted.
 */
namespace MU320Configurator.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MU320Configurator.ViewModel;
    using MU320Configurator.ViewModel.Objects;
    using Services;

    /// <summary>
    /// Interaction logic for SimulateUserControl.xaml
    /// </summary>
    public partial class SimulateUserControl : UserControl
    {
        SimulateViewModel simulateViewModel;
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        /// <summary>
        /// Initializes a new instance of the <see cref="SimulateUserControl"/> class.
        /// </summary>
        public SimulateUserControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null check keeps a repeated Loaded event from replacing the view model and
                // its bindings, and errors from Load go to the message box service.
                if (simulateViewModel == null)
                {
                    this.Load();
                }
            }
            catch (Exception ex)
            {
                ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Load the configuration.
        /// </summary>
        public void Load()
        {
            // Load is public, so a direct call replaces the view model regardless of the check in
            // UserControl_Loaded.
            simulateViewModel = new SimulateViewModel();
            simulateViewModel.EditStarted += this.RaiseEditStarted;
            simulateViewModel.EditEnded += this.RaiseEditEnded;
            this.DataContext = simulateViewModel;
        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.button_Cancel.IsEnabled = this.button_Ok.IsEnabled = true;
            // The focus change itself counts as an edit starting, but the focus args are not
            // passed on, since RaiseEditStarted sends new EventArgs.
            this.RaiseEditStarted(sender, e);
        }
        private void RaiseEditStarted(object sender, EventArgs e)
        {
            if (this.EditStarted != null)
            {
                this.EditStarted(this, new EventArgs());
            }
        }
        private void RaiseEditEnded(object sender, EventArgs e)
        {
            if (this.EditEnded != null)
            {
                this.EditEnded(this, new EventArgs());
            }
        }
    }
}
