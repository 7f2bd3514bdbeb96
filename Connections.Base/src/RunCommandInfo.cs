namespace Connections.Base
{
    /// <summary>
    /// What one command run on the unit gave back. StdOut and StdErr are fields so the transport
    /// can fill them by reference.
    /// </summary>
    public class RunCommandInfo
    {
        public string StdOut = string.Empty;

        public string StdErr = string.Empty;

        public RunCommandInfo(string command, ProtocolType protocol)
        {
            Command = command;
            Protocol = protocol;
            Result = Result.Failed;
        }

        public string Command { get; private set; }

        public ProtocolType Protocol { get; private set; }

        /// <summary>
        /// The command's exit status; null while the command has not run.
        /// </summary>
        public int? ReturnCode { get; set; }

        public Result Result { get; set; }

        public string LogMessage
        {
            get
            {
                return string.Format("Error running command '{0}' via {1}: return code {2}, {3}",
                    Command, Protocol, ReturnCode, StdErr);
            }
        }
    }
}
