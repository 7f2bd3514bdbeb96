// Stand-in for JSch and Session of Tamir.SharpSsh.jsch (not served by any registry), handing on
// to SSH.NET. Only the members that Connections.SSH.SSHConnection calls: a session that logs in
// with the passwords its UserInfo gives, one after the other, until one is taken or the UserInfo
// gives up.
using System.Collections;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Tamir.SharpSsh.jsch
{
    public class JSch
    {
        public Session getSession(string user, string host, int port)
        {
            return new Session(user, host, port);
        }
    }

    public class Session
    {
        private readonly string user;
        private readonly string host;
        private readonly int port;
        private UserInfo userInfo;
        private Hashtable config = new Hashtable();
        private SshClient client;

        internal Session(string user, string host, int port)
        {
            this.user = user;
            this.host = host;
            this.port = port;
        }

        public void setUserInfo(UserInfo userInfo)
        {
            this.userInfo = userInfo;
        }

        /// <summary>
        /// SSH.NET takes any host key, which is what "StrictHostKeyChecking" = "no" asks for.
        /// </summary>
        public void setConfig(Hashtable config)
        {
            this.config = config;
        }

        /// <summary>
        /// Asks the UserInfo before each attempt and logs in with the password it gives; a refused
        /// password leads to the next question. Throws "Auth fail" when the UserInfo gives up.
        /// </summary>
        public void connect()
        {
            while (userInfo != null && userInfo.promptPassword(string.Format("Password for {0}@{1}", user, host)))
            {
                SshClient attempt = new SshClient(host, port, user, userInfo.getPassword() ?? string.Empty);
                try
                {
                    JSchException.Wrap(() => { attempt.Connect(); return true; });
                    client = attempt;
                    return;
                }
                catch (JSchException ex) when (ex.InnerException is SshAuthenticationException)
                {
                    attempt.Dispose();
                }
                catch
                {
                    attempt.Dispose();
                    throw;
                }
            }

            throw new JSchException("Auth fail");
        }

        public bool isConnected()
        {
            return client != null && client.IsConnected;
        }

        public void disconnect()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }
    }
}
