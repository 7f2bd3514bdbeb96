using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    /// <summary>
    /// The about dialog: version, copyright and trademark of the program, and the vendor's site.
    /// </summary>
    public partial class AboutWindow : Window
    {
        private AboutViewModel aboutViewModel;

        public AboutWindow()
        {
            InitializeComponent();
            aboutViewModel = new AboutViewModel();
            aboutViewModel.CloseRequested += CloseRequested;
            Closed += (s, e) => aboutViewModel.UnregisterEvents();
            DataContext = aboutViewModel;
        }

        private void CloseRequested(object sender, ParameterEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the site in the default browser.
        /// </summary>
        private void hyperlink_URL_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
