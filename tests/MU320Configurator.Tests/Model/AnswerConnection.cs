/*
 * Stands in for a connected device whose connection, command, transfer and liveness calls report
 * success without doing anything, except for reading files, which come from an in-memory map of
 * remote path to content. ReceiveFile writes the mapped text to the local path and FileExists
 * answers from the same map, so a test decides what the program reads by choosing the dictionary's
 * entries.
 */
using System.Collections.Generic;
using System.IO;
using Connections.Base;
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;

namespace MU320Configurator.Tests.Model
{
    /// <summary>
    /// A connected device whose every command succeeds and whose remote files hold the given
    /// answers, for the answers the device stand-in never gives (duplicate keys, malformed lines).
    /// </summary>
    internal class AnswerConnection : IMU320Connection
    {
        /// <summary>
        /// Keys are remote paths, matched with the dictionary's own comparer; values are whole file
        /// contents.
        /// </summary>
        private readonly Dictionary<string, string> files;

        public AnswerConnection(Dictionary<string, string> files)
        {
            this.files = files;
        }

        public string User { get; set; }

        public bool IsConnected => true;

        public MUResult Connect(bool failover = false) => MUResult.Success;

        public MUResult Disconnect() => MUResult.Success;

        public RunCommandInfo RunCommand(string command) => new RunCommandInfo(command, ProtocolType.SSH) { ReturnCode = 0, Result = MUResult.Success };

        /// <summary>
        /// The ref result is left as the caller passed it.
        /// </summary>
        public MUResult RunCommand(string command, ref string result) => MUResult.Success;

        public MUResult SendFile(string remoteFilePath, string localFilePath) => MUResult.Success;

        public MUResult ReceiveFile(string remoteFilePath, string localFilePath)
        {
            // An unmapped path yields Failed and writes no local file.
            if (!files.ContainsKey(remoteFilePath))
                return MUResult.Failed;
            // WriteAllText creates or overwrites the local file, so it holds exactly the mapped
            // text.
            File.WriteAllText(localFilePath, files[remoteFilePath]);
            return MUResult.Success;
        }

        public bool FileExists(string remoteFilePath) => files.ContainsKey(remoteFilePath);

        public MUResult ReceiveConfiguration() => MUResult.Success;

        public MUResult SendConfiguration(string filename) => MUResult.Success;

        public bool IsEquipmentAlive(int timeout) => true;
    }
}
