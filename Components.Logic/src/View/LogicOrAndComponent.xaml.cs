/*
 * User control whose data context is a LogicOrAndFixedViewModel created along with the control.
 * Dispose releases the named logicInput child control and unregisters the view model's events.
 */
namespace Components.Logic.View
{
    using Components.Logic.Model;
    using Components.Logic.Properties;
    using Components.Logic.Util;
    using Components.Logic.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LogicOrAndComponent.xaml
    /// </summary>
    public partial class LogicOrAndComponent : UserControl, IDisposable
    {
        /// <summary>
        /// Public and created at construction, so the XAML bindings and outside code work with this
        /// same instance.
        /// </summary>
        public LogicOrAndFixedViewModel loafViewModel = new LogicOrAndFixedViewModel();

        public LogicOrAndComponent()
        {
            InitializeComponent();

            this.DataContext = loafViewModel;
        }

        public void Dispose()
        {
            this.logicInput.Dispose();
            this.loafViewModel.UnregisterEvents();
        }   
    }
}
