/*
 * Drives a command-line access-control run against an MU320 device over SSH. ReadAction picks the
 * action from the arguments, LoadData collects and checks the ip, user and password values, and
 * then either ChangeUserPassword or ValidateUserPassword talks to the device. ReadAction must run
 * before LoadData, because every status text is looked up in the table for the current action, and
 * an unset action leaves the earlier message in place. Outcomes are reported through the single
 * message field, which the caller reads afterwards. OpenConnection stores each SSH session in the
 * shared Parameters.CommunicationConnection, and both device paths disconnect it before returning.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Model;
using MU320Configurator.Util;
using System;

namespace MU320Configurator.AccessControl
{
    public class AccessControl
    {
        /// <summary>
        /// Login account for the device, lower-cased by LoadData; in ChangePassword it also decides
        /// which accounts may be changed.
        /// </summary>
        private string user1;
        /// <summary>
        /// Password for user1, taken as given even when it starts with '-'.
        /// </summary>
        private string pass1;
        /// <summary>
        /// Account whose password ChangePassword sets; required only for the changePassword action.
        /// </summary>
        private string user2;
        /// <summary>
        /// New password for user2; ChangeUserPassword accepts it only with 6 to 20 characters.
        /// </summary>
        private string pass2;
        private string ip;
        /// <summary>
        /// Empty when ReadAction found no valid action; GetCodeMessage then leaves message
        /// unchanged.
        /// </summary>
        private string action;
        /// <summary>
        /// Latest status as 'code: text' from a Constants table; each failing step overwrites it,
        /// and Program prints it at the end.
        /// </summary>
        private string message;

        public string User1 { get { return user1; } }

        public string Pass1 { get { return pass1; } }

        public string Action { get { return action; } }

        public string Message { get { return message; } }

        /// <summary>
        /// Only the first '-action' that has a following word is used. An invalid value still
        /// returns true, with action cleared and message set to '101: Invalid action'. So false
        /// means only that no usable pair exists, for example when the arguments end in '-action'.
        /// </summary>
        public bool ReadAction(string[] words)
        {
            for (int argsIndex = 0; argsIndex < words.Length; argsIndex++)
            {
                if (words[argsIndex] == "-action" && argsIndex < words.Length - 1)
                {
                    action = words[argsIndex + 1];
                    if (action.StartsWith("-") || !Constants.Actions.Contains(action))
                    {
                        message = Constants.ReadAction[Constants.INVALID_ACTION];
                        action = string.Empty;
                    }

                    return true;
                }
            }

            return false;
        }

        public bool LoadData(string[] words)
        {
            // Goes false when a flag's value slot holds another flag, as in '-user1 -pass1 x';
            // scanning goes on, so later flags are still read.
            bool dataLoaded = true;

            for (int argsIndex = 0; argsIndex < words.Length; argsIndex++)
            {
                switch (words[argsIndex])
                {
                    // The action's value word is then ignored by the default case, since it does
                    // not start with '-'.
                    case "-action":
                        break;

                    case "-ip":
                        // The value is read without advancing the index, so the next pass meets it
                        // in the default case, which ignores a plain word. A trailing '-ip' with
                        // no value leaves ip unset, and the check below reports IP address
                        // required.
                        if (argsIndex < words.Length - 1)
                        {
                            ip = words[argsIndex + 1];
                            if (ip.StartsWith("-"))
                            {
                                ip = string.Empty;
                                dataLoaded = false;
                                break;
                            }

                            // On the first invalid value LoadData stops at once, so later
                            // arguments are not read.
                            if (!Components.Base.Util.Utility.ValidateIpAddress(ip))
                            {
                                message = GetCodeMessage(Constants.INVALID_IP_ADDRESS);
                                ip = string.Empty;
                                return false;
                            }
                        }

                        break;

                    case "-user1":
                        if (argsIndex < words.Length - 1)
                        {
                            user1 = words[argsIndex + 1];
                            if (user1.StartsWith("-"))
                            {
                                user1 = string.Empty;
                                dataLoaded = false;
                                break;
                            }

                            // Lower-cased so that ChangePassword's comparisons with 'mon', 'cfg'
                            // and 'adm' match; ValidateUser upper-cases the name again for its
                            // list check.
                            user1 = user1.ToLower();
                            if (!ValidateUser(user1))
                            {
                                message = GetCodeMessage(Constants.INVALID_DEVICE_USERNAME);
                                user1 = string.Empty;
                                return false;
                            }
                        }

                        break;

                    case "-pass1":
                        if (argsIndex < words.Length - 1)
                        {
                            // The pre-increment consumes the value, so the default case cannot
                            // mistake a password starting with '-' for an unknown flag.
                            pass1 = words[++argsIndex];
                        }

                        break;

                    case "-user2":
                        if (argsIndex < words.Length - 1)
                        {
                            user2 = words[argsIndex + 1];
                            if (user2.StartsWith("-"))
                            {
                                user2 = string.Empty;
                                dataLoaded = false;
                                break;
                            }

                            user2 = user2.ToLower();
                            if (!ValidateUser(user2))
                            {
                                message = GetCodeMessage(Constants.INVALID_USERNAME);
                                user2 = string.Empty;
                                return false;
                            }
                        }

                        break;

                    case "-pass2":
                        if (argsIndex < words.Length - 1)
                        {
                            pass2 = words[++argsIndex];
                        }

                        break;

                    default:
                        // Any unknown word starting with '-' fails the whole load; plain words,
                        // such as values already read, pass through.
                        if (words[argsIndex].StartsWith("-"))
                        {
                            message = GetCodeMessage(Constants.INVALID_ARGUMENT);
                            return false;
                        }

                        break;
                }
            }

            // Required checks run in this order, so only the first missing value is reported;
            // user2 and pass2 are required only for changePassword.
            if (string.IsNullOrEmpty(ip))
            {
                message = GetCodeMessage(Constants.IP_ADDRESS_REQUIRED);
                return false;
            }

            if (string.IsNullOrEmpty(user1))
            {
                message = GetCodeMessage(Constants.DEVICE_USERNAME_REQUIRED);
                return false;
            }

            if (string.IsNullOrEmpty(pass1))
            {
                message = GetCodeMessage(Constants.DEVICE_USERNAME_PASSWORD_REQUIRED);
                return false;
            }

            if (string.IsNullOrEmpty(user2) && action == Constants.CHANGE_PASS_ACTION)
            {
                message = GetCodeMessage(Constants.USERNAME_REQUIRED);
                return false;
            }

            if (string.IsNullOrEmpty(pass2) && action == Constants.CHANGE_PASS_ACTION)
            {
                message = GetCodeMessage(Constants.PASSWORD_REQUIRED);
                return false;
            }

            // Can be false with message untouched when a value slot held a flag but the required
            // checks still pass, for example '-user2 -pass2 x' under validatePassword.
            return dataLoaded;
        }

        public void ChangeUserPassword()
        {
            bool passEmptyConfirmField = false;
            // Only the new password's length is checked here; on failure message holds the length
            // error and no connection is made.
            if (ValidateNewPassword(pass2, ref passEmptyConfirmField))
            {
                ChangePassword(user2, pass2);
            }
        }

        /// <summary>
        /// Maps the connection result to a status message, then always disconnects.
        /// writeMessage=false lets ChangePassword reuse this as a post-change check without
        /// overwriting its own message. OpenConnection gives only the three handled results.
        /// </summary>
        public MUResult ValidateUserPassword(string user, string pass, bool writeMessage = true)
        {
            // OpenConnection replaces Parameters.CommunicationConnection, so the disconnect below
            // closes this very session.
            MUResult result = OpenConnection(ip, user, pass);
            if (result == MUResult.SUCCESS)
            {
                if (writeMessage) message = GetCodeMessage(Constants.PASSWORD_VALIDATED);
            }
            else if (result == MUResult.BAD_CREDENTIALS)
            {
                if (writeMessage) message = GetCodeMessage(Constants.INVALID_PASSWORD);
            }
            else if (result == MUResult.CONNECTION_PROBLEM)
            {
                if (writeMessage) message = GetCodeMessage(Constants.BAD_CONNECTION);
            }
            else
            {
                if (writeMessage) message = GetCodeMessage(Constants.VALIDATED_PASSWORD_FAILED);
                result = MUResult.FAILED;
            }

            if (Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                Parameters.CommunicationConnection.Disconnect();

            return result;
        }

        #region private methods

        /// <summary>
        /// Upper-cases the input before the lookup, so it matches only list entries written in
        /// upper case.
        /// </summary>
        private bool ValidateUser(string user)
        {
            return Util.Constants.Users.Contains(user.ToUpper());
        }

        private bool ValidateNewPassword(string password, ref bool emptyConfirmField)
        {
            bool valid = false;

            // Accepts lengths 6 through 20. A 5-character password gives the length-required
            // message, and a 21-character one gives the too-long message.
            if (string.IsNullOrEmpty(password) || password.Length < 6)
            {
                message = GetCodeMessage(Constants.PASSWORD_LENGTH_REQUIRED);
            }
            else if (password.Length > 20)
            {
                message = GetCodeMessage(Constants.PASSWORD_LENGTH_TOO_LONG);
            }
            else
            {
                valid = true;
            }

            return valid;
        }

        private void ChangePassword(string user, string password)
        {
            // The hash, not the plain text, goes into the device command; the user is lower-cased
            // and both values are quoted.
            string hashedPassword = Util.Utility.Crypt(Util.Utility.PasswordTransformation(password));
            string changePasswordCmmand = string.Format("sudo update_password \"{0}\" \"{1}\"", user.ToLower(), hashedPassword);

            MUResult result = MUResult.SUCCESS;
            bool executeChange = true;
            string selectedUser = user1;
            // && binds before ||, so a 'mon' login may change only 'mon', and a 'cfg' login may
            // change any account but 'adm'; other logins are not limited here. Example: user1
            // 'cfg' with user2 'adm' is refused before any connection is opened.
            if (selectedUser == "MON".ToLower() && user != "MON".ToLower() ||
                selectedUser == "CFG".ToLower() && user == "ADM".ToLower())
            {
                message = GetCodeMessage(Constants.UNAUTHORIZED_CHANGE);
                executeChange = false;
                result = MUResult.FAILED;
                return;
            }

            // Stores the login in the shared Parameters before connecting as user1.
            Parameters.User = selectedUser;
            Parameters.Password = pass1;
            if (result == MUResult.SUCCESS && executeChange)
            {
                string res = string.Empty;
                result = OpenConnection(ip, Parameters.User, Parameters.Password);
                if (result == MUResult.SUCCESS)
                    result = RunCommand.Execute(Parameters.CommunicationConnection, changePasswordCmmand, ref res);

                // Proves the change by logging in as user2 with the new password. writeMessage
                // false leaves the switch below as the only source of the message, so a
                // BAD_CREDENTIALS result here is reported as authentication failed.
                if (result == MUResult.SUCCESS)
                    result = ValidateUserPassword(user2, pass2, false);
            }

            // Closes whichever session Parameters holds now, covering paths that stopped before
            // the verifying login.
            if (Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                Parameters.CommunicationConnection.Disconnect();

            // Any result not listed, such as FAILED from the verifying login, becomes change
            // password failed.
            switch (result)
            {
                case MUResult.SUCCESS:
                    message = GetCodeMessage(Constants.PASSWORD_CHANGED);
                    break;

                case MUResult.BAD_CREDENTIALS:
                    message = GetCodeMessage(Constants.AUTHENTICATION_FAILED);
                    break;

                case MUResult.CONNECTION_PROBLEM:
                    message = GetCodeMessage(Constants.BAD_CONNECTION);
                    break;

                case MUResult.GET_FILE_CONTENTS_FAILED:
                    message = GetCodeMessage(Constants.READING_FAILED);
                    break;

                default:
                    message = GetCodeMessage(Constants.CHANGE_PASSWORD_FAILED);
                    break;
            }
        }

        // Open connection with MU320
        private static MUResult OpenConnection(string ipAddress, string user, string pass)
        {
            MUResult result = MUResult.FAILED;

            string passwordTransformated = Util.Utility.PasswordTransformation(pass);
            // The transformed password is passed twice to the constructor, and the new session
            // replaces any session held in Parameters.
            Model.Parameters.CommunicationConnection = new SSHMUConnection(ipAddress, user, passwordTransformated, passwordTransformated);
            result = Model.Parameters.CommunicationConnection.Connect(false);
            // A login that fails for any reason other than the credentials means the device could
            // not be reached (as ConfigurationTransfer.OpenConnection reads it).
            if (result != MUResult.SUCCESS && result != MUResult.BAD_CREDENTIALS)
                result = MUResult.CONNECTION_PROBLEM;

            // A successful login is also probed with IsEquipmentAlive(60000), and a failed probe
            // is reported as a connection problem.
            if (result == MUResult.SUCCESS && Parameters.CommunicationConnection != null &&
                !Parameters.CommunicationConnection.IsEquipmentAlive(60000))
            {
                result = MUResult.CONNECTION_PROBLEM;
            }

            return result;
        }

        /// <summary>
        /// Looks the status up in the table for the current action. It keeps the message already set
        /// (ReadAction's 101) when the action is unset or invalid, or when that action's table has
        /// no entry for the status.
        /// </summary>
        private string GetCodeMessage(string status)
        {
            string message = this.message;

            // Example: status INVALID_IP_ADDRESS gives '1103: Invalid IP address' under
            // changePassword and '2203: Invalid IP address' under validatePassword.
            if (action == Constants.CHANGE_PASS_ACTION &&
                Constants.ChangePassword.ContainsKey(status))
            {
                message = Constants.ChangePassword[status];
            }
            else if (action == Constants.VALIDATE_PASS_ACTION &&
                Constants.ValidatePassword.ContainsKey(status))
            {
                message = Constants.ValidatePassword[status];
            }

            return message;
        }

        #endregion
    }
}
