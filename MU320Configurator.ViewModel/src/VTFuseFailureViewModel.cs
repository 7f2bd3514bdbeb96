using MU320Configurator.Model;
using System.Collections.Generic;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the VT fuse failure inputs: for each analog device (MU01, MU02), the binary input
    /// that signals the failed fuse of each voltage transformer (phases A, B, C and neutral, keyed
    /// by the VTR instance "1" to "4").
    /// </summary>
    public class VTFuseFailureViewModel : EditorViewModelBase
    {
        private VTFuseFailure vtFuseFailure;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.VT_Fuse_Failure; } }
        public string MU01Label { get { return vtFuseFailure.VTFuseFailureMU01Description; } }
        public string MU02Label { get { return vtFuseFailure.VTFuseFailureMU02Description; } }
        public string PhaseALabel { get { return Properties.Resources.VT_Fuse_Failure_PhaseA; } }
        public string PhaseBLabel { get { return Properties.Resources.VT_Fuse_Failure_PhaseB; } }
        public string PhaseCLabel { get { return Properties.Resources.VT_Fuse_Failure_PhaseC; } }
        public string NeutralLabel { get { return Properties.Resources.VT_Fuse_Failure_Neutral; } }

        #endregion

        #region Properties

        /// <summary>
        /// The binary inputs of the CTRL device by number, with the choice of none first.
        /// </summary>
        public Dictionary<string, string> InputItemSource { get { return InputsWithNone(vtFuseFailure.DigitalInputs); } }

        public bool IsMU01Enabled { get { return vtFuseFailure.IsMU01Enabled; } }
        public bool IsMU02Enabled { get { return vtFuseFailure.IsMU02Enabled; } }

        /// <summary>
        /// Input of each MU01 transformer by VTR instance; the view binds e.g. InputsMU01[1].
        /// </summary>
        public Dictionary<string, string> InputsMU01 { get { return vtFuseFailure.vtFuseFailureInputsMU1; } }

        public Dictionary<string, string> InputsMU02 { get { return vtFuseFailure.vtFuseFailureInputsMU2; } }

        #endregion

        public VTFuseFailureViewModel()
        {
            Load();
        }

        #region Public Methods

        protected override void OkClick()
        {
            vtFuseFailure.SaveVTFuseFailure();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            // A fresh model each time: loading adds to its input lists.
            vtFuseFailure = new VTFuseFailure();
            vtFuseFailure.LoadVTFuseFailure();
            RaisePropertyChanged(string.Empty);
        }
    }
}
