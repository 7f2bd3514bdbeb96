/*
 * Holds the action names, the status texts and the tables that turn a status into the printed
 * 'code: text' line. Each message constant is both a dictionary key and the text after the code.
 * The ReadAction table gives codes 100 and 101, ChangePassword gives 1000 to 1200, and
 * ValidatePassword gives 2000 to 2208. AccessControl.GetCodeMessage chooses ChangePassword or
 * ValidatePassword by the current action and looks the status up there. AccessControl.ReadAction
 * and Program read the ReadAction table directly.
 */
using System.Collections.Generic;

namespace MU320Configurator.AccessControl
{
    public static class Constants
    {
        #region Actions
        /// <summary>
        /// Compared exactly with the word after '-action', so case matters and 'ChangePassword' is
        /// rejected.
        /// </summary>
        public const string CHANGE_PASS_ACTION = "changePassword";
        public const string VALIDATE_PASS_ACTION = "validatePassword";
        /// <summary>
        /// A value added only here would pass ReadAction but would get no status table in
        /// GetCodeMessage and no branch in Program.
        /// </summary>
        public static readonly List<string> Actions = new List<string>() { CHANGE_PASS_ACTION, VALIDATE_PASS_ACTION };
        #endregion Actions

        #region Messages
        /// <summary>
        /// Message texts double as dictionary keys, so each must stay distinct: two equal texts in
        /// one table make Add throw during type initialization.
        /// </summary>
        public const string ACTION_REQUIRED = "Action required";
        /// <summary>
        /// Has an entry in both status tables, as 1100 and 2200.
        /// </summary>
        public const string ARGUMENT_REQUIRED = "Argument required";

        public const string IP_ADDRESS_REQUIRED = "IP Address required";
        public const string DEVICE_USERNAME_REQUIRED = "Device username required";
        public const string DEVICE_USERNAME_PASSWORD_REQUIRED = "Device username password required";
        /// <summary>
        /// USERNAME_REQUIRED, INVALID_USERNAME and PASSWORD_REQUIRED have entries only in
        /// ChangePassword. Under validatePassword, GetCodeMessage finds no entry for them and keeps
        /// the previous message.
        /// </summary>
        public const string USERNAME_REQUIRED = "Username required";
        public const string PASSWORD_REQUIRED = "Password required";
        /// <summary>
        /// Used when the new password is empty or shorter than 6 characters.
        /// </summary>
        public const string PASSWORD_LENGTH_REQUIRED = "Password length required";

        public const string INVALID_ACTION = "Invalid action";
        public const string INVALID_ARGUMENT = "Invalid argument";
        public const string INVALID_IP_ADDRESS = "Invalid IP address";
        public const string INVALID_DEVICE_USERNAME = "Invalid device username";
        public const string INVALID_USERNAME = "Invalid username";
        /// <summary>
        /// Entry only in ValidatePassword, as 2100, reached when the device rejects the login.
        /// </summary>
        public const string INVALID_PASSWORD = "Invalid password";

        public const string PASSWORD_CHANGED = "Password changed";
        public const string PASSWORD_VALIDATED = "Password validated";
        /// <summary>
        /// Used for new passwords longer than 20 characters.
        /// </summary>
        public const string PASSWORD_LENGTH_TOO_LONG = "Password length too long";
        /// <summary>
        /// Set when the logged-in account may not change the target account; it appears only in
        /// ChangePassword, as 1112.
        /// </summary>
        public const string UNAUTHORIZED_CHANGE = "Unauthorized change";
        public const string AUTHENTICATION_FAILED = "Authentication failed";
        public const string BAD_CONNECTION = "Bad connection";
        /// <summary>
        /// Shown when the change step yields GET_FILE_CONTENTS_FAILED.
        /// </summary>
        public const string READING_FAILED = "Reading failed";
        public const string CHANGE_PASSWORD_FAILED = "Change password failed";
        /// <summary>
        /// Fallback for any other connection result during validation, as 2208.
        /// </summary>
        public const string VALIDATED_PASSWORD_FAILED = "Validate password failed";

        // read action
        public const int CODE_100 = 100;
        /// <summary>
        /// Codes only prefix the printed text, and the tables pair each with its status; for
        /// example, CODE_101 yields '101: Invalid action'.
        /// </summary>
        public const int CODE_101 = 101;

        // change password
        public const int CODE_1000 = 1000;
        /// <summary>
        /// 1100 to 1115 are the change flow's input and device errors in table order; 1200 is its
        /// catch-all failure.
        /// </summary>
        public const int CODE_1100 = 1100;
        public const int CODE_1101 = 1101;
        public const int CODE_1102 = 1102;
        public const int CODE_1103 = 1103;
        public const int CODE_1104 = 1104;
        public const int CODE_1105 = 1105;
        public const int CODE_1106 = 1106;
        public const int CODE_1107 = 1107;
        public const int CODE_1108 = 1108;
        public const int CODE_1109 = 1109;
        public const int CODE_1110 = 1110;
        public const int CODE_1111 = 1111;
        public const int CODE_1112 = 1112;
        public const int CODE_1113 = 1113;
        public const int CODE_1114 = 1114;
        public const int CODE_1115 = 1115;
        /// <summary>
        /// Catch-all for change results that the ChangePassword switch does not list.
        /// </summary>
        public const int CODE_1200 = 1200;

