/*
 * Header for the GOOSE input list. It sizes the user-label column from the configuration version
 * before binding the view model.
 */
using Components.GOOSE;
using Components.IEC61850;
using MU320Configurator.ViewModel.Monitoring;
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    /// <summary>
    /// Lógica de interacción para HeaderGooseInputComponent.xaml
    /// </summary>
    public partial class HeaderGooseInputComponent : UserControl
    {
        public HeaderGooseInputViewModel headerGooseInputViewModel = new HeaderGooseInputViewModel();
        public HeaderGooseInputComponent()
        {
            InitializeComponent();
            // The width is derived from the configuration version and stored before the
            // DataContext is set.
            int conf622_width = Utility.GetUserLabelWidth(headerGooseInputViewModel.GetConfigVersion);
            headerGooseInputViewModel.UserLabelWidth = conf622_width;
            this.DataContext = headerGooseInputViewModel;
        }
    }
}
