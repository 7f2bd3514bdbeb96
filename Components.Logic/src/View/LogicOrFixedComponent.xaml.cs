/*
 * Code-behind that binds the LogicOr view to its own LogicOrViewModel, which is created together
 * with the control.
 */
using System.Windows.Controls;
using Components.Logic.ViewModel;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for LogicOrFixedComponent.xaml
    /// </summary>
    public partial class LogicOrFixedComponent : UserControl
    {
        public LogicOrViewModel loViewModel = new LogicOrViewModel();
        public LogicOrFixedComponent()
        {
            InitializeComponent();
            this.DataContext = loViewModel;
        }
    }
}
