using System;
using System.Windows.Controls;
using System.Windows.Input;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    /// <summary>
    /// Editor of the local time settings: time zone and daylight saving time.
    /// </summary>
    public partial class LocalTimeSettingsUserControl : UserControl
    {
        private LocalTimeSettingsViewModel ltsViewModel;

        public event EventHandler EditStarted;
        public event EventHandler EditEnded;

        public LocalTimeSettingsUserControl()
        {
            InitializeComponent();
            ltsViewModel = new LocalTimeSettingsViewModel();
            ltsViewModel.EditEnded += (s, e) => EditEnded?.Invoke(this, new EventArgs());
            Unloaded += (s, e) => ltsViewModel.UnregisterEvents();
            DataContext = ltsViewModel;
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
