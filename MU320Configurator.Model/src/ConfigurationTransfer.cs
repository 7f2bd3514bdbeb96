/*
 * Static operations against the unit through the connection shared in Parameters. OpenConnection
 * picks an address with GetIpAddress, replaces any open connection with an SSH or serial one and
 * can read the equipment info. ReceiveConfiguration pulls the configuration and saves it as CID,
 * structured-text and external-reference files. SendConfiguration writes those three files to the
 * temporary folder, validates the CID with the driver and sends a packaged file. Each method
 * reports its outcome as an MUResult.
 */
using Components.GOOSE.Model;
using Connections.Base;
using Components.Communication.Util;
using Components.Logic.Model;
using Components.Communication.Objects;
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320DriverBase;
using System;
using System.IO;
using System.Net.Sockets;
using Components.GOOSE.Objects;
using NLog;
using Constants = MU320Configurator.Util.Constants;
using Utility = MU320Configurator.Util.Utility;

namespace MU320Configurator.Model
{
    /// <summary>
    /// Class to communicate with the equipment.
    /// </summary>
    public static class ConfigurationTransfer
    {
        #region Private Fields

        private static Logger logger = LogManager.GetLogger("Model.ConfigurationTransfer");

        #endregion

        #region Public methods

        /// <summary>
        /// Method to open a connection with the equipment.
        /// </summary>
        /// <param name="withInfo">Specify if the equipment info must be retrieved after opening the connection or not.</param>
        /// <returns></returns>
        public static MUResult OpenConnection(bool withInfo = true)
        {
            MUResult result = MUResult.UNDEFINED;

            // The temporary folder is created up front because later transfers write their files
            // there.
            if (!Directory.Exists(Constants.TEMP_PATH))
            {
                Directory.CreateDirectory(Constants.TEMP_PATH);
            }

            CommunicationProtocol protocol = Settings.Protocol;
            // The resolved address is written back to Settings, so the next call starts from the
            // address that was chosen this time.
            string ipAddress = GetIpAddress();
            Settings.IpAddress = ipAddress;
            // A live existing connection is closed before a new one replaces it in Parameters.
            if (Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
            {
                Parameters.CommunicationConnection.Disconnect();
            }

            // A null user becomes an empty string, and the user name is lowercased. The stored
            // password is transformed for login, while the SSH connection also receives the
            // untransformed value.
            string user = Parameters.User != null ? Parameters.User.ToLower() : string.Empty;
            string password = Utility.PasswordTransformation(Parameters.Password);
            if (protocol == CommunicationProtocol.SSH)
            {
                Parameters.CommunicationConnection = new SSHMUConnection(ipAddress, user, password, Parameters.Password);
                result = Parameters.CommunicationConnection.Connect(false);
            }
            else if (protocol == CommunicationProtocol.SERIE)
            {
                // An empty port setting becomes port 0. Speed, DataBits and StopBits go through
                // int/uint.Parse, which throws on non-numeric text, and Parity must be a key of
                // the parity table.
                int port = (!String.IsNullOrEmpty(Settings.Port) ? Convert.ToInt32(Settings.Port) : 0);
                Parameters.CommunicationConnection = new KermitMU320Connection(port, user, password, 
                                                                               uint.Parse(Settings.Speed),
                                                                               int.Parse(Settings.DataBits), 
                                                                               Components.Communication.Util.Constants.Parity[Settings.Parity], 
                                                                               int.Parse(Settings.StopBits));
                result = Parameters.CommunicationConnection.Connect(false);
                Parameters.CommunicationConnection.User = user;
            }

            // IsConnected reflects only the connect step, so it stays true even if the info read
            // below fails.
            Parameters.IsConnected = (result == MUResult.OK);
            if (result == MUResult.OK)
            {
                if (withInfo)
                {
                    result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
                }
            }
            else if (result != MUResult.AUTHENTICATION_ERROR)
            {
                // Every failure except AUTHENTICATION_ERROR is folded into CONNECTION_REFUSED.
                // This includes UNDEFINED, which is left when the protocol matched neither branch.
                result = MUResult.CONNECTION_REFUSED;
            }

            return result;
        }

        /// <summary>
        /// Receives into the given paths. A leftover cfg.tar in the temporary folder is removed
        /// first. The connection then fetches the configuration, and equipment info is read through
        /// the shared Parameters connection rather than the argument. The three files are saved
        /// only if both steps succeeded, and a failed save becomes UNDEFINED.
        /// </summary>
        public static MUResult ReceiveConfiguration(IMU320Connection connection, string cidFilePath, string stFilePath, string extRefFilePath)
        {
            MUResult result = MUResult.UNDEFINED;

            if (connection != null && connection.IsConnected)
            {
                if (File.Exists(Path.Combine(Constants.TEMP_PATH, "cfg.tar")))
                {
                    File.Delete(Path.Combine(Constants.TEMP_PATH, "cfg.tar"));
                }

                result = connection.ReceiveConfiguration();
                if(result == MUResult.OK)
                {
                    result = EquipmentInfo.ReadInfo(Parameters.CommunicationConnection);
                }

                if (result == MUResult.OK)
                {
                    if (!Utility.SaveReceivedConfiguration(cidFilePath, stFilePath, extRefFilePath))
                    {
                        result = MUResult.UNDEFINED;
                    }
                }
            }
            else
            {
                result = MUResult.NOT_CURRENTLY_CONNECTED;
            }

            return result;
        }

        /// <summary>
        /// Method to retrieve the configuration from the equipment.
        /// </summary>
        /// <param name="connection">Connection to the equipment.</param>
        /// <returns></returns>
        public static MUResult ReceiveConfiguration(IMU320Connection connection)
        {
            // Saves into fixed configuration.* names in the temporary folder, the same names
            // SendConfiguration writes.
            string cidFilePath = Path.Combine(Constants.TEMP_PATH, "configuration.cid");
            string stFilePath = Path.Combine(Constants.TEMP_PATH, "configuration.st");
            string extRefFilePath = Path.Combine(Constants.TEMP_PATH, "configuration.extref");

            return ReceiveConfiguration(connection, cidFilePath, stFilePath, extRefFilePath);
        }

        /// <summary>
        /// Method to send a configuration to the equipment.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="driver"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static MUResult SendConfiguration(IMU320Connection connection,
                                                 IMU320DriverBase driver,
                                                 Model.Configuration configuration = null,
                                                 AbstractLogic stConfiguration = null,
                                                 ExternalReference extRef = null)
        {
            MUResult result = MUResult.UNDEFINED;

            if (connection != null && connection.IsConnected)
            {
                string cidFilePath = Path.Combine(Constants.TEMP_PATH, "configuration.cid");
                string stFilePath = Path.Combine(Constants.TEMP_PATH, "configuration.st");
                string extRefFilePath = Path.Combine(Constants.TEMP_PATH, "configuration.extref");
                // The folder is recreated here in case it is missing.
                if (!Directory.Exists(Path.GetDirectoryName(cidFilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cidFilePath));
                }

                // A null argument means the active configuration in Parameters is used instead.
                // The two SaveFile calls differ in their third flag.
                if (configuration == null)
                {
                    Parameters.ActiveConfiguration.SaveFile(cidFilePath, false, true);                    
                }
                else
                {
                    configuration.SaveFile(cidFilePath, false, false);
                }

                // The CID must already be written at this point, because the structured-text and
                // external-reference files each store the MD5 hash of the saved CID file.
                if (stConfiguration == null)
                {
                    Parameters.ActiveStructuredTextConfiguration.Save(stFilePath, Components.Base.Util.Utility.GetMd5Hash(cidFilePath, true));                    
                }
                else
                {
                    stConfiguration.Save(stFilePath, Components.Base.Util.Utility.GetMd5Hash(cidFilePath, true));
                }

                if(extRef == null)
                {
                    Parameters.ActiveExternalReferences.Save(extRefFilePath, Components.Base.Util.Utility.GetMd5Hash(cidFilePath, true), false);
                }
                else
                {
                    extRef.Save(extRefFilePath, Components.Base.Util.Utility.GetMd5Hash(cidFilePath, true), true);
                }

                // This check comes after the three files are written, so a null driver still
                // leaves them in the temporary folder.
                if (driver == null)
                {
                    return MUResult.SCHEMA_LOCATION_ISSUE;
                }

                // The part number for validation is the selected one when the active configuration
                // is sent, otherwise the passed configuration's Model.
                if (driver.ValidateFile(cidFilePath, configuration == null ? Parameters.SelectedPartNumber : configuration.Model))
                {
                    string fileToSend = Utility.LoadConfigurationToSend(cidFilePath, stFilePath, extRefFilePath);
                    // An empty package path leaves result as UNDEFINED. Otherwise the package is
                    // deleted after sending, whatever the result.
                    if (!string.IsNullOrEmpty(fileToSend))
                    {
                        result = connection.SendConfiguration(fileToSend);
                        File.Delete(fileToSend);
                    }
                }
                else
                {
                    result = MUResult.CONFIGURATION_NOT_VALID;
                }

            }
            else
            {
                result = MUResult.NOT_CURRENTLY_CONNECTED;
            }

            return result;
        }

