// Stand-in for FtpConnection of FtpLib (not served by any registry), handing on to FluentFTP's
// FtpClient. Only the members that Connections.TelnetFPT.TelnetFTPConnection calls: one login,
// put, get and exists on single files.
using System;
using System.IO;
using FluentFTP;

namespace FtpLib
{
    public class FtpConnection : IDisposable
    {
        private readonly string host;
        private readonly string user;
        private readonly string password;
        private FtpClient client;

        public FtpConnection(string host, string user, string password)
        {
            this.host = host;
            this.user = user;
            this.password = password;
        }

        /// <summary>
        /// Prepares the session to the host (port 21); Login opens it.
        /// </summary>
        public void Open()
        {
            Close();
            client = new FtpClient(host, user, password);
        }

        /// <summary>
        /// Connects and logs in with the user and password (FluentFTP does both in one step).
        /// </summary>
        public void Login()
        {
            client.Connect();
        }

        public void PutFile(string localFile, string remoteFile)
        {
            if (client.UploadFile(localFile, remoteFile) == FtpStatus.Failed)
                throw new IOException(string.Format("Unable to upload {0} to {1}", localFile, remoteFile));
        }

        /// <summary>
        /// Downloads remoteFile to localFile, replacing it unless failIfExists.
        /// </summary>
        public void GetFile(string remoteFile, string localFile, bool failIfExists)
        {
            if (failIfExists && File.Exists(localFile))
                throw new IOException(string.Format("{0} already exists", localFile));
            if (client.DownloadFile(localFile, remoteFile, FtpLocalExists.Overwrite) == FtpStatus.Failed)
                throw new IOException(string.Format("Unable to download {0} to {1}", remoteFile, localFile));
        }

        public bool FileExists(string remoteFile)
        {
            return client.FileExists(remoteFile);
        }

        public void Close()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
