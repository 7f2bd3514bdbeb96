/*
 * Fetches the configuration from a connected unit and writes it into a chosen folder as cfg.cid,
 * logic.st and references.extref.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using System.IO;

namespace MU320Configurator.Model
{
    public class ConfigurationBackup
    {
        #region Properties

        public string CidFilePath { get; private set; }

        public string StFilePath { get; private set; }

        public string ExtRefFilePath { get; private set; }

        #endregion

        #region Constructor
        #endregion

        #region Public methods
        public MUResult Execute(IMU320Connection connection, string dir)
        {
            MUResult result = MUResult.OK;
            // The three paths are set before the transfer starts, so the properties hold them even
            // when Execute fails.
            CidFilePath = Path.Combine(dir, "cfg.cid");
            StFilePath = Path.Combine(dir, "logic.st");
            ExtRefFilePath = Path.Combine(dir, "references.extref");
            try
            {
                // This overload stores the configuration in its own temporary files. The save
                // below writes the received data again, this time to the backup paths.
                result = ConfigurationTransfer.ReceiveConfiguration(connection);
                if (result != MUResult.OK)
                {
                    return result;
                }

                if (!Utility.SaveReceivedConfiguration(CidFilePath, StFilePath, ExtRefFilePath))
                {
                    return MUResult.RECEIVED_CONFIGURATION_NOT_VALID;
                }
            }
            catch
            {
                // Any exception during the transfer or the save is reported as
                // RECEIVED_CONFIGURATION_NOT_VALID rather than thrown.
                return MUResult.RECEIVED_CONFIGURATION_NOT_VALID;
            }

            return result;
        }

        #endregion
    }
}
