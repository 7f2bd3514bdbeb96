namespace Connections.Base
{
    /// <summary>
    /// A link to the unit, whatever the transport: it logs in, runs commands and moves files.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// The device user the link logs in as.
        /// </summary>
        string User { get; set; }

        bool IsConnected { get; }

        Result Connect(bool failover = false);

        Result Disconnect();

        /// <summary>
        /// Runs a command on the unit; a non-zero exit status gives Failed.
        /// </summary>
        RunCommandInfo RunCommand(string command);

        /// <summary>
        /// Runs a command; result gets its standard output on success, its standard error
        /// otherwise.
        /// </summary>
        Result RunCommand(string command, ref string result);

        Result SendFile(string remoteFilePath, string localFilePath);

        Result ReceiveFile(string remoteFilePath, string localFilePath);

        bool FileExists(string remoteFilePath);
    }
}
