// Stand-in for the UserInfo interface of Tamir.SharpSsh.jsch (the library is not served by any
// registry): the questions a session asks its user while it logs in. Only the members that
// Connections.SSH.FailoverUserInfo implements.
namespace Tamir.SharpSsh.jsch
{
    /// <summary>
    /// Answers the questions a <see cref="Session"/> asks while it logs in.
    /// </summary>
    public interface UserInfo
    {
        string getPassphrase();

        string getPassword();

        bool promptPassphrase(string message);

        /// <summary>
        /// Asked before every password attempt; false stops the login ("Auth fail").
        /// </summary>
        bool promptPassword(string message);

        bool promptYesNo(string message);

        void showMessage(string message);
    }
}
