/*
 * Displays one analog channel. It creates its own view model and binds it as the DataContext. When
 * that model reports an in-use change, it sets the colour of the nested quality indicator from the
 * channel status.
 */
using System.Windows;
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    public partial class AnalogComponent : UserControl
    {
        public ViewModel.Monitoring.AnalogComponentViewModel analogComponentViewModel = new ViewModel.Monitoring.AnalogComponentViewModel();
        public AnalogComponent()
        {
            InitializeComponent();            
            analogComponentViewModel.OnInUseUpdated += InUseUpdatedEvent;
            this.DataContext = analogComponentViewModel;
        }

        private void InUseUpdatedEvent(object sender, System.EventArgs e)
        {
            // Yellow status takes precedence over the quality colour. Any other status lets the
            // quality view model recompute its own colour through GetColor.
            if (analogComponentViewModel.StatusColor == Util.StatusColor.Yellow)
            {
                qualityComponent.qualityComponentViewModel.ComponentColor = analogComponentViewModel.StatusColor;
            }
            else
            {
                qualityComponent.qualityComponentViewModel.ComponentColor = qualityComponent.qualityComponentViewModel.GetColor();
            }
        }
    }    
}
