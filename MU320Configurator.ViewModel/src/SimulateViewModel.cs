/*
 * Edits one setting held in a Simulate model. The constructor loads it through Load, the view's
 * check box reads and writes IsReceiveSimulatedGOOSEEnabled straight through to that model, and
 * OkClick saves it and ends the edit. The property dereferences the model, so Load must run before
 * the view binds, which the constructor ensures.
 */
using MU320Configurator.Model;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel.Objects
{
    /// <summary>
    /// Editor of the simulation setting: whether the device accepts simulated GOOSE messages (Sim
    /// of the BASE device's LPHD).
    /// </summary>
    public class SimulateViewModel : EditorViewModelBase
    {
        private Simulate simulate;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Simulated_Messages; } }
        public string ReceiveSimulatedGOOSELabel { get { return Properties.Resources.Receive_Simulated_GOOSE; } }

        #endregion

        public bool IsReceiveSimulatedGOOSEEnabled
        {
            get { return simulate.IsReceiveSimulatedGOOSEEnabled; }
            set
            {
                simulate.IsReceiveSimulatedGOOSEEnabled = value;
                RaisePropertyChanged("IsReceiveSimulatedGOOSEEnabled");
            }
        }

        public SimulateViewModel()
        {
            Load();
        }

        #region Public Methods

        protected override void OkClick()
        {
            simulate.SaveSimulate();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            simulate = new Simulate();
            simulate.LoadSimulate();
            // The model object was replaced, so the view must reread the check box value from the
            // new one.
            RaisePropertyChanged("IsReceiveSimulatedGOOSEEnabled");
        }
    }
}
