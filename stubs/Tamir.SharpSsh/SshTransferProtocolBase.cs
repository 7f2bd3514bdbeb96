// Stand-in for SshTransferProtocolBase and Scp of Tamir.SharpSsh (not served by any registry),
// handing on to SSH.NET's ScpClient. Only the members that Connections.SSH.SSHConnection calls:
// copy one file to or from the login's home (relative names) or an absolute path, report the
// transfer's start, progress and end, and cancel it.
using System;
using System.IO;
using Renci.SshNet;
using Tamir.SharpSsh.jsch;

namespace Tamir.SharpSsh
{
    /// <summary>
    /// Source, destination, bytes transferred so far, total bytes, message.
    /// </summary>
    public delegate void TransferEventHandler(string src, string dst, int transferredBytes, int totalBytes, string message);

    public abstract class SshTransferProtocolBase
    {
        public event TransferEventHandler OnTransferStart;
        public event TransferEventHandler OnTransferProgress;
        public event TransferEventHandler OnTransferEnd;

        public abstract bool Connected { get; }

        public abstract void Connect();

        public abstract void Close();

        /// <summary>
        /// Copies a local file to the remote path.
        /// </summary>
        public abstract void Put(string localPath, string remotePath);

        /// <summary>
        /// Copies a remote file to the local path.
        /// </summary>
        public abstract void Get(string remotePath, string localPath);

        /// <summary>
        /// Stops the transfer that runs; it then fails with an exception.
        /// </summary>
        public abstract void Cancel();

        protected void RaiseTransferStart(string src, string dst, long total)
        {
            OnTransferStart?.Invoke(src, dst, 0, (int)total, "Transfer started");
        }

        protected void RaiseTransferProgress(string src, string dst, long transferred, long total)
        {
            OnTransferProgress?.Invoke(src, dst, (int)transferred, (int)total, "In progress");
        }

        protected void RaiseTransferEnd(string src, string dst, long total)
        {
            OnTransferEnd?.Invoke(src, dst, (int)total, (int)total, "Transfer ended");
        }
    }

    public class Scp : SshTransferProtocolBase
    {
        private readonly ScpClient client;
        private bool cancelled;

        public Scp(string host, string user, string password)
        {
            client = new ScpClient(host, 22, user, password);
        }

        public override bool Connected
        {
            get { return client.IsConnected; }
        }

        public override void Connect()
        {
            JSchException.Wrap(() => { client.Connect(); return true; });
        }

        public override void Close()
        {
            client.Dispose();
        }

        public override void Put(string localPath, string remotePath)
        {
            FileInfo file = new FileInfo(localPath);
            Transfer(localPath, remotePath, file.Length, () => client.Upload(file, remotePath));
        }

        public override void Get(string remotePath, string localPath)
        {
            Transfer(remotePath, localPath, -1, () => client.Download(remotePath, new FileInfo(localPath)));
        }

        public override void Cancel()
        {
            cancelled = true;
        }

        /// <summary>
        /// Runs one copy and turns SSH.NET's progress into the start, progress and end events; a
        /// download announces its start with the size the server sends.
        /// </summary>
        private void Transfer(string src, string dst, long total, Action copy)
        {
            cancelled = false;
            if (total >= 0)
                RaiseTransferStart(src, dst, total);

            Action<long, long> progress = (done, size) =>
            {
                if (cancelled)
                    throw new OperationCanceledException("Transfer cancelled");
                if (total < 0)
                    RaiseTransferStart(src, dst, total = size);
                RaiseTransferProgress(src, dst, done, size);
            };
            EventHandler<Renci.SshNet.Common.ScpUploadEventArgs> up = (s, e) => progress(e.Uploaded, e.Size);
            EventHandler<Renci.SshNet.Common.ScpDownloadEventArgs> down = (s, e) => progress(e.Downloaded, e.Size);
            client.Uploading += up;
            client.Downloading += down;
            try
            {
                JSchException.Wrap(() => { copy(); return true; });
            }
            finally
            {
                client.Uploading -= up;
                client.Downloading -= down;
            }

            RaiseTransferEnd(src, dst, Math.Max(total, 0));
        }
    }
}
