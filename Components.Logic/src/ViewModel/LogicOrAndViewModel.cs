namespace Components.Logic.ViewModel
{
    using Components.Base.ViewModel;
    using Components.Logic.Model;
    using Components.Logic.Properties;
    using System.Collections.Generic;

    /// <summary>
    /// This is the base ViewModel to generate an empty
    /// 'Logical Or And' logic bits of GUI. Use LogicOrFreeViewModel
    /// or LogicOrAndFixedViewModel to display the Or or And.
    /// </summary>
    public class LogicOrAndViewModel : ControlViewModelBase
    {
        public string ORLabel => Resources.OR;

        public List<AbstractLnLogic> LogicLnList { get; set; }

        /// <summary>
        /// Set by Load; OutputComponent throws until Load is called, while Tooltip gives null.
        /// </summary>
        private LogicEquation outputComponent;

        public string OutputComponent
        {
            get => this.outputComponent.IEC61850Name;
        }

        public void Load(LogicEquation outputComponent)
        {
            this.outputComponent = outputComponent;
        }

        public string Tooltip => this.outputComponent?.Tooltip;

        /// <summary>
        /// Raised by hand because changing the equation's name sends no notice through this view
        /// model.
        /// </summary>
        public void RefreshTitle()
        {
            this.RaisePropertyChanged(nameof(OutputComponent));
        }
    }
}
