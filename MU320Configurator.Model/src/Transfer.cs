/*
 * Uploads files to the equipment and runs privileged commands on it through an IMU320Connection:
 * license updates, firmware updates and reboot. UpdateLicense and SendFirmware both call SendFile
 * first and stop on any non-success result before running their command. Connection failures
 * become NoEquipmentDetected when the link is down, and MuCommunicationError otherwise.
 */
using Connections.Base;
using IEC61850.SCL;
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using NLog;
using System;
using System.IO;

namespace MU320Configurator.Model
{
    public class Transfer
    {
        private static Logger logger = LogManager.GetLogger("Model.Transfer");

        /// <summary>
        /// The file is uploaded under its bare file name, which is the same name the later commands
        /// refer to. The connection's result is returned as MUResult.
        /// </summary>
        private static MUResult SendFile(IMU320Connection connection, string fileName)
        {
            try
            {
                if (connection == null || !connection.IsConnected)
                {
                    return MUResult.NoEquipmentDetected;
                }
                Result result = connection.SendFile(Path.GetFileName(fileName), fileName);
                return result;
            }
            catch (Exception e)
            {
                logger.ErrorException("Error sending file.", e);

                // A null connection returns before this point, so the connection can be queried
                // here.
                if (!connection.IsConnected)
                {
                    return MUResult.NoEquipmentDetected;
                }

                return MUResult.MuCommunicationError;
            }
        }

        /// <summary>
        /// Runs the license update on the uploaded file and maps its exit code: null or 0 passes
        /// through the command's own result; 2, 4 and 5 map to specific license errors. Any other
        /// code, or an exception, gives ErrorUpdatingLicense.
        /// </summary>
        public static MUResult UpdateLicense(IMU320Connection connection, string fileName)
        {
            MUResult result = SendFile(connection, fileName);
            if (result != MUResult.Success)
                return result;

            try
            {
                string response = string.Empty;
                string command = string.Format("sudo signed_update_license '{0}'", Path.GetFileName(fileName));
                RunCommandInfo info = connection.RunCommand(command);

                switch (info.ReturnCode)
                {
                    case null:
                    case 0:
                        return info.Result;
                    case 2:
                        return MUResult.WrongLicenseFile;
                    case 4:
                        return MUResult.OldLicenseFile;
                    case 5:
                        return MUResult.InvalidTestApplication;
                }
            }
            catch (Exception) { }
            return MUResult.ErrorUpdatingLicense;
        }

        /// <summary>
        /// Starts the firmware update on the uploaded file with its output discarded, so the status
        /// comes only from RunCommand's result.
        /// </summary>
        public static MUResult SendFirmware(IMU320Connection connection, string fileName)
        {
            MUResult result = SendFile(connection, fileName);
            if (result != MUResult.Success)
                return result;

            try
            {
                string response = string.Empty;
                string command = string.Format("sudo signed_firmware_update '{0}' > /dev/null 2>&1", Path.GetFileName(fileName));

                return connection.RunCommand(command, ref response);
            }
            catch
            {
                return MUResult.MuCommunicationError;
            }
        }

        /// <summary>
        /// The trailing "&amp;" runs the reboot in the background, so the command can return before
        /// the device goes down.
        /// </summary>
        public static MUResult RebootEquipment(IMU320Connection connection)
        {
            try
            {
                if (connection == null || !connection.IsConnected)
                {
                    return MUResult.NoEquipmentDetected;
                }

                string response = string.Empty;
                return connection.RunCommand("sudo user_reboot > /dev/null 2>&1 &", ref response);
            }
            catch
            {
                return MUResult.MuCommunicationError;
            }
        }
    }
}
