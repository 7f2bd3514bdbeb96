using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Tree of the IED tab: identification, network, synchronization, mode and behaviour,
    /// simulation and VT fuse failure. Each item opens its own editor.
    /// </summary>
    public class TreeViewIEDViewModel : ControlViewModelBase
    {
        #region Labels

        public string IdentificationLabel { get { return Properties.Resources.Identification; } }
        public string NetworkLabel { get { return Properties.Resources.Network; } }
        public string CommunicationLabel { get { return Properties.Resources.Communication; } }
        public string SynchronizationLabel { get { return Properties.Resources.Synchronization; } }
        public string TimeSourceLabel { get { return Properties.Resources.Time_Source; } }
        public string LocalTimeLabel { get { return Properties.Resources.Local_Time_Settings; } }
        public string ModBehLabel { get { return Properties.Resources.Mod_Beh; } }
        public string SimulateLabel { get { return Properties.Resources.Simulated_Messages; } }
        public string VTFuseFailureLabel { get { return Properties.Resources.VT_Fuse_Failure; } }

        #endregion

        #region Properties

        /// <summary>
        /// VT fuse failure supervises the voltage inputs, so it is offered only for a part number
        /// with an analog board.
        /// </summary>
        public bool VTFuseFailureEnabled { get; private set; }

        #endregion

        public TreeViewIEDViewModel()
        {
            if (Parameters.ActiveConfiguration != null)
                VTFuseFailureEnabled = Utility.HasAnalogSlot(Parameters.ActiveConfiguration.Model);
        }
    }
}
