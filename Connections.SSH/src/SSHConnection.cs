/*
 * Exposes an SSH host through IConnection, with one SshExec channel for remote commands and one
 * Scp channel for file transfers, both opened by Connect using a password chosen by a short probe
 * session. Every public operation except FileExists and the event handlers holds LockMutex while
 * it runs, so calls from different threads run one at a time. An operation that finds its channel
 * closed, or gets a "session is down" JSchException, calls Disconnect and returns SessCloseExc,
 * leaving reconnection to the caller. Scp transfer callbacks update FileSize and
 * FileSizeTransferred and raise OnTransferProgress.
 */
using Connections.Base;
using NLog;
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Tamir.SharpSsh;
using Tamir.SharpSsh.jsch;

namespace Connections.SSH
{
    public class SSHConnection : IConnection
    {
        public event EventHandler OnTransferProgress;

        private static Logger logger = LogManager.GetLogger("Connections.SSHConnection");

        /// <summary>
        /// A Mutex is owned by the thread that waits on it and can be entered again by that thread,
        /// which lets methods already holding it call Disconnect; each WaitOne must be matched by
        /// ReleaseMutex on the same thread.
        /// </summary>
        private Mutex LockMutex = new Mutex();

        private SshExec execConnection;
        private SshTransferProtocolBase transferConnection;

        /// <summary>
        /// Set true at the end of a successful Connect and false by Disconnect; it is only one part
        /// of IsConnected.
        /// </summary>
        private bool isConnected;

        private string Password { get; set; }
        private string FailoverPassword { get; set; }

        /// <summary>
        /// Both counters are reset to 0 before each transfer and then filled in by the Scp
        /// callbacks below.
        /// </summary>
        public int FileSize { get; set; }
        public int FileSizeTransferred { get; set; }

        public SSHConnection(string host, string user, string password, string failoverPassword = null)
        {
            this.Host = host;
            this.User = user;
            this.Password = password;
            this.FailoverPassword = failoverPassword;
        }

        public string User { get; set; }
        public string Host { get; set; }

