using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.Base.ViewModel;
using MU320Configurator.Util;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for AdminToolsWindow.xaml: the administrative tools (users' passwords,
    /// firmware and license update, reboot and support file), each in its tab. The window opens
    /// the login their view models ask for, shows their status and, while one of them works,
    /// keeps the other tabs and the closing locked.
    /// </summary>
    public partial class AdminToolsWindow : Window
    {
        #region Attributes

        private bool editing;

        #endregion

        public AdminToolsWindow()
        {
            InitializeComponent();

            accessControlUserControl.EditStarted += OnEditStarted;
            accessControlUserControl.EditEnded += OnEditEnded;
            accessControlUserControl.OpenDialogStarted += OpenDlgEvent;
            accessControlUserControl.UpdateStatus += OnUpdateStatus;

            firmwareUpdateUserControl.EditStarted += OnEditStarted;
            firmwareUpdateUserControl.EditEnded += OnEditEnded;
            firmwareUpdateUserControl.OpenDialogStarted += OpenDlgEvent;
            firmwareUpdateUserControl.UpdateStatus += OnUpdateStatus;

            keyUpdateUserControl.EditStarted += OnEditStarted;
            keyUpdateUserControl.EditEnded += OnEditEnded;
            keyUpdateUserControl.OpenDialogStarted += OpenDlgEvent;
            keyUpdateUserControl.UpdateStatus += OnUpdateStatus;

            rebootUserControl.EditStarted += OnEditStarted;
            rebootUserControl.EditEnded += OnEditEnded;
            rebootUserControl.OpenDialogStarted += OpenDlgEvent;
            rebootUserControl.UpdateStatus += OnUpdateStatus;

            supportFileUserControl.EditStarted += OnEditStarted;
            supportFileUserControl.EditEnded += OnEditEnded;
            supportFileUserControl.OpenDialogStarted += OpenDlgEvent;
            supportFileUserControl.UpdateStatus += OnUpdateStatus;
        }

        #region EventHandlers

        /// <summary>
        /// Parameters[0] is the window type; the login (Authentication, which ConnectionDialog and
        /// Login name too) takes the user to preset from Parameters[1], if given. The dialog is
        /// modal, so the view model reads Parameters.User and Parameters.Password once it closes.
        /// </summary>
        private void OpenDlgEvent(object sender, ParameterEventArgs e)
        {
            if (e.Parameters?.FirstOrDefault() is WindowType.Authentication)
                AuthenticationWindow.Open(this, e.Parameters);
        }

        private void OnUpdateStatus(object sender, ParameterEventArgs e)
        {
            if (e.Parameters.Length > 0)
                textBlock_Status.Text = Convert.ToString(e.Parameters[0]);
        }

        /// <summary>
        /// While a tool works, only its own tab stays enabled and the progress bar runs.
        /// </summary>
        private void OnEditStarted(object sender, EventArgs e)
        {
            editing = true;
            progressBar.Visibility = Visibility.Visible;
            foreach (TabItem tab in tabControl.Items)
                tab.IsEnabled = tab == tabControl.SelectedItem;
        }

        private void OnEditEnded(object sender, EventArgs e)
        {
            editing = false;
            progressBar.Visibility = Visibility.Collapsed;
            foreach (TabItem tab in tabControl.Items)
                tab.IsEnabled = true;
        }

        /// <summary>
        /// The window stays open until the running tool ends.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = editing;
        }

        #endregion
    }
}
