/*
 * Status indicator control. Other controls fill its public view model directly, and that view
 * model is also its DataContext.
 */
using Components.LanguageResources;
using MU320Configurator.ViewModel.Monitoring;
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    /// <summary>
    /// Lógica de interacción para StatusComponent.xaml
    /// </summary>
    public partial class StatusComponent : UserControl
    {
        /// <summary>
        /// Parents write through this field, so it is never replaced.
        /// </summary>
        public StatusComponentViewModel statusComponentViewModel = new StatusComponentViewModel();

        public StatusComponent()
        {
            InitializeComponent();
            this.DataContext = statusComponentViewModel;
        }
    }
}
