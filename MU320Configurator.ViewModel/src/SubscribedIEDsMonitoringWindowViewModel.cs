using System.Collections.Generic;
using System.Linq;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the subscribed IEDs monitoring window: the GOOSE control blocks that the
    /// device's GOOSE inputs subscribe to, each with its inputs and its subscription state, from
    /// "muget gooseInputs", read when the window opens and every few seconds while it stays open.
    /// </summary>
    public class SubscribedIEDsMonitoringWindowViewModel : MonitoringViewModelBase
    {
        /// <summary>
        /// One subscribed GOOSE control block.
        /// </summary>
        public class SubscribedIED
        {
            public string ControlBlock { get; set; }
            public string Inputs { get; set; }
            public bool SubscriptionIsOn { get; set; }
            public string SubscriptionQuality { get; set; }
        }

        #region Members

        private List<BinaryStatus.IndGooseStatus> gooseInputs = new List<BinaryStatus.IndGooseStatus>();

        #endregion

        #region Properties

        public List<SubscribedIED> SubscribedIEDs { get; private set; }

        protected override string ReadErrorMessage
        {
            get { return Resources.Unable_to_read_goose_subscriber_data_from_device; }
        }

        #endregion

        #region Constructor

        public SubscribedIEDsMonitoringWindowViewModel() : base(true)
        {
            SubscribedIEDs = new List<SubscribedIED>();
        }

        #endregion

        #region Methods

        protected override MUResult ReadValues()
        {
            MUResult result = BinaryStatus.ReadIOStatus(IOType.GOOSE, EquipmentInfo.Cortec, Parameters.CommunicationConnection,
                "gooseInputs", "sudo muget gooseInputs > gooseInputs");
            if (result == MUResult.Success)
                gooseInputs = BinaryStatus.GooseInputs.indList.ToList();
            return result;
        }

        /// <summary>
        /// Inputs bound to no control block are left out; a control block counts as subscribed
        /// while all of its inputs are.
        /// </summary>
        protected override void ShowValues()
        {
            SubscribedIEDs = gooseInputs.Where(input => input.SrcCB != Resources.Not_used)
                .GroupBy(input => input.SrcCB)
                .Select(group => new SubscribedIED
                {
                    ControlBlock = group.Key,
                    Inputs = string.Join(", ", group.Select(input => input.Name)),
                    SubscriptionIsOn = group.All(input => input.SubscriptionIsOn),
                    SubscriptionQuality = group.First().SubscriptionQuality
                }).ToList();
            RaisePropertyChanged("SubscribedIEDs");
        }

        #endregion
    }
}
