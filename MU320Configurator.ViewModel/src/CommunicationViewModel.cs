using Components.Base.ViewModel;
using IEC61850.SCL;
using MU320Configurator.Model;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Backs the network editor. The communication component edits the Ethernet ports of the
    /// active configuration's SCL in place; the network redundancy, kept in the configuration's
    /// private parameters, is edited on <see cref="Communication"/> and saved when the component
    /// reports a change.
    /// </summary>
    public class CommunicationViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Character of the part number that tells whether the ports support redundancy ("B"),
        /// as the configuration reads it.
        /// </summary>
        private const int REDUNDANCY_OPTION_INDEX = 11;

        public MU320Communication Communication { get; private set; }

        public CommunicationViewModel()
        {
            Communication = new MU320Communication();
            Communication.LoadNetworkRedundancy();
        }

        #region Public Methods

        public OpenSCL.Object ActiveSCLObject()
        {
            return Parameters.ActiveConfiguration.SCLObject;
        }

        public OpenSCL.Object DefaultSCLObject()
        {
            return Parameters.DefaultConfiguration.SCLObject;
        }

        public bool IsNetworkRedudancyEnabled()
        {
            return Parameters.ActiveConfiguration.Model.Substring(REDUNDANCY_OPTION_INDEX, 1) == "B";
        }

        /// <summary>
        /// Channel supervision nodes of the template's BASE device without redundancy: all of them.
        /// </summary>
        public List<tLN> NoNetworkRedundancyLCCHs()
        {
            return DefaultLCCHs().ToList();
        }

        /// <summary>
        /// With PRP both ports form one channel, supervised by LCCH1 alone.
        /// </summary>
        public List<tLN> PRP_LCCHs()
        {
            return DefaultLCCHs().Where(o => o.inst == "1").ToList();
        }

        /// <summary>
        /// Writes the redundancy chosen on <see cref="Communication"/> into the private parameters
        /// and adapts the LCCH nodes to it; flags the configuration as modified.
        /// </summary>
        public void SaveNetworkRedundancyPrivateData()
        {
            Communication.SaveNetworkRedundancy();
        }

        #endregion

        private IEnumerable<tLN> DefaultLCCHs()
        {
            tLDevice baseDevice = Parameters.DefaultConfiguration.GetLDevice("BASE");
            if (baseDevice == null || baseDevice.LN == null)
                return Enumerable.Empty<tLN>();

            return baseDevice.LN.Where(o => o.lnClass == "LCCH");
        }
    }
}