        // validate password
        public const int CODE_2000 = 2000;
        /// <summary>
        /// 2100 is the rejected password; 2200 to 2208 cover input errors, a bad connection and the
        /// catch-all.
        /// </summary>
        public const int CODE_2100 = 2100;
        public const int CODE_2200 = 2200;
        public const int CODE_2201 = 2201;
        public const int CODE_2202 = 2202;
        public const int CODE_2203 = 2203;
        public const int CODE_2204 = 2204;
        public const int CODE_2205 = 2205;
        public const int CODE_2206 = 2206;
        public const int CODE_2207 = 2207;
        public const int CODE_2208 = 2208;
        #endregion Messages

        #region Messages Status
        // read action
        public static readonly Dictionary<string, string> ReadAction = new Dictionary<string, string>()
        {
            { ACTION_REQUIRED, string.Format("{0}: {1}", CODE_100, ACTION_REQUIRED) },
            { INVALID_ACTION, string.Format("{0}: {1}", CODE_101, INVALID_ACTION) }
        };

        // change password
        public static readonly Dictionary<string, string> ChangePassword = new Dictionary<string, string>()
        {
            { PASSWORD_CHANGED, string.Format("{0}: {1}", CODE_1000, PASSWORD_CHANGED) },
            { ARGUMENT_REQUIRED, string.Format("{0}: {1}", CODE_1100, ARGUMENT_REQUIRED) },
            { INVALID_ARGUMENT, string.Format("{0}: {1}", CODE_1101, INVALID_ARGUMENT) },
            { IP_ADDRESS_REQUIRED, string.Format("{0}: {1}", CODE_1102, IP_ADDRESS_REQUIRED) },
            { INVALID_IP_ADDRESS, string.Format("{0}: {1}", CODE_1103, INVALID_IP_ADDRESS) },
            { DEVICE_USERNAME_REQUIRED, string.Format("{0}: {1}", CODE_1104, DEVICE_USERNAME_REQUIRED) },
            { INVALID_DEVICE_USERNAME, string.Format("{0}: {1}", CODE_1105, INVALID_DEVICE_USERNAME) },
            { DEVICE_USERNAME_PASSWORD_REQUIRED, string.Format("{0}: {1}", CODE_1106, DEVICE_USERNAME_PASSWORD_REQUIRED) },
            { USERNAME_REQUIRED, string.Format("{0}: {1}", CODE_1107, USERNAME_REQUIRED) },
            { INVALID_USERNAME, string.Format("{0}: {1}", CODE_1108, INVALID_USERNAME) },
            { PASSWORD_REQUIRED, string.Format("{0}: {1}", CODE_1109, PASSWORD_REQUIRED) },
            { PASSWORD_LENGTH_REQUIRED, string.Format("{0}: {1}", CODE_1110, PASSWORD_LENGTH_REQUIRED) },
            { PASSWORD_LENGTH_TOO_LONG, string.Format("{0}: {1}", CODE_1111, PASSWORD_LENGTH_TOO_LONG) },
            { UNAUTHORIZED_CHANGE, string.Format("{0}: {1}", CODE_1112, UNAUTHORIZED_CHANGE) },
            { AUTHENTICATION_FAILED, string.Format("{0}: {1}", CODE_1113, AUTHENTICATION_FAILED) },
            { BAD_CONNECTION, string.Format("{0}: {1}", CODE_1114, BAD_CONNECTION) },
            { READING_FAILED, string.Format("{0}: {1}", CODE_1115, READING_FAILED) },
            { CHANGE_PASSWORD_FAILED, string.Format("{0}: {1}", CODE_1200, CHANGE_PASSWORD_FAILED) }
        };

        // validate password
        public static readonly Dictionary<string, string> ValidatePassword = new Dictionary<string, string>()
        {
            { PASSWORD_VALIDATED, string.Format("{0}: {1}", CODE_2000, PASSWORD_VALIDATED) },
            { INVALID_PASSWORD, string.Format("{0}: {1}", CODE_2100, INVALID_PASSWORD) },
            { ARGUMENT_REQUIRED, string.Format("{0}: {1}", CODE_2200, ARGUMENT_REQUIRED) },
            { INVALID_ARGUMENT, string.Format("{0}: {1}", CODE_2201, INVALID_ARGUMENT) },
            { IP_ADDRESS_REQUIRED, string.Format("{0}: {1}", CODE_2202, IP_ADDRESS_REQUIRED) },
            { INVALID_IP_ADDRESS, string.Format("{0}: {1}", CODE_2203, INVALID_IP_ADDRESS) },
            { DEVICE_USERNAME_REQUIRED, string.Format("{0}: {1}", CODE_2204, DEVICE_USERNAME_REQUIRED) },
            { INVALID_DEVICE_USERNAME, string.Format("{0}: {1}", CODE_2205, INVALID_DEVICE_USERNAME) },
            { DEVICE_USERNAME_PASSWORD_REQUIRED, string.Format("{0}: {1}", CODE_2206, DEVICE_USERNAME_PASSWORD_REQUIRED) },
            { BAD_CONNECTION, string.Format("{0}: {1}", CODE_2207, BAD_CONNECTION) },
            { VALIDATED_PASSWORD_FAILED, string.Format("{0}: {1}", CODE_2208, VALIDATED_PASSWORD_FAILED) }
        };
        #endregion Messages Status
    }
}
