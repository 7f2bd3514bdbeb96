using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using NLog;

namespace MU320Configurator.Model
{
    public class RunCommand
    {
        /// <summary>
        /// Variable responsible for registering log messages from the current class.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Business.RunCommand");

        /// <summary>Executes the specified command.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <param name="stdout">The standard out.</param>
        /// <returns></returns>
        public static MUResult Execute(IMU320Connection connection, string command, ref string stdout)
        {
            // stdout is always reset, even when the command never runs.
            stdout = string.Empty;

            try
            {
                if (connection == null || !connection.IsConnected)
                    return MUResult.Disconnected;

                // Result codes come from the connection. Only thrown exceptions are mapped here.
                return connection.RunCommand(command, ref stdout);
            }
            catch
            {
                // A null connection cannot reach here, because it returns before any call.
                // Exceptions from a live connection become CommandFailed.
                if (!connection.IsConnected)
                    return MUResult.Disconnected;
            }

            return MUResult.CommandFailed;
        }
    }
}