        /// <summary>
        /// Keeps the saved address when it is among the unit's known addresses. Otherwise it probes
        /// Ethernet_1, then Ethernet_2 if that key exists. It falls back to the saved address when
        /// the list is empty or nothing answers. For example, with the saved address absent from
        /// the list and Ethernet_1 silent, Ethernet_2 is probed next. Each probe can wait up to the
        /// 10000 timeout, so the fallback may cost two timeouts.
        /// </summary>
        public static string GetIpAddress()
        {
            string ipAddress = Settings.IpAddress;
            var ipAddressesList = Parameters.GetIpAddressList();
            if(ipAddressesList.Count > 0)
            {
                if (ipAddressesList.ContainsValue(ipAddress))
                {
                    return ipAddress;
                }
                else if (IsIPAddressAlive(ipAddressesList["Ethernet_1"]))
                {
                    return ipAddressesList["Ethernet_1"];
                }
                else if (ipAddressesList.ContainsKey("Ethernet_2"))
                {
                    if (IsIPAddressAlive(ipAddressesList["Ethernet_2"]))
                    {
                        return ipAddressesList["Ethernet_2"];
                    }
                }
            }

            return ipAddress;
        }

        /// <summary>
        /// Used for the liveness check only: a throwaway SSH connection with empty credentials asks
        /// whether the unit responds within the 10000 timeout.
        /// </summary>
        private static bool IsIPAddressAlive(string address)
        {
            IMU320Connection connection = new SSHMUConnection(address, string.Empty, string.Empty, null);
            return connection.IsEquipmentAlive(10000);
        }

        #endregion
    }
}