        /// <summary>
        /// True only when both channels exist, both report connected and the flag is set; the
        /// setter writes only the flag.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return (execConnection != null && execConnection.Connected
                    && transferConnection != null && transferConnection.Connected
                    && isConnected);
            }

            set { isConnected = value; }
        }

        /// <summary>
        /// Opens a separate session on port 22 only to learn which password authenticates, then
        /// closes it; FailoverUserInfo's retry count then decides the answer, e.g. success on the
        /// second attempt leaves it at 2, so the failover password is returned. A failed login
        /// surfaces as an exception for Connect's catch blocks.
        /// </summary>
        public string GetConnectionPassword()
        {
            JSch ssh = new JSch();
            Session session = ssh.getSession(User, Host, 22);

            FailoverUserInfo ssui = new FailoverUserInfo(Password, FailoverPassword);
            session.setUserInfo(ssui);

            Hashtable config = new Hashtable();
            // Accepts an unknown host key without prompting, so the declining promptYesNo does not
            // stop the probe.
            config.Add("StrictHostKeyChecking", "no");
            session.setConfig(config);

            try
            {
                session.connect();
            }

            finally
            {
                if (session.isConnected())
                    session.disconnect();
            }

            return ssui.getPassword();
        }

        public Result Connect(bool failover = false)
        {
            Result result = Result.OK;
            LockMutex.WaitOne();
            try
            {
                string pass = GetConnectionPassword();
                // Both channels use the single password returned by the probe.
                execConnection = new SshExec(Host, User, pass);
                transferConnection = new Scp(Host, User, pass);

                execConnection.Connect();
                transferConnection.Connect();

                // Handlers are attached to the Scp object created by this call, so a reconnect
                // subscribes them on the new object.
                transferConnection.OnTransferStart += OnTransferStartEvent;
                transferConnection.OnTransferProgress += OnTransferProgressEvent;
                transferConnection.OnTransferEnd += OnTransferEndEvent;

                IsConnected = true;
            }
            catch (JSchException ex)
            {
                // A case-insensitive "auth fail" message, including one thrown by the probe
                // session, maps to AuthFailed so callers can tell bad credentials from other
                // errors.
                if (ex.Message.ToLower() == "auth fail")
                {
                    logger.ErrorException(String.Format("Error connecting to {0} via {1} [Authentication fail]", Host, "SSH"), ex);
                    result = Result.AuthFailed;
                }
                else
                {
                    logger.ErrorException(String.Format("Error connecting to {0} via {1}", Host, "SSH"), ex);
                    result = Result.Failed;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(String.Format("Error connecting to {0} via {1}", Host, "SSH"), ex);
                result = Result.Failed;
            }
            finally
            {
                LockMutex.ReleaseMutex();
            }
            return result;
        }

        /// <summary>
        /// Also called from inside other methods while they hold the mutex, which works because the
        /// mutex is re-entrant for its owning thread.
        /// </summary>
        public Result Disconnect()
        {
            Result result = Result.OK;

            LockMutex.WaitOne();
            try
            {
                if (execConnection != null)
                {
                    execConnection.Close();
                    execConnection = null;
                }

                if (transferConnection != null)
                {
                    transferConnection.Close();
                    transferConnection = null;
                }

                IsConnected = false;
            }
            catch (Exception ex)
            {
                logger.ErrorException(String.Format("Error disconnecting from {0}", "SSH"), ex);
                result = Result.Failed;
            }
            finally
            {
                LockMutex.ReleaseMutex();
            }
            return result;
        }

        /// <summary>
        /// Fills a RunCommandInfo with the exit code, standard output and standard error; a nonzero
        /// exit code gives Failed. The early return still passes through finally, so the mutex is
        /// released.
        /// </summary>
        public RunCommandInfo RunCommand(string command)
        {
            RunCommandInfo runCommandInfo = new RunCommandInfo(command, ProtocolType.SSH);
            LockMutex.WaitOne();
            try
            {
                if (execConnection != null && execConnection.Connected)
                {
                    runCommandInfo.ReturnCode = execConnection.RunCommand(command, ref runCommandInfo.StdOut, ref runCommandInfo.StdErr);
                    if (runCommandInfo.ReturnCode != 0)
                    {
                        runCommandInfo.Result = Result.Failed;
                        logger.Error(runCommandInfo.LogMessage);
                        return runCommandInfo;
                    }
                    runCommandInfo.Result = Result.OK;
                }
                else
                {
                    // A missing or closed exec channel tears down both channels so IsConnected
                    // reports false and the caller sees SessCloseExc.
                    Disconnect();
                    runCommandInfo.Result = Result.SessCloseExc;
                    logger.Error(runCommandInfo.LogMessage);
                }
            }
            catch (JSchException ex)
            {
                // Only JSchException is caught here; other exceptions leave the method after
                // finally releases the mutex.
                if (ex.Message.ToLower() == "session is down")
                {
                    Disconnect();
                    runCommandInfo.Result = Result.SessCloseExc;
                }
                else
                    runCommandInfo.Result = Result.Failed;
                logger.ErrorException(runCommandInfo.LogMessage, ex);
            }
            finally
            {
                LockMutex.ReleaseMutex();
            }
            return runCommandInfo;
        }

        /// <summary>
        /// Returns standard output on OK and standard error otherwise, e.g. a command exiting with
        /// code 1 yields its StdErr text.
        /// </summary>
        public Result RunCommand(string command, ref string result)
        {
            RunCommandInfo runCommandInfo = RunCommand(command);
            result = runCommandInfo.Result == Result.OK ? runCommandInfo.StdOut : runCommandInfo.StdErr;
            return runCommandInfo.Result;
        }

        /// <summary>
        /// Uploads localFilePath to remoteFilePath over the Scp channel, mapping errors the same
        /// way as ReceiveFile.
        /// </summary>
        public Result SendFile(string remoteFilePath, string localFilePath)
        {
            string msg = String.Format("Error sending file {0} via {1}", localFilePath, "SSH");
            Result result = Result.OK;

            LockMutex.WaitOne();
            try
            {
                if (transferConnection != null && transferConnection.Connected)
                {
                    FileSize = 0;
                    FileSizeTransferred = 0;
                    transferConnection.Put(localFilePath, remoteFilePath);
                }
                else
                {
                    Disconnect();
                    result = Result.SessCloseExc;
                }
            }
            catch (JSchException ex)
            {
                if (ex.Message.ToLower() == "session is down")
                {
                    Disconnect();
                    result = Result.SessCloseExc;
                }
                else
                {
                    logger.ErrorException(msg, ex);
                    result = Result.Failed;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(msg, ex);
                result = Result.Failed;
            }
            finally
            {
                LockMutex.ReleaseMutex();
            }
            return result;
        }

        /// <summary>
        /// Removes any existing local file and creates its parent directory before downloading, so
        /// the file is always written fresh.
        /// </summary>
        public Result ReceiveFile(string remoteFilePath, string localFilePath)
        {
            string msg = String.Format("Error receiving file {0} via {1}", remoteFilePath, "SSH");
            Result result = Result.OK;

            LockMutex.WaitOne();
            try
            {
                if (transferConnection != null && transferConnection.Connected)
                {
                    if (File.Exists(localFilePath))
                        File.Delete(localFilePath);
                    if (!Directory.Exists(Path.GetDirectoryName(localFilePath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));

                    FileSize = 0;
                    FileSizeTransferred = 0;
                    transferConnection.Get(remoteFilePath, localFilePath);
                }
                else
                {
                    Disconnect();
                    result = Result.SessCloseExc;
                }
            }
            catch (JSchException ex)
            {
                if (ex.Message.ToLower() == "session is down")
                {
                    Disconnect();
                    result = Result.SessCloseExc;
                }
                else
                {
                    logger.ErrorException(msg, ex);
                    result = Result.Failed;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(msg, ex);
                result = Result.Failed;
            }
            finally
            {
                LockMutex.ReleaseMutex();
            }
            return result;
        }

        /// <summary>
        /// Forwards a cancel request to the Scp channel; it must acquire LockMutex like the other
        /// operations.
        /// </summary>
        public Result CancelFileTransfer()
        {
            string msg = String.Format("Error cancelling file transfer via {0}", "SSH");
            Result result = Result.OK;

            LockMutex.WaitOne();
            try
            {
                if (transferConnection != null && transferConnection.Connected)
                {
                    transferConnection.Cancel();
                }
                else
                {
                    Disconnect();
                    result = Result.SessCloseExc;
                }
            }
            catch (JSchException ex)
            {
                if (ex.Message.ToLower() == "session is down")
                {
                    Disconnect();
                    result = Result.SessCloseExc;
                }
                else
                {
                    logger.ErrorException(msg, ex);
                    result = Result.Failed;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(msg, ex);
                result = Result.Failed;
            }
            finally
            {
                LockMutex.ReleaseMutex();
            }
            return result;
        }

        /// <summary>
        /// Wraps the path in single quotes and replaces each inner quote with '\'' so the shell
        /// treats it literally, e.g. it's becomes 'it'\''s'; a null path becomes ''. An absent file
        /// makes test exit nonzero, so the response is standard error and the check is false.
        /// </summary>
        public bool FileExists(string remoteFilePath)
        {
            string response = string.Empty;
            string quotedPath = "'" + (remoteFilePath ?? string.Empty).Replace("'", "'\\''") + "'";
            RunCommand(String.Format("test -e {0} && echo OK", quotedPath), ref response);
            return response.StartsWith("OK");
        }

        /// <summary>
        /// Records total and transferred bytes, then notifies subscribers with null EventArgs; they
        /// read the sizes from the sender.
        /// </summary>
        public void OnTransferStartEvent(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            FileSize = totalBytes;
            FileSizeTransferred = transferredBytes;

            if (OnTransferProgress != null)
                OnTransferProgress(this, null);
        }

        /// <summary>
        /// Only the transferred count changes during progress; FileSize keeps the total from the
        /// start event.
        /// </summary>
        public void OnTransferProgressEvent(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            FileSizeTransferred = transferredBytes;

            if (OnTransferProgress != null)
                OnTransferProgress(this, null);
        }

        /// <summary>
        /// Reports the final byte count through the same OnTransferProgress event, as there is no
        /// separate end event.
        /// </summary>
        public void OnTransferEndEvent(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            FileSizeTransferred = transferredBytes;

            if (OnTransferProgress != null)
                OnTransferProgress(this, null);
        }
    }
}
