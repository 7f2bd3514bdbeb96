using System;
using System.Windows.Controls;
using System.Windows.Input;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    /// <summary>
    /// Editor of the VT fuse failure inputs of the analog devices.
    /// </summary>
    public partial class VTFuseFailureUserControl : UserControl
    {
        private VTFuseFailureViewModel vtffViewModel;

        public event EventHandler EditStarted;
        public event EventHandler EditEnded;

        public VTFuseFailureUserControl()
        {
            InitializeComponent();
            vtffViewModel = new VTFuseFailureViewModel();
            vtffViewModel.EditEnded += (s, e) => EditEnded?.Invoke(this, new EventArgs());
            Unloaded += (s, e) => vtffViewModel.UnregisterEvents();
            DataContext = vtffViewModel;
        }

        /// <summary>
        /// Any keyboard focus inside the editor starts an edition and enables Cancel and Ok.
        /// </summary>
        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            button_Cancel.IsEnabled = button_Ok.IsEnabled = true;
            EditStarted?.Invoke(this, new EventArgs());
        }
    }
}
