/*
 * Serial implementation of IConnection built on CLibKermit. Connect throws away any previous
 * CLibKermit instance and opens a new one with the line settings from the constructor. Every other
 * operation first checks IsConnected and, when no instance is open, returns SessCloseExc.
 * RunCommand turns exit code 0 into OK and any other code into Failed. The ref overload of
 * RunCommand and FileExists both go through RunCommand, so every command shares its logging and
 * its result mapping. The kermit field is the only mutable state, and Disconnect disposes it and
 * sets it back to null.
 */
using Connections.Base;
using NLog;
using System;
using System.IO;

namespace Connections.Kermit
{
    /// <summary>
    /// Serial connection through the Kermit wrapper (CLibKermit): commands run on the unit's Kermit
    /// server, files go with Kermit SEND and GET.
    /// </summary>
    public class KermitConnection : IConnection
    {
        /// <summary>
        /// One static logger serves every instance.
        /// </summary>
        protected static Logger logger = LogManager.GetLogger("Connections.KermitConnection");

        /// <summary>
        /// The port and line settings are fixed at construction and passed unchanged to
        /// CLibKermit.Open on each Connect.
        /// </summary>
        protected readonly int port;
        protected readonly uint baud;
        protected readonly int dataBits;
        protected readonly int parity;
        protected readonly int stopBits;
        /// <summary>
        /// Null while disconnected; IsConnected also asks the instance itself, so a line that drops
        /// reads as disconnected.
        /// </summary>
        private CLibKermit kermit;

        public KermitConnection(int port, string user, string password, uint baud, int dataBits, int parity, int stopBits)
        {
            this.port = port;
            this.User = user;
            this.Password = password;
            this.baud = baud;
            this.dataBits = dataBits;
            this.parity = parity;
            this.stopBits = stopBits;
        }

        public string User { get; set; }

        protected string Password { get; set; }

        public bool IsConnected
        {
            get { return kermit != null && kermit.IsConnected(); }
        }

        /// <summary>
        /// Opens COM&lt;port&gt; with the line settings. The failover flag has no meaning on a
        /// serial link.
        /// </summary>
        public virtual Result Connect(bool failover = false)
        {
            // Disposes any instance still open, so calling Connect again reopens the port instead
            // of leaving the old instance behind.
            Disconnect();
            kermit = new CLibKermit();
            if (kermit.Open(port, baud, dataBits, parity, stopBits))
                return Result.OK;

            logger.Error(String.Format("Error connecting to COM{0} via {1}", port, "Kermit"));
            // Clears the instance that failed to open, so IsConnected stays false and the next
            // Connect starts fresh.
            Disconnect();
            return Result.Failed;
        }

        public Result Disconnect()
        {
            if (kermit != null)
            {
                kermit.Dispose();
                kermit = null;
            }
            return Result.OK;
        }

        public RunCommandInfo RunCommand(string command)
        {
            RunCommandInfo info = new RunCommandInfo(command, ProtocolType.Kermit);
            if (!IsConnected)
            {
                info.Result = Result.SessCloseExc;
                logger.Error(info.LogMessage);
                return info;
            }

            string output;
            // ReturnCode is set on failure as well, so LogMessage can report it.
            info.ReturnCode = kermit.RemoteCommand(command, out output);
            if (info.ReturnCode == 0)
            {
                info.StdOut = output;
                info.Result = Result.OK;
            }
            else
            {
                // Result keeps the Failed value that the RunCommandInfo constructor set.
                info.StdErr = output;
                logger.Error(info.LogMessage);
            }
            return info;
        }

        public Result RunCommand(string command, ref string result)
        {
            RunCommandInfo info = RunCommand(command);
            result = info.Result == Result.OK ? info.StdOut : info.StdErr;
            return info.Result;
        }

        public Result SendFile(string remoteFilePath, string localFilePath)
        {
            if (!IsConnected)
                return Result.SessCloseExc;
            // CLibKermit.SendFile takes the local path first, the reverse of this method's
            // parameters.
            if (kermit.SendFile(localFilePath, remoteFilePath))
                return Result.OK;

            logger.Error(String.Format("Error sending file {0} via {1}", localFilePath, "Kermit"));
            return Result.Failed;
        }

        public Result ReceiveFile(string remoteFilePath, string localFilePath)
        {
            if (!IsConnected)
                return Result.SessCloseExc;
            // Deletes any earlier copy at the target before the GET, then creates the folder of
            // the fully resolved path, so a relative path works too.
            if (File.Exists(localFilePath))
                File.Delete(localFilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFilePath)));
            if (kermit.GetFile(remoteFilePath, localFilePath))
                return Result.OK;

            logger.Error(String.Format("Error receiving file {0} via {1}", remoteFilePath, "Kermit"));
            return Result.Failed;
        }

        public bool FileExists(string remoteFilePath)
        {
            string response = string.Empty;
            // Wraps the path in single quotes and turns each embedded quote into '\''; for example
            // a'b becomes 'a'\''b', and null becomes ''.
            string quotedPath = "'" + (remoteFilePath ?? string.Empty).Replace("'", "'\\''") + "'";
            RunCommand(String.Format("test -e {0} && echo OK", quotedPath), ref response);
            // When the test fails, echo does not run and the exit code is non-zero, so response
            // holds StdErr. When the link is closed, StdErr is empty and the result is false.
            return response.StartsWith("OK");
        }
    }
}
