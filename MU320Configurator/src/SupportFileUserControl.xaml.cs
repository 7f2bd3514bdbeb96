/*
 * Hosts the support-file view and relays four view-model events to its container: edit start and
 * end, requests to open a dialog, and status updates. The SupportFileViewModel is created on the
 * first Loaded event, or by an earlier direct Load call, and becomes the DataContext. Unlike the
 * edit events, dialog and status events pass the view model's ParameterEventArgs through
 * unchanged, with only the sender replaced by this control.
 */
namespace MU320Configurator.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Services;
    using MU320Configurator.ViewModel;
    using Components.Base.ViewModel;

    /// <summary>
    /// Interaction logic for SupportFileUserControl.xaml
    /// </summary>
    public partial class SupportFileUserControl : UserControl
    {
        private SupportFileViewModel supportFileViewModel;
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        /// <summary>
        /// Raised when the view model asks for a dialog. The control shows none itself and leaves
        /// that to whoever subscribes.
        /// </summary>
        public event EventHandler<ParameterEventArgs> OpenDialogStarted;
        public event EventHandler<ParameterEventArgs> UpdateStatus;

        public SupportFileUserControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Load the configurator.
        /// </summary>
        public void Load()
        {
            this.supportFileViewModel = new SupportFileViewModel();
            this.supportFileViewModel.EditStarted += this.RaiseEditStarted;
            this.supportFileViewModel.EditEnded += this.RaiseEditEnded;
            // Dialog requests go through OpenDlgEvent, which just hands the args to
            // RaiseOpenDialogStarted.
            this.supportFileViewModel.OpenDialogRequested += this.OpenDlgEvent;
            this.supportFileViewModel.UpdateStatusRequested += this.RaiseUpdateStatus;
            this.DataContext = supportFileViewModel;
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
        private void RaiseUpdateStatus(object sender, ParameterEventArgs e)
        {
            if (this.UpdateStatus != null)
            {
                this.UpdateStatus(this, e);
            }
        }
        private void OpenDlgEvent(object sender, ParameterEventArgs e)
        {
            this.RaiseOpenDialogStarted(e);
        }
        private void RaiseOpenDialogStarted(ParameterEventArgs e)
        {
            if (this.OpenDialogStarted != null)
            {
                this.OpenDialogStarted(this, e);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Load assigns the field before subscribing, so once construction succeeds a later
            // Loaded event skips Load. Any exception is shown through the message box service.
            try
            {
                if (supportFileViewModel == null)
                {
                    this.Load();
                }
            }
            catch (Exception ex)
            {
                ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
            }
        }
    }
}
