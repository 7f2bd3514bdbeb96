/*
 * Adds the MU320 operations to a Telnet-plus-FTP link. Device commands go through the Telnet
 * RunCommand, whose WaitFor text is set before each command, and the archive moves through
 * ReceiveFile and SendFile. Reachability is checked with an ICMP ping.
 */
using Connections.Base;
using Connections.TelnetFPT;
using MU320Configurator.Util;
using NLog;
using System;

namespace MU320Configurator.MU320Connections
{
    public class TelnetFTPMU320Connection : TelnetFTPConnection, IMU320Connection
    {
        /// <summary>
        /// Hides the base logger and files this class's messages under a fixed name.
        /// </summary>
        private static new Logger logger = LogManager.GetLogger("MU320Connections.TelnetFTPMU320Connection");

        /// <summary>
        /// The port defaults to 23 and the timeout to 500; an empty string fills the base's fourth
        /// argument.
        /// </summary>
        public TelnetFTPMU320Connection(string host, string user, string password, int port = 23, int timeout = 500)
            : base(host, user, password, string.Empty, port, timeout)
        {

        }

        public MUResult ReceiveConfiguration()
        {
            try
            {
                if (IsConnected)
                {
                    // Splitting 'sudo downloadconfig' at spaces and taking the second word makes
                    // WaitFor 'downloadconfig exit'.
                    WaitFor = $"{"sudo downloadconfig".Split(' ')[1]} exit";

                    string errorMessage = string.Empty;
                    Result result = RunCommand("sudo downloadconfig", ref errorMessage);
                    if (result != Result.Success)
                    {
                        string message = string.Format("Unable to receive configuration. Error: '{0}'", errorMessage);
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
            }

            // Unlike the SSH and Kermit variants, every caught exception ends as Fail, whatever
            // the connection state.
            return MUResult.Fail;
        }

        public MUResult SendConfiguration(string fileName)
        {
            try
            {
                if (IsConnected)
                {
                    string[] parts = "cfg.tar".Split('.');
                    string firstPart = parts[0];
                    // The remote name is 'cfg' plus the local time as _ddMMyyyy_HHmmss plus
                    // '.tar', and it is reused for updateconfig.
                    string lastPart = $"{firstPart}{DateTime.Now.ToString("_ddMMyyyy_HHmmss")}.tar";
                    // The '{0}' is literal text here, not a format item; the second word of the
                    // split is 'updateconfig', so WaitFor becomes 'updateconfig exit'. It is set
                    // before the upload and stays in place for the command.
                    WaitFor = $"{"sudo updateconfig {0}".Split(' ')[1]} exit";
                    Result result = SendFile(lastPart, fileName);
                    if (result != Result.Success)
                    {
                        string message = $"Error uploading file";
                        logger.Error(message);
                        return result;
                    }

                    string errorMessage = string.Empty;
                    result = RunCommand($"sudo updateconfig {lastPart}", ref errorMessage);
                    // A failing update is logged, yet its result is still returned.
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
            }
            return MUResult.Fail;
        }

        public bool IsEquipmentAlive(int timeout = 60000)
        {
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            // Pings Host with the timeout in milliseconds; exceptions from Ping.Send are not
            // caught and reach the caller.
            return ping.Send(this.Host, timeout).Status == System.Net.NetworkInformation.IPStatus.Success;
        }
    }
}
