/*
 * Extends a Telnet connection so the session is opened and closed through the base Telnet logic,
 * while file transfers run over separate FTP sessions built from the same host, user and password.
 * Connect and Disconnect record state in the overridden IsConnected property and turn exceptions
 * into a logged FAILURE result. SendFile and ReceiveFile each open, log in, transfer and close
 * their own FTP connection without checking IsConnected, and report errors by logging and
 * returning FAILURE rather than throwing.
 */
namespace Connections.TelnetFPT
{
    using System;
    using System.IO;
    using Connections.Base;
    using FtpLib;
    using NLog;

    public class TelnetFTPConnection : Telnet.TelnetConnection
    {
        private static Logger logger = LogManager.GetLogger("Connections.TelnetFTPConnection");

        #region constructors

        public TelnetFTPConnection(string host, string user, string password, string waitFor, int port = 23, int timeout = 500)
            : base(host, user, password, waitFor, port, timeout)
        { }
        #endregion constructors

        public override bool IsConnected { get; set; }

        public override Result Connect(bool failover = false)
        {
            var result = Result.SUCCESS;

            try
            {
                result = base.Connect();

                // IsConnected becomes true only when the base returns SUCCESS; if the base throws,
                // it keeps its previous value.
                this.IsConnected = (result == Result.SUCCESS);
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Error connecting to {0} via {1}", this.Host, "FTP"), ex);
                result = Result.FAILURE;
            }

            return result;
        }

        public override Result Disconnect()
        {
            try
            {
                base.Disconnect();

                // Only reached when the base disconnect did not throw, so after a failed
                // disconnect IsConnected keeps its earlier value.
                this.IsConnected = false;
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Error disconnecting from {0}", "FTP"), ex);
                return Result.FAILURE;
            }

            return Result.SUCCESS;
        }

        public override Result SendFile(string remoteFilePath, string localFilePath)
        {
            // Each transfer gets a fresh FTP connection, reusing the Telnet credentials.
            var ftp = new FtpConnection(this.Host, this.User, this.Password);

            try
            {
                ftp.Open();
                ftp.Login();
                ftp.PutFile(localFilePath, remoteFilePath);
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Error sending file {0} via {1}", localFilePath, "FTP"), ex);
                return Result.FAILURE;
            }
            finally
            {
                // Runs on success and on failure alike, including when Open or Login threw.
                ftp.Close();
            }

            return Result.SUCCESS;
        }

        public override Result ReceiveFile(string remoteFilePath, string localFilePath)
        {
            var ftp = new FtpConnection(this.Host, this.User, this.Password);

            try
            {
                ftp.Open();
                ftp.Login();
                // Any existing local copy is removed first, so a failed or missing download leaves
                // no stale file behind.
                if (File.Exists(localFilePath))
                {
                    File.Delete(localFilePath);
                }

                var localDirectory = Path.GetDirectoryName(localFilePath);
                // For a bare name such as "out.txt" the directory is empty, so nothing is created
                // and the file lands in the working directory.
                if (!string.IsNullOrEmpty(localDirectory) && !Directory.Exists(localDirectory))
                {
                    Directory.CreateDirectory(localDirectory);
                }

                if (ftp.FileExists(remoteFilePath))
                {
                    ftp.GetFile(remoteFilePath, localFilePath, false);
                }
                else
                {
                    // Routes a missing remote file through the catch, so it is logged and returns
                    // FAILURE like any other error.
                    throw new Exception("Remote file not found");
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Error receiving file {0} via {1}", remoteFilePath, "FTP"), ex);
                return Result.FAILURE;
            }
            finally
            {
                ftp.Close();
            }

            return Result.SUCCESS;
        }
    }
}
