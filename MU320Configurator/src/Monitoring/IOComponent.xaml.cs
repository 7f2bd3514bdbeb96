/*
 * Shows one binary input or output through a child status indicator. A caller loads
 * ioComponentViewModel and then calls LoadAndUpdade to copy its values into that child.
 */
using MU320Configurator.ViewModel.Monitoring;
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    /// <summary>
    /// Lógica de interacción para IOComponent.xaml
    /// </summary>
    public partial class IOComponent : UserControl
    {
        public IOComponentViewModel ioComponentViewModel = new IOComponentViewModel();
        public IOComponent()
        {
            InitializeComponent();

            this.DataContext = ioComponentViewModel;
        }

        /// <summary>
        /// The child gets plain copies of IsOn, Name, UserLabel and Type, so a later change to
        /// ioComponentViewModel needs another call.
        /// </summary>
        public void LoadAndUpdade()
        {
            statusComponent.statusComponentViewModel.IsOn = ioComponentViewModel.IsOn;
            statusComponent.statusComponentViewModel.Name = ioComponentViewModel.Name;
            statusComponent.statusComponentViewModel.UserLabel = ioComponentViewModel.UserLabel;
            statusComponent.statusComponentViewModel.Type = ioComponentViewModel.Type;
        }
    }
}
