using MU320Configurator.Model;
using NLog;
using Services;
using System;
using System.Collections.Generic;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the power system settings of one analog device (MU01 or MU02): nominal frequency,
    /// current and voltage, CT and VT ratios with the neutral measured or calculated, and the
    /// scaling of the sampled current and voltage.
    /// </summary>
    public class PowerSystemViewModel : EditorViewModelBase
    {
        private static Logger logger = LogManager.GetLogger("ViewModel.PowerSystemViewModel");

        private readonly string ldInst;
        private PowerSystem powerSystem;

        #region Labels

        /// <summary>
        /// The board the device reads, e.g. "MU01 (Slot G - Board P1)".
        /// </summary>
        public string TitleLabel { get; private set; }
        public string NominalFrequencyLabel { get { return Properties.Resources.Nominal_Frequency; } }
        public string NominalPrimaryCurrentLabel { get { return Properties.Resources.Nominal_Primary_Current; } }
        public string NominalPrimaryVoltageLabel { get { return Properties.Resources.Nominal_Primary_Voltage; } }
        public string PhaseCTsRatioLabel { get { return Properties.Resources.Phase_CTs_Ratio; } }
        public string GroundNeutralCTLabel { get { return Properties.Resources.Ground_Neutral_CT; } }
        public string PhaseVTRatiosLabel { get { return Properties.Resources.Phase_VT_Ratios; } }
        public string AuxNeutralVTRatioLabel { get { return Properties.Resources.Aux_Neutral_VT_Ratio; } }
        public string InstantaneousCurrentLabel { get { return Properties.Resources.Instantaneous_Current_Value; } }
        public string InstantaneousVoltageLabel { get { return Properties.Resources.Instantaneous_Voltage_Value; } }
        public string ScaleFactorLabel { get { return Properties.Resources.Scale_Factor; } }
        public string OffsetLabel { get { return Properties.Resources.Offset; } }

        #endregion

        #region ItemSource

        /// <summary>
        /// The nominal frequencies the model keeps (Hz).
        /// </summary>
        public List<decimal> NominalFrequencyItemSource { get { return new List<decimal> { 50, 60 }; } }

        /// <summary>
        /// Neutral measured (0) or calculated (1).
        /// </summary>
        public Dictionary<int, string> NeutralItemSource { get { return PowerSystem.GetNeutral(); } }

        #endregion

        /// <summary>
        /// The settings being edited; the view binds to its parameters, e.g.
        /// PowerSystem.NominalFrequency.ParameterValue.
        /// </summary>
        public PowerSystem PowerSystem
        {
            get { return powerSystem; }
            private set
            {
                powerSystem = value;
                RaisePropertyChanged("PowerSystem");
            }
        }

        /// <param name="ldInst">The analog device, MU01 or MU02.</param>
        /// <param name="boardDescription">The board shown as the title.</param>
        public PowerSystemViewModel(string ldInst, string boardDescription)
        {
            this.ldInst = ldInst;
            TitleLabel = boardDescription;
            Load();
        }

        #region Public Methods

        /// <summary>
        /// A setting outside its range or off its step is reported and focused by name, and
        /// nothing is saved.
        /// </summary>
        protected override void OkClick()
        {
            try
            {
                PowerSystem.Validate();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Invalid power system parameter: {0}", ex.Data["ParameterName"]));
                GetService<IMessageBoxService>().ShowErrorMessage(string.Format("{0}: {1}", Properties.Resources.Invalid_Parameter, ex.Data["ParameterName"]));
                RaiseSetFocusRequested(Convert.ToString(ex.Data["ParameterName"]));
                return;
            }

            PowerSystem.Save();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            PowerSystem system = new PowerSystem(ldInst);
            system.Load();
            PowerSystem = system;
        }
    }
}
