/*
 * Lets the user pick a configuration version from the supplied items. On confirmation, the chosen
 * key is written back to the CortecViewModel shared with the calling window. OK asks the view
 * model to close, and the result comes back through CloseRequested. Cancel closes only this window
 * and leaves the Cortec window as it is.
 */
using System.Collections.Generic;
using System.Windows;
using MU320Configurator.ViewModel;
using MU320Configurator.Util;
using Components.Base.ViewModel;

namespace MU320Configurator.View {
    public partial class ConfigVersionWindow : Window {

        private ConfigVersionViewModel configVersionViewModel;
        private CortecViewModel cortecViewModel;
        public ConfigVersionWindow(Dictionary<decimal, string> configVersionItems, CortecViewModel cortecViewModel) {
            InitializeComponent();
            configVersionViewModel = new ConfigVersionViewModel(configVersionItems);
            configVersionViewModel.CloseRequested += CloseRequested;
            this.DataContext = this.configVersionViewModel;
            this.cortecViewModel = cortecViewModel;
        }

        private void CloseRequested(object sender, ParameterEventArgs e) {            
            // Only a non-null first parameter counts as confirmation. The selected key is stored
            // before this window closes, and the Cortec view model is asked to close only after
            // that.
            if(e.Parameters.Length > 0 && e.Parameters[0] != null) {
                cortecViewModel.SetSelectedConfigVersion(configVersionViewModel.ConfigVersion.Key);
                this.Close();
                cortecViewModel.Close();
            }            
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e) {
            configVersionViewModel.Close();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
