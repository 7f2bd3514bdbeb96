/*
 * Supplies passwords to a JSch session, offering the primary password first and, when one is
 * given, the failover password on a second attempt; passphrase and yes/no prompts are declined and
 * messages are dropped.
 */
using Tamir.SharpSsh.jsch;

namespace Connections.SSH
{
    public class FailoverUserInfo : UserInfo
    {
        private readonly string Password;
        private readonly string FailoverPassword;
        private int retryCount;
        private readonly int MAX_RETRIES = 2;

        public FailoverUserInfo(string Password, string FailoverPassword = null)
        {
            this.Password = Password;
            this.FailoverPassword = FailoverPassword;
            this.retryCount = 0;
        }

        public string getPassword()
        {
            if (retryCount >= MAX_RETRIES)
                return FailoverPassword;

            return Password;
        }

        public bool promptPassword(string message)
        {
            // First call sets retryCount to 1, so getPassword returns Password; a second call,
            // allowed only with a failover password, sets it to 2 and switches to
            // FailoverPassword; later calls return false and end authentication.
            if (retryCount == 0 || (retryCount < MAX_RETRIES && FailoverPassword != null))
            {
                retryCount++;
                return true;
            }

            return false;
        }

        public string getPassphrase()
        {
            return null;
        }

        public bool promptPassphrase(string message)
        {
            return false;
        }

        public bool promptYesNo(string message)
        {
            return false;
        }

        public void showMessage(string message)
        {
        }
    }
}
