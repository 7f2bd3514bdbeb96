/*
 * Collects a part number through CortecViewModel and, when it is valid, opens ConfigVersionWindow
 * with the config versions derived from it. The same view model instance goes to that child
 * window, which stores the chosen version and asks it to close. CloseRequested then sets
 * DialogResult from a boolean parameter or closes the window directly.
 */
using System.Windows;
using MU320Configurator.ViewModel;
using MU320Configurator.Util;
using Components.Base.ViewModel;

namespace MU320Configurator.View {
    public partial class CortecWindow : Window {

        private CortecViewModel cortecViewModel;
        public CortecWindow() {
            InitializeComponent();
            cortecViewModel = new CortecViewModel();
            cortecViewModel.CloseRequested += CloseRequested;
            DataContext = cortecViewModel;

            // Caps the window at the maximized primary-screen height minus a fixed margin from
            // Constants.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight - Constants.WINDOW_HEIGHT_DIFF;
        }

        private void CloseRequested(object sender, ParameterEventArgs e) {
            if (e.Parameters.Length > 0 && e.Parameters[0] != null) {
                DialogResult = (bool)e.Parameters[0];
            } else {
                Close();
            }
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e) {
            if (cortecViewModel.IsSelectedPartNumberValid()) {
                // The window goes ahead when VerifyInputs is false, or when it is true and the
                // user confirms the question. VerifyInputs is evaluated a second time whenever the
                // first call returns true.
                if (!cortecViewModel.VerifyInputs() || (cortecViewModel.VerifyInputs() && cortecViewModel.ShowQuestionMessage())) {
                    cortecViewModel.SetSelectedPartNumber();
                    // SetSelectedPartNumber is called before SelectedPartNumber is read to look up
                    // the config versions.
                    ConfigVersionWindow configVersionWindow = new ConfigVersionWindow(Utility.GetConfigVersionFromCortec(cortecViewModel.SelectedPartNumber), cortecViewModel);
                    configVersionWindow.Owner = this; //Used to know that cortec window is open
                    // ShowDialog blocks this handler until the version window closes.
                    configVersionWindow.ShowDialog();
                }

            } else {
                // An invalid part number only shows the error; no child window is opened.
                cortecViewModel.ShowErrorMessage(MU320Configurator.Util.Properties.Resources.Invalid_Part_Number);
                return;
            }
        }
    }
}
