/*
 * Hosts the communication editor and fills it from CommunicationViewModel with the active and
 * default SCL objects. It keeps serial configuration disabled and turns on network redundancy when
 * the view model reports it enabled. Every data update from the editor saves the network
 * redundancy private data. The editor's edit start and end events are re-raised with this control
 * as sender.
 */
using System;
using System.Windows.Controls;
using MU320Configurator.ViewModel;
using Components.Base.ViewModel;

namespace MU320Configurator.View {
    public partial class CommunicationUserControl : UserControl {

        private CommunicationViewModel cViewModel = new CommunicationViewModel();

        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check.
        /// </summary>
        public event EventHandler<EventArgs> EditStarted = delegate { };
        public event EventHandler<EventArgs> EditEnded = delegate { };

        public CommunicationUserControl() {
            InitializeComponent();

            // Active data is loaded first, then the defaults, and serial editing is switched off
            // before redundancy is enabled and the handlers are attached.
            communication.Load(cViewModel.ActiveSCLObject());
            communication.SetDefaultConfiguration(cViewModel.DefaultSCLObject());
            communication.ChangeSerialConfigEnabled(false);
            if (cViewModel.IsNetworkRedudancyEnabled()) {
                EnableNetworkRedundancy();
            }
            communication.DataUpdated += ProcessDataUpdated;
            communication.EditStarted += RaiseEditStarted;
            communication.EditEnded += RaiseEditEnded;
            DataContext = cViewModel;
        }

        private void ProcessDataUpdated(object sender, ParameterEventArgs e) {
            // Only the network redundancy private data is saved here; the event arguments are
            // ignored.
            cViewModel.SaveNetworkRedundancyPrivateData();
        }

        private void EnableNetworkRedundancy() {
            communication.EnableNetworkRedundancy(cViewModel.NoNetworkRedundancyLCCHs(),
                                                  cViewModel.PRP_LCCHs());
        }

        private void RaiseEditStarted(object sender, EventArgs e) {
            EditStarted(this, e);
        }

        private void RaiseEditEnded(object sender, EventArgs e) {
            EditEnded(this, e);
        }
    }
}
