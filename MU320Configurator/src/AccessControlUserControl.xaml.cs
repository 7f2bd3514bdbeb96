using System;
using System.Windows;
using System.Windows.Controls;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for AccessControlUserControl.xaml: the new passwords of the ADM, CFG and
    /// MON users with their confirmations, each pair applied by its own button.
    /// </summary>
    public partial class AccessControlUserControl : UserControl
    {
        #region Private Member Variable

        private AccessControlViewModel accessControlViewModel = new AccessControlViewModel();

        #endregion

        #region Public Member Events

        public event EventHandler<EventArgs> EditStarted;

        public event EventHandler<EventArgs> EditEnded;

        public event EventHandler<ParameterEventArgs> OpenDialogStarted;

        public event EventHandler<ParameterEventArgs> UpdateStatus;

        #endregion

        public AccessControlUserControl()
        {
            InitializeComponent();

            accessControlViewModel.EditStarted += (s, e) => EditStarted?.Invoke(this, e);
            accessControlViewModel.EditEnded += (s, e) => EditEnded?.Invoke(this, e);
            accessControlViewModel.OpenDialogRequested += (s, e) => OpenDialogStarted?.Invoke(this, e);
            accessControlViewModel.UpdateStatusRequested += (s, e) => UpdateStatus?.Invoke(this, e);
            accessControlViewModel.FocusRequested += OnFocusRequested;

            DataContext = accessControlViewModel;
        }

        #region EventHandlers

        /// <summary>
        /// A PasswordBox can't be bound, so every change copies the six boxes into the view model,
        /// which validates them when a button applies them.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            accessControlViewModel.AdministrationPassword = passwordBox_AdministrationPassword.Password;
            accessControlViewModel.ConfirmAdministrationPassword = passwordBox_ConfirmAdministrationPassword.Password;
            accessControlViewModel.ConfigurationPassword = passwordBox_ConfigurationPassword.Password;
            accessControlViewModel.ConfirmConfigurationPassword = passwordBox_ConfirmConfigurationPassword.Password;
            accessControlViewModel.MonitoringPassword = passwordBox_MonitoringPassword.Password;
            accessControlViewModel.ConfirmMonitoringPassword = passwordBox_ConfirmMonitoringPassword.Password;
        }

        /// <summary>
        /// The view model names the property of the field to correct; its box is "passwordBox_" and
        /// that name.
        /// </summary>
        private void OnFocusRequested(object sender, ParameterEventArgs e)
        {
            PasswordBox passwordBox = FindName("passwordBox_" + e.Parameters[0]) as PasswordBox;
            if (passwordBox != null)
                passwordBox.Focus();
        }

        #endregion
    }
}
