using System.Windows;
using MU320Configurator.Model;
using MU320Configurator.Util;

namespace MU320Configurator.View
{
    /// <summary>
    /// The login to the device: the user (ADM, CFG or MON) and the password. OK keeps them as the
    /// session's credentials (Parameters.User and Parameters.Password), which the caller reads
    /// once the dialog has closed; Cancel leaves both empty.
    /// </summary>
    public partial class AuthenticationWindow : Window
    {
        /// <param name="user">The user offered first, e.g. "CFG"; none when null.</param>
        public AuthenticationWindow(string user)
        {
            InitializeComponent();
            combobox_User.ItemsSource = Constants.Users;
            combobox_User.SelectedItem = user != null ? user.ToUpper() : null;
            Loaded += (s, e) =>
            {
                if (combobox_User.SelectedItem != null)
                    passwordbox_Password.Focus();
                else
                    combobox_User.Focus();
            };
        }

        /// <summary>
        /// Shows the login over owner until it closes; parameters[1], if given, is the user
        /// offered first.
        /// </summary>
        public static void Open(Window owner, object[] parameters)
        {
            new AuthenticationWindow(parameters.Length > 1 ? (string)parameters[1] : null) { Owner = owner }.ShowDialog();
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (combobox_User.SelectedItem == null || string.IsNullOrEmpty(passwordbox_Password.Password))
                return;

            Parameters.User = (string)combobox_User.SelectedItem;
            Parameters.Password = passwordbox_Password.Password;
            DialogResult = true;
        }

        /// <summary>
        /// Closed without OK (Cancel or the close box): no credentials.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            if (DialogResult != true)
            {
                Parameters.User = null;
                Parameters.Password = null;
            }
            base.OnClosed(e);
        }
    }
}
