using System;
using System.IO;
using Components.Communication.Objects;
using CommunicationProtocol = Components.Communication.Util.CommunicationProtocol;
using MU320Configurator.Model;
using MU320Configurator.Util;

namespace MU320Configurator.Tests
{
    /// <summary>
    /// What the tests against the device stand-in (stubs/device/start.sh) share: the settings point
    /// at it (127.0.0.1, SSH), the dialog service is a new MessageBoxRecorder, each test has a folder
    /// of its own and starts and ends with no session. The program reads Parameters, EquipmentInfo and Constants.TEMP_PATH, so
    /// these tests run in the "TempFolder" collection.
    /// </summary>
    public abstract class DeviceSession : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        internal readonly MessageBoxRecorder messages = MessageBoxRecorder.Register();

        /// <summary>
        /// A folder of the test's own for the files it writes.
        /// </summary>
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));

        protected DeviceSession()
        {
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Constants.TEMP_PATH);
            Settings.Protocol = CommunicationProtocol.SSH;
            Settings.IpAddress = "127.0.0.1";
            EndSession();
        }

        public virtual void Dispose()
        {
            EndSession();
            Directory.Delete(folder, true);
        }

        private static void EndSession()
        {
            Parameters.CommunicationConnection?.Disconnect();
            Parameters.CommunicationConnection = null;
            Parameters.IsConnected = false;
            Parameters.User = null;
            Parameters.Password = null;
        }

        /// <summary>
        /// Logs in as the login dialog leaves it (upper-case user, plain password) and connects
        /// (ConfigurationTransfer.OpenConnection, which every device job runs).
        /// </summary>
        protected static MUResult Connect(string user, string password, bool withInfo = true)
        {
            Parameters.User = user;
            Parameters.Password = password;
            return ConfigurationTransfer.OpenConnection(withInfo);
        }

        /// <summary>
        /// Receives the device's configuration into the temp folder and opens it, as the worker
        /// and the completion of MainWindowViewModel.ReadConfiguration do.
        /// </summary>
        protected static MUResult ReceiveAndOpen()
        {
            MUResult result = ConfigurationTransfer.ReceiveConfiguration(Parameters.CommunicationConnection);
            if (result != MUResult.OK)
                return result;
            MU320Configurator.ViewModel.MainWindowViewModel mainWindow = new MU320Configurator.ViewModel.MainWindowViewModel();
            result = mainWindow.OpenConfig(Path.Combine(Constants.TEMP_PATH, "configuration.cid"), true, false);
            mainWindow.UnregisterEvents();
            return result;
        }
    }
}
