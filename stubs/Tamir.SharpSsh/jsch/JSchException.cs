// Stand-in for JSchException of Tamir.SharpSsh.jsch (not served by any registry). Its message
// tells the caller what went wrong: "Auth fail" when every password was refused, "session is down"
// when the link was lost.
using System;

namespace Tamir.SharpSsh.jsch
{
    public class JSchException : Exception
    {
        public JSchException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Runs an SSH.NET call and turns its failures into the messages the callers test.
        /// </summary>
        internal static T Wrap<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Renci.SshNet.Common.SshAuthenticationException ex)
            {
                throw new JSchException("Auth fail", ex);
            }
            catch (Renci.SshNet.Common.SshConnectionException ex)
            {
                throw new JSchException("session is down", ex);
            }
            catch (Renci.SshNet.Common.SshException ex)
            {
                throw new JSchException(ex.Message, ex);
            }
        }
    }
}
