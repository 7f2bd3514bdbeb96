// Stand-in for SshExec of Tamir.SharpSsh (not served by any registry), handing on to SSH.NET's
// SshClient. Only the members that Connections.SSH.SSHConnection calls: log in with a password,
// run a command and give back its exit status, standard output and standard error.
using Renci.SshNet;
using Tamir.SharpSsh.jsch;

namespace Tamir.SharpSsh
{
    public class SshExec
    {
        private readonly SshClient client;

        public SshExec(string host, string user, string password)
        {
            client = new SshClient(host, 22, user, password);
        }

        public bool Connected
        {
            get { return client.IsConnected; }
        }

        public void Connect()
        {
            JSchException.Wrap(() => { client.Connect(); return true; });
        }

        public void Close()
        {
            client.Dispose();
        }

        /// <summary>
        /// Runs the command in the login's shell; returns its exit status (-1 when it ended
        /// without one, e.g. on a signal).
        /// </summary>
        public int RunCommand(string command, ref string stdOut, ref string stdErr)
        {
            SshCommand cmd = JSchException.Wrap(() => client.RunCommand(command));
            stdOut = cmd.Result;
            stdErr = cmd.Error;
            return cmd.ExitStatus ?? -1;
        }
    }
}
