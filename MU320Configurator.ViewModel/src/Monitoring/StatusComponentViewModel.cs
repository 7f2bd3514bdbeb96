using Components.Base.ViewModel;
using MU320Configurator.Util;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of a state indicator (of a binary input or output, or of a GOOSE input, its
    /// subscription or its test bit) and the colour it gives.
    /// </summary>
    public class StatusComponentViewModel : ControlViewModelBase
    {
        #region Members

        private bool disabled;
        private bool isOn;
        private bool isTest;

        #endregion

        #region Properties

        public string Name { get; set; }
        public string UserLabel { get; set; }
        public IOType Type { get; set; }

        public bool Disabled
        {
            get { return disabled; }
            set
            {
                disabled = value;
                RaisePropertyChanged("Disabled");
                RaisePropertyChanged("ComponentColor");
            }
        }

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                isOn = value;
                RaisePropertyChanged("IsOn");
                RaisePropertyChanged("ComponentColor");
            }
        }

        /// <summary>
        /// True for the indicator of a test bit, which shows yellow when set.
        /// </summary>
        public bool IsTest
        {
            get { return isTest; }
            set
            {
                isTest = value;
                RaisePropertyChanged("IsTest");
                RaisePropertyChanged("ComponentColor");
            }
        }

        /// <summary>
        /// Unused when disabled, Regular when off, Yellow for a test bit that is on, Used
        /// otherwise.
        /// </summary>
        public StatusColor ComponentColor
        {
            get
            {
                if (Disabled)
                    return StatusColor.Unused;
                if (!IsOn)
                    return StatusColor.Regular;
                return IsTest ? StatusColor.Yellow : StatusColor.Used;
            }
        }

        #endregion
    }
}
