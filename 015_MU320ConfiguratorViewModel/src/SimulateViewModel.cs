using Components.Base.ViewModel;
using MU320Configurator.Model;
using Services;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel.Objects
{
    /// <summary>
    /// Editor of the simulation setting: whether the device accepts simulated GOOSE messages (Sim
    /// of the BASE device's LPHD).
    /// </summary>
    public class SimulateViewModel : ControlViewModelBase
    {
        private Simulate simulate;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Simulated_Messages; } }
        public string ReceiveSimulatedGOOSELabel { get { return Properties.Resources.Receive_Simulated_GOOSE; } }
        public string OkLabel { get { return Properties.Resources.Ok; } }
        public string CancelLabel { get { return Properties.Resources.Cancel; } }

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

        protected override void CancelClick()
        {
            if (GetService<IMessageBoxService>().ShowQuestionMessage(Properties.Resources.Cancel_Edition, false) == MessageBoxResult.Yes)
            {
                Load();
                RaiseEditEnded();
            }
        }

        #endregion

        private void Load()
        {
            simulate = new Simulate();
            simulate.LoadSimulate();
            RaisePropertyChanged("IsReceiveSimulatedGOOSEEnabled");
        }
    }
}
