using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    /// <summary>
    /// Editor of the power system settings of one analog device (MU01 or MU02).
    /// </summary>
    public partial class PowerSystemUserControl : UserControl
    {
        private PowerSystemViewModel psViewModel;

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;

        /// <param name="ldInst">The analog device, MU01 or MU02.</param>
        /// <param name="boardDescription">Its board, shown as the title.</param>
        public PowerSystemUserControl(string ldInst, string boardDescription)
        {
            InitializeComponent();
            psViewModel = new PowerSystemViewModel(ldInst, boardDescription);
            psViewModel.EditEnded += RaiseEditEnded;
            psViewModel.FocusRequested += OnFocusRequested;
            Unloaded += (s, e) => psViewModel.UnregisterEvents();
            DataContext = psViewModel;
        }

        /// <summary>
        /// Any keyboard focus inside the editor starts an edition and enables Cancel and Ok.
        /// </summary>
        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            button_Cancel.IsEnabled = button_Ok.IsEnabled = true;
            EditStarted?.Invoke(this, new EventArgs());
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            EditEnded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Focuses the field of the setting named in the request (its Tag holds the name).
        /// </summary>
        private void OnFocusRequested(object sender, ParameterEventArgs e)
        {
            Utility.TraverseVisualTree<Control>(grid_PowerSystem, control =>
            {
                if (Equals(control.Tag, e.Parameters[0]))
                    control.Focus();
            });
        }
    }
}
