using System.Collections.Generic;
using System.Linq;
using IEC61850.SCL;

namespace Components.Communication.Model
{
    /// <summary>
    /// IP settings of the Ethernet ports. Port n is the access point "Ethernet_n" of the n-th
    /// subnetwork of the SCL, with its IP, IP-SUBNET and IP-GATEWAY address entries.
    /// </summary>
    public class Communication
    {
        private static readonly string[] IP_TYPES = { "IP", "IP-SUBNET", "IP-GATEWAY" };

        #region Properties

        public string IpEthernet { get; set; }
        public string NetworkMask { get; set; }
        public string IpGateway { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the settings of port index + 1; empty for what the SCL lacks.
        /// </summary>
        public void LoadEthernet(OpenSCL.Object sclObject, int index)
        {
            tAddress address = GetAddress(sclObject, index);

            IpEthernet = GetValue(address, IP_TYPES[0]);
            NetworkMask = GetValue(address, IP_TYPES[1]);
            IpGateway = GetValue(address, IP_TYPES[2]);
        }

        /// <summary>
        /// Copies the IP address, mask and gateway of each Ethernet port of source into the same
        /// port of target. Ports that one of them lacks are left out.
        /// </summary>
        public static void SaveNewEthernet(OpenSCL.Object source, OpenSCL.Object target)
        {
            int count = source.Configuration.Communication != null && source.Configuration.Communication.SubNetwork != null
                ? source.Configuration.Communication.SubNetwork.Length : 0;

            for (int index = 0; index < count; index++)
            {
                tAddress from = GetAddress(source, index);
                tAddress to = GetAddress(target, index);
                if (from == null || to == null)
                    continue;

                foreach (string type in IP_TYPES)
                {
                    tP value = from.P != null ? from.P.FirstOrDefault(o => o.type == type) : null;
                    if (value != null)
                        SetValue(to, type, value.Value);
                }
            }
        }

        /// <summary>
        /// Writes IpEthernet, NetworkMask and IpGateway as the settings of port index + 1. False
        /// when the SCL lacks the port.
        /// </summary>
        public bool SaveEthernet(OpenSCL.Object sclObject, int index)
        {
            tAddress address = GetAddress(sclObject, index);
            if (address == null)
                return false;

            SetValue(address, IP_TYPES[0], IpEthernet);
            SetValue(address, IP_TYPES[1], NetworkMask);
            SetValue(address, IP_TYPES[2], IpGateway);
            return true;
        }

        #endregion

        #region Private methods

        private static tAddress GetAddress(OpenSCL.Object sclObject, int index)
        {
            tCommunication communication = sclObject.Configuration.Communication;
            if (communication == null || communication.SubNetwork == null || index < 0 || index >= communication.SubNetwork.Length)
                return null;

            tSubNetwork subNetwork = communication.SubNetwork[index];
            tConnectedAP connectedAP = subNetwork.ConnectedAP != null
                ? subNetwork.ConnectedAP.FirstOrDefault(o => o.apName == string.Format("Ethernet_{0}", index + 1))
                : null;

            return connectedAP != null ? connectedAP.Address : null;
        }

        private static void SetValue(tAddress address, string type, string value)
        {
            tP p = address.P != null ? address.P.FirstOrDefault(o => o.type == type) : null;
            if (p != null)
            {
                p.Value = value;
                return;
            }

            List<tP> list = address.P != null ? address.P.ToList() : new List<tP>();
            list.Add(new tP { type = type, Value = value });
            address.P = list.ToArray();
        }

        private static string GetValue(tAddress address, string type)
        {
            tP p = address != null && address.P != null ? address.P.FirstOrDefault(o => o.type == type) : null;
            return p != null ? p.Value : string.Empty;
        }

        #endregion
    }
}
