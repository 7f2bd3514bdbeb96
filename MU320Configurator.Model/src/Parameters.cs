/*
 * Application-wide static state shared by the model classes: the active device connection and
 * driver, selected files, credentials, status flags, and the loaded configuration objects. The
 * helper methods read this shared state to build connection status text and IP address
 * information. They also detect network address changes by comparing a snapshot taken with
 * SetActiveNetworkConfiguration against the current configuration. Nothing here synchronizes
 * access, so the values are whatever the last writer set.
 */
using MU320Configurator.Util;
using System.Collections.Generic;
using MU320DriverBase;
using Components.GOOSE.Model;
using Connections.Base;
using Components.Communication;
using Components.Communication.Util;

namespace MU320Configurator.Model
{
    public static class Parameters
    {
        private const string NO_IP_ADDRESS = "-";

        private static MU320Connections.IMU320Connection communicationConnection = null;
        /// <summary>
        /// Shared connection used by the status helpers below; they check both this object's
        /// IsConnected and the separate IsConnected flag.
        /// </summary>
        public static MU320Connections.IMU320Connection CommunicationConnection
        {
            get
            {
                return Parameters.communicationConnection;
            }
            set
            {
                Parameters.communicationConnection = value;
            }
        }

        #region Active Files
        public static string SelectedICD { get; set; }
        public static string SelectedPartNumber { get; set; }
        #endregion

        public static bool IsSaved = false;

        #region Authentication
        public static string User
        {
            get;
            set;
        }

        public static string Password
        {
            get;
            set;
        }
        #endregion

        public static bool MustSave = false;
        public static bool ProcessRunning = false;
        public static bool IsConnected = false;
        public static decimal? ConfigVersion { get; set; }

        public static IMU320DriverBase ActiveDriver { get; set; }
        public static Configuration ActiveConfiguration { get; set; }
        public static Configuration DefaultConfiguration { get; set; }
        public static Logic ActiveStructuredTextConfiguration { get; set; }

        public static ExternalReference ActiveExternalReferences { get; set; }
        public static Components.Binary.Model.BinaryInputSetting ActiveBinaryInputSetting { get; set; }
        public static GooseInputDefaultState ActiveGooseInputDefaultState { get; set; }

        /// <summary>
        /// Connection status text, with the IED name appended when connected and a name is known.
        /// The IP address is appended whenever the communication protocol is TCP, independent of
        /// IsConnected, e.g. "&lt;Not connected text&gt; - &lt;address&gt;".
        /// </summary>
        public static string ConnectedString
        {
            get
            {
                string retString = "";
                if (IsConnected)
                    retString = Util.Properties.Resources.Device_Connected;
                else
                    retString = Util.Properties.Resources.Not_Connected;

                if (IsConnected && !string.IsNullOrEmpty(EquipmentInfo.IedName))
                    retString += " - " + EquipmentInfo.IedName;

                CommunicationProtocol communicationProtocol = Components.Communication.Objects.Settings.Protocol;
                string ipAddress = Components.Communication.Objects.Settings.IpAddress;
                if (communicationProtocol == CommunicationProtocol.TCP)
                {
                    retString += " - " + ipAddress;
                }

                return retString;
            }
        }

        /// <summary>
        /// Returns the IED name only when the application flag and the live connection both report
        /// connected; any exception while checking yields an empty string.
        /// </summary>
        public static string GetConnectedIedName()
        {
            string ret = string.Empty;
            try
            {
                if (IsConnected && CommunicationConnection != null && CommunicationConnection.IsConnected && !string.IsNullOrEmpty(EquipmentInfo.IedName))
                    ret = EquipmentInfo.IedName;
            }
            catch
            {
                ret = string.Empty;
            }
            return ret;
        }

        /// <summary>
        /// Returns "-" when disconnected, on a serial connection, or if reading the settings
        /// throws; otherwise returns the configured IP address.
        /// </summary>
        public static string GetConnectedIpAddress()
        {
            try
            {
                if (!IsConnected || CommunicationConnection == null || !CommunicationConnection.IsConnected)
                {
                    return NO_IP_ADDRESS;
                }

                return IsSerialConnection()
                    ? NO_IP_ADDRESS
                    : Components.Communication.Objects.Settings.IpAddress;
            }
            catch {}

            return NO_IP_ADDRESS;
        }

        /// <summary>
        /// Ethernet_1 is listed whenever a configuration is loaded. Ethernet_2 is added when the
        /// 12th character of Model (index 11) is "A", or when it is "B" and redundancyType is 0.
        /// Substring requires Model to have at least 12 characters.
        /// </summary>
        public static Dictionary<string, string> GetIpAddressList()
        {
            Dictionary<string, string> retDictionary = new Dictionary<string, string>();
            if (ActiveConfiguration != null)
            {
                retDictionary.Add("Ethernet_1", ActiveConfiguration.IPAddress);
                if (ActiveConfiguration.Model.Substring(11, 1) == "A" || (ActiveConfiguration.Model.Substring(11, 1) == "B" && ActiveConfiguration.PrivateParameters.NetworkRedundancyConfiguration.redundancyType == 0))
                    retDictionary.Add("Ethernet_2", ActiveConfiguration.IPAddress2);
            }
            return retDictionary;
        }

        /// <summary>
        /// Uses an exact type comparison, so only an instance of KermitMU320Connection itself
        /// counts as serial, not a derived type.
        /// </summary>
        public static bool IsSerialConnection()
        {
            return IsConnected &&
                   CommunicationConnection != null &&
                   CommunicationConnection.IsConnected &&
                   CommunicationConnection.GetType() == typeof(MU320Connections.KermitMU320Connection);
        }

        private static Dictionary<string, string> activeNetworkConfiguration;
        /// <summary>
        /// Snapshots both addresses regardless of model, so NetworkConfigurationChanged always
        /// finds both keys. It needs ActiveConfiguration to be set.
        /// </summary>
        public static void SetActiveNetworkConfiguration()
        {
            activeNetworkConfiguration = new Dictionary<string, string>();
            activeNetworkConfiguration.Add("Ethernet_1", ActiveConfiguration.IPAddress);
            activeNetworkConfiguration.Add("Ethernet_2", ActiveConfiguration.IPAddress2);
        }

        /// <summary>
        /// SetActiveNetworkConfiguration must run first, or the snapshot is null and this throws.
        /// ActiveConfiguration must also be loaded, since Ethernet_1 is read from the new list
        /// unconditionally. Ethernet_2 is compared only when the current model lists that port.
        /// </summary>
        public static bool NetworkConfigurationChanged()
        {
            Dictionary<string, string> newNetworkConfiguration = GetIpAddressList();
            if (activeNetworkConfiguration["Ethernet_1"] != newNetworkConfiguration["Ethernet_1"] ||
                (newNetworkConfiguration.ContainsKey("Ethernet_2") && activeNetworkConfiguration["Ethernet_2"] != newNetworkConfiguration["Ethernet_2"]))
                return true;
            return false;
        }
    }
}
