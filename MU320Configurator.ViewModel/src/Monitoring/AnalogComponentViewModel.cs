using System;
using Components.Base.ViewModel;
using MU320Configurator.Util;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of one analog channel in the analog monitoring window.
    /// </summary>
    public class AnalogComponentViewModel : ControlViewModelBase
    {
        #region Members

        private bool showSecondary;

        #endregion

        #region Properties

        public int Id { get; private set; }
        public string Phasor { get; private set; }
        public double PrimaryValue { get; private set; }
        public double Phase { get; private set; }
        public double SecondaryValue { get; private set; }
        public double NominalSecondary { get; private set; }

        /// <summary>
        /// Amperes for the current channels (I1, I2, I3, IN), volts for the voltage ones.
        /// </summary>
        public string Unit
        {
            get { return Phasor != null && Phasor.StartsWith("I") ? "A" : "V"; }
        }

        /// <summary>
        /// Whether the channel gives a measure; the device sends "nan" for one that does not.
        /// </summary>
        public bool InUse { get; private set; }

        /// <summary>
        /// Yellow while the channel is not in use, which outranks the colour of its quality.
        /// </summary>
        public StatusColor StatusColor
        {
            get { return InUse ? StatusColor.Used : StatusColor.Yellow; }
        }

        public bool ShowSecondary
        {
            get { return showSecondary; }
            set
            {
                showSecondary = value;
                RaisePropertyChanged("ShowSecondary");
            }
        }

        #endregion

        #region Events

        public event EventHandler OnInUseUpdated;

        #endregion

        #region Methods

        public void SetValues(int id, string phasor, double primaryValue, double phase, double secondaryValue, double nominalSecondary)
        {
            Id = id;
            Phasor = phasor;
            PrimaryValue = primaryValue;
            Phase = phase;
            SecondaryValue = secondaryValue;
            NominalSecondary = nominalSecondary;
            InUse = !double.IsNaN(primaryValue);
            RaisePropertyChanged(string.Empty);

            if (OnInUseUpdated != null)
                OnInUseUpdated(this, EventArgs.Empty);
        }

        #endregion
    }
}
