using Components.Base.ViewModel;
using MU320Configurator.Model.Monitoring;
using MU320Configurator.Util;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of a quality indicator (of an analog channel or a GOOSE input): the quality bits
    /// as the device sends them, most significant first, and the colour they give.
    /// </summary>
    public class QualityComponentViewModel : ControlViewModelBase
    {
        #region Members

        private string quality;
        private bool disabled;
        private StatusColor componentColor = StatusColor.Unused;

        #endregion

        #region Properties

        public string Name { get; set; }
        public string UserLabel { get; set; }

        /// <summary>
        /// The quality decoded, null while no quality is known.
        /// </summary>
        public QualityStatus.QualityData Data { get; private set; }

        public string Quality
        {
            get { return quality; }
            set
            {
                quality = value;
                Data = value != null && value.Length >= QualityStatus.BITS_QUALITY ? QualityStatus.GetQualityData(value) : null;
                // Yellow is set by the analog channel that is not in use and outranks the quality.
                if (ComponentColor != StatusColor.Yellow)
                    ComponentColor = GetColor();
                RaisePropertyChanged(string.Empty);
            }
        }

        public bool Disabled
        {
            get { return disabled; }
            set
            {
                disabled = value;
                if (ComponentColor != StatusColor.Yellow)
                    ComponentColor = GetColor();
                RaisePropertyChanged("Disabled");
            }
        }

        public StatusColor ComponentColor
        {
            get { return componentColor; }
            set
            {
                componentColor = value;
                RaisePropertyChanged("ComponentColor");
            }
        }

        /// <summary>
        /// The test bit of the quality.
        /// </summary>
        public bool IsSubscriptionTestOn
        {
            get { return Data != null && Data.Test; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unused when disabled or unknown, Used for a good quality, Alert for an invalid one and
        /// Regular for a questionable one.
        /// </summary>
        public StatusColor GetColor()
        {
            if (Disabled || Data == null)
                return StatusColor.Unused;

            switch (Data.Validity)
            {
                case ValidityType.Good:
                    return StatusColor.Used;
                case ValidityType.Invalid:
                    return StatusColor.Alert;
                default:
                    return StatusColor.Regular;
            }
        }

        #endregion
    }
}
