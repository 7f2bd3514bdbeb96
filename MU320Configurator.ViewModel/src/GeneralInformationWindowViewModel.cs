/*
 * Reads the device information once through the active communication connection and exposes each
 * field of the shared EquipmentInfo as a read-only property. ReadValues runs the read, ShowValues
 * makes the view refresh, and ReadErrorMessage supplies the text used when the read fails. Because
 * the properties only forward EquipmentInfo's fields, they show whatever the last read stored
 * there.
 */
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the general information window: the device's identity, network ports and
    /// boards from "muget info", read when the window opens.
    /// </summary>
    public class GeneralInformationWindowViewModel : MonitoringViewModelBase
    {
        #region Properties

        public string IedName { get { return EquipmentInfo.IedName; } }
        public string Cortec { get { return EquipmentInfo.Cortec; } }
        public string Serial { get { return EquipmentInfo.Serial; } }
        public string FwRev { get { return EquipmentInfo.FwRev; } }
        /// <summary>
        /// The hardware revision is shown only when a Cortec was read. With a null or empty Cortec
        /// this field stays blank, even if HwRev holds a value.
        /// </summary>
        public string HwRev { get { return string.IsNullOrEmpty(EquipmentInfo.Cortec) ? string.Empty : EquipmentInfo.HwRev; } }
        public string CfgVer { get { return EquipmentInfo.CfgVer; } }
        public string Eth0_MacAddress { get { return EquipmentInfo.Eth0_MacAddress; } }
        public string Eth0_IP { get { return EquipmentInfo.Eth0_IP; } }
        public string Eth0_Mask { get { return EquipmentInfo.Eth0_Mask; } }
        public string Eth0_Gateway { get { return EquipmentInfo.Eth0_Gateway; } }
        public string Eth1_MacAddress { get { return EquipmentInfo.Eth1_MacAddress; } }
        public string Eth1_IP { get { return EquipmentInfo.Eth1_IP; } }
        public string Eth1_Mask { get { return EquipmentInfo.Eth1_Mask; } }
        public string Eth1_Gateway { get { return EquipmentInfo.Eth1_Gateway; } }
        public string Backplane { get { return EquipmentInfo.Backplane; } }
        public string SlotA { get { return EquipmentInfo.SlotA; } }
        public string SlotB { get { return EquipmentInfo.SlotB; } }
        public string SlotC { get { return EquipmentInfo.SlotC; } }
        public string SlotD { get { return EquipmentInfo.SlotD; } }
        public string SlotE { get { return EquipmentInfo.SlotE; } }
        public string SlotF { get { return EquipmentInfo.SlotF; } }
        public string SlotG { get { return EquipmentInfo.SlotG; } }
        public string SlotH { get { return EquipmentInfo.SlotH; } }

        #endregion

        #region Constructor

        public GeneralInformationWindowViewModel() : base(false)
        {
        }

        #endregion

        #region Methods

        protected override MUResult ReadValues()
        {
            // Returns the MUResult of the read. The properties above show EquipmentInfo's fields
            // as this read leaves them.
            return EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
        }

        protected override void ShowValues()
        {
            // An empty property name raises change notification for every property at once. The
            // view then rereads all the fields above without a separate notification for each one.
            RaisePropertyChanged(string.Empty);
        }

        protected override string ReadErrorMessage
        {
            get { return Resources.Unable_to_read_info_from_device; }
        }

        #endregion
    }
}
