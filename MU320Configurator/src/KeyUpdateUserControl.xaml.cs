/*
 * Code-behind for the key update control, a thin relay between KeyUpdateViewModel and the parent
 * view. The constructor wires the view model's events before setting DataContext; edit, dialog and
 * status events are re-raised from this control unchanged, and the send-file and HMI-running
 * events are answered here through Utility.
 */
using System;
using System.Windows.Controls;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    public partial class KeyUpdateUserControl : UserControl
    {
        /// <summary>
        /// Initialised with empty delegates, so raising these events needs no null check even with
        /// no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> EditStarted = delegate { };

        public event EventHandler<EventArgs> EditEnded = delegate { };

        public event EventHandler<ParameterEventArgs> OpenDialogStarted = delegate { };

        public event EventHandler<ParameterEventArgs> UpdateStatus = delegate { };

        /// <summary>
        /// Created with the control, so the view model exists before InitializeComponent and before
        /// any binding.
        /// </summary>
        private KeyUpdateViewModel keyUpdateViewModel = new KeyUpdateViewModel();

        public KeyUpdateUserControl()
        {
            InitializeComponent();
            keyUpdateViewModel.EditStarted += RaiseEditStarted;
            keyUpdateViewModel.EditEnded += RaiseEditEnded;
            keyUpdateViewModel.OpenDialogRequested += OpenDlgEvent;
            keyUpdateViewModel.UpdateStatusRequested += RaiseUpdateStatus;
            keyUpdateViewModel.OnSendFile += OnSendFileEvent;
            keyUpdateViewModel.OnHMIRunning += OnHMIRunningEvent;
            DataContext = keyUpdateViewModel;
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            // Only the sender changes to this control; the original arguments are passed through.
            EditStarted(this, e);
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            EditEnded(this, e);
        }

        private void RaiseUpdateStatus(object sender, ParameterEventArgs e)
        {
            UpdateStatus(this, e);
        }

        private void OpenDlgEvent(object sender, ParameterEventArgs e)
        {
            RaiseOpenDialogStarted(e);
        }

        private void RaiseOpenDialogStarted(ParameterEventArgs e)
        {
            OpenDialogStarted(this, e);
        }

        private void OnSendFileEvent(object sender, EventArgs e)
        {
            // Writes the result of Utility.IsHMIRunning back to the view model's IsHMIRunning
            // property.
            keyUpdateViewModel.IsHMIRunning = Utility.IsHMIRunning();
        }

        private void OnHMIRunningEvent(object sender, EventArgs e)
        {
            // Answers the view model's HMI-running notification by calling
            // Utility.CloseHMIWindows.
            Utility.CloseHMIWindows();
        }
    }
}
