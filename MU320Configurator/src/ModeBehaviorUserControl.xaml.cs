/*
 * Hosts the mode-behavior editing view. On first load it creates a ModeBehaviorViewModel, makes it
 * the DataContext and forwards the view model's edit events outward as its own EditStarted and
 * EditEnded. Keyboard focus entering the control also enables the OK and Cancel buttons and counts
 * as the start of an edit. A container listening to these events therefore sees edits from both
 * the view model and the user.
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
    /// Interaction logic for ModeBehaviorUserControl.xaml
    /// </summary>
    public partial class ModeBehaviorUserControl : UserControl
    {
        /// <summary>
        /// Stays null until Load runs, which lets UserControl_Loaded build the view model only once
        /// even if Loaded fires again.
        /// </summary>
        ModeBehaviorViewModel modBehViewModel;
        
        #region Constructors    
        /// <summary>
        /// Initializes a new instance of the <see cref="ModeBehaviorUserControl"/> class.
        /// </summary>
        public ModeBehaviorUserControl()
        {
            this.InitializeComponent();
        }
        #endregion Constructors

        #region Events
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        #endregion Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception from building the view model is shown in an error message box instead
            // of escaping the Loaded handler.
            try
            {
                if (modBehViewModel == null)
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
            this.modBehViewModel = new ModeBehaviorViewModel();
            this.modBehViewModel.EditStarted += this.RaiseEditStarted;
            this.modBehViewModel.EditEnded += this.RaiseEditEnded;
            this.DataContext = modBehViewModel;
            // Load makes both input panels visible when it binds the view model, whatever
            // visibility they had before.
            this.stackPanel_digitalInputs.Visibility = Visibility.Visible;
            this.stackPanel_controlSourceSelector.Visibility = Visibility.Visible;
        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.button_Cancel.IsEnabled = this.button_Ok.IsEnabled = true;
            this.RaiseEditStarted(sender, e);
        }
        private void RaiseEditStarted(object sender, EventArgs e)
        {
            if (this.EditStarted != null)
            {
                // Re-raised with this control as sender and fresh empty args, so listeners never
                // see the view model or the focus event's details.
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
