/*
 * Creates its LogicOperatorViewModel at construction and binds it as the data context; the field
 * is public so the hosting code can reach the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Components.Logic.ViewModel;
using Components.Base.ViewModel;
using NLog;

namespace Components.Logic.View {
    /// <summary>
    /// Interaction logic for LogicOperatorComponent.xaml
    /// </summary>
    public partial class LogicOperatorComponent : UserControl {
        public LogicOperatorViewModel loViewModel = new LogicOperatorViewModel();

        public LogicOperatorComponent() {
            InitializeComponent();
            this.DataContext = loViewModel;
        }

        /// <summary>
        /// Marking the routed event handled keeps selection changes in this control from reaching
        /// handlers on parent elements.
        /// </summary>
        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            e.Handled = true;
        }
    }
}
