/*
 * Hosts a quality indicator whose view model is created per instance and bound as the DataContext,
 * so owners can set its quality and colour directly.
 */
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    public partial class QualityComponent : UserControl
    {       
        public ViewModel.Monitoring.QualityComponentViewModel qualityComponentViewModel = new ViewModel.Monitoring.QualityComponentViewModel();
        public QualityComponent()
        {
            InitializeComponent();
            this.DataContext = qualityComponentViewModel;
        }      

    }   
}
