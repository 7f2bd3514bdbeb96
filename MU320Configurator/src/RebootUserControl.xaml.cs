/*
 * Builds its RebootViewModel on the first Loaded event, binds it as data context, and re-raises
 * the view model's edit, dialog and status events as its own with the control as sender.
 * Subscribers hear nothing until Load has run; exceptions from that first load go to the message
 * box service.
 */
using MU320Configurator.ViewModel;
using Services;
using System;
using System.Windows;
using System.Windows.Controls;
using Components.Base.ViewModel;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for RebootUserControl.xaml
    /// </summary>
    public partial class RebootUserControl : UserControl
    {
        private RebootViewModel rebootViewModel;

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        public event EventHandler<ParameterEventArgs> OpenDialogStarted;
        public event EventHandler<ParameterEventArgs> UpdateStatus;

        public RebootUserControl()
        {
            InitializeComponent();
        }

        public void Load()
        {
            rebootViewModel = new RebootViewModel();

            rebootViewModel.EditStarted += RaiseEditStarted;
            rebootViewModel.EditEnded += RaiseEditEnded;
            rebootViewModel.OpenDialogRequested += RaiseOpenDialogStarted;
            rebootViewModel.UpdateStatusRequested += RaiseUpdateStatus;

            DataContext = rebootViewModel;
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            if (EditStarted != null)
            {
                // The sender becomes the control, and a fresh EventArgs replaces the incoming one.
                EditStarted(this, new EventArgs());
            }
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            if (EditEnded != null)
            {
                EditEnded(this, new EventArgs());
            }
        }

        private void RaiseUpdateStatus(object sender, ParameterEventArgs e)
        {
            if (UpdateStatus != null)
            {
                // The view model's arguments pass through unchanged; only the sender is replaced.
                UpdateStatus(this, e);
            }
        }

        private void RaiseOpenDialogStarted(object sender, ParameterEventArgs e)
        {
            if (OpenDialogStarted != null)
            {
                OpenDialogStarted(this, e);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again when the control re-enters the visual tree; this check
                // keeps the first view model.
                if (rebootViewModel == null)
                {
                    Load();
                }
            }
            catch (Exception ex)
            {
                // If the view model constructor throws, the field stays null, so the next Loaded
                // event retries Load.
                ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
            }
        }
    }
}
