/*
 * Gives the SSH link the MU320 operations. Configuration archives move through the base
 * RunCommand, ReceiveFile and SendFile, each guarded by IsConnected. Reachability is checked with
 * an ICMP ping rather than over the session. A download runs the device's downloadconfig before
 * fetching cfg.tar, and an upload sends a time-stamped archive before naming it to updateconfig.
 */
using Connections.Base;
using Connections.SSH;
using MU320Configurator.Util;
using NLog;
using System;
using System.IO;

namespace MU320Configurator.MU320Connections
{
    public class SSHMUConnection : SSHConnection, IMU320Connection
    {
        /// <summary>
        /// Logs under a fixed name, not under the type's full name.
        /// </summary>
        private static readonly Logger logger = LogManager.GetLogger("MUConnections.SSHMUConnection");

        /// <summary>
        /// All four values go straight to the SSH base, including the optional failover password.
        /// </summary>
        public SSHMUConnection(string host, string user, string password, string failoverPassword = null)
            : base(host, user, password, failoverPassword)
        {

        }

        public MUResult ReceiveConfiguration()
        {
            try
            {
                if (IsConnected)
                {
                    string errorMessage = string.Empty;

                    // The archive is fetched only after the device command reports success;
                    // otherwise the command's result is returned and its error text logged.
                    Result result = RunCommand("sudo downloadconfig", ref errorMessage);
                    if (result != Result.Success)
                    {
                        string message = $"Unable to receive configuration. Error: '{errorMessage}'";
                        logger.Error(message);
                        return result;
                    }
                    result = ReceiveFile("cfg.tar", System.IO.Path.Combine(Constants.TEMP_PATH, "cfg.tar"));

                    return result;
                }
                else
                {
                    return MUResult.NotConnected;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error downloading file", ex);
                // Returns Fail if the session is still up after the exception, NotConnected if it
                // has dropped.
                return IsConnected ? MUResult.Fail : MUResult.NotConnected;
            }
        }

        public MUResult SendConfiguration(string fileName)
        {
            try
            {
                if (IsConnected)
                {
                    string[] parts = "cfg.tar".Split('.');
                    string firstPart = parts[0];
                    // Splitting 'cfg.tar' at '.' gives 'cfg', so the remote file is 'cfg' plus the
                    // local time as _ddMMyyyy_HHmmss plus '.tar'. That same name is then passed to
                    // updateconfig.
                    string lastPart = $"{firstPart}{DateTime.Now.ToString("_ddMMyyyy_HHmmss")}.tar";
                    Result result = SendFile(lastPart, fileName);
                    if (result != Result.Success)
                    {
                        string message = $"Error uploading file";
                        logger.Error(message);
                        return result;
                    }
                    string errorMessage = string.Empty;
                    // A failing update is logged, yet its result is still returned.
                    result = RunCommand($"sudo updateconfig {lastPart}", ref errorMessage);
                    if (result != Result.Success)
                    {
                        string message = $"Error uploading file: '{errorMessage}'";
                        logger.Error(message);
                    }
                    return result;
                }
                else
                {
                    return MUResult.NotConnected;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error uploading file", ex);
                return IsConnected ? MUResult.Fail : MUResult.NotConnected;
            }
        }

        public bool IsEquipmentAlive(int timeout = 60000)
        {
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            // Pings Host with the timeout in milliseconds, and only an IPStatus of Success counts.
            // Exceptions from Ping.Send are not caught and reach the caller.
            return ping.Send(this.Host, timeout).Status == System.Net.NetworkInformation.IPStatus.Success;
        }
    }
}
