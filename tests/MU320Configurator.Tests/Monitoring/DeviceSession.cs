using System;
using System.IO;
using Components.Communication.Objects;
using CommunicationProtocol = Components.Communication.Util.CommunicationProtocol;
using MU320Configurator.Model;
using MU320Configurator.Util;
using Services;

namespace MU320Configurator.Tests.Monitoring
{
    /// <summary>
    /// What the HMI and administrative tools tests share: the settings point at the device
    /// stand-in (127.0.0.1, SSH), the dialog service is a MessageBoxRecorder, and the session is
    /// closed afterwards. The view models read Parameters, EquipmentInfo and Constants.TEMP_PATH,
    /// so the tests run in the "TempFolder" collection.
    /// </summary>
    public abstract class DeviceSession : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        internal readonly MessageBoxRecorder messages = new MessageBoxRecorder();

        protected DeviceSession()
        {
            Directory.CreateDirectory(Constants.TEMP_PATH);
            Settings.Protocol = CommunicationProtocol.SSH;
            Settings.IpAddress = "127.0.0.1";
            ServiceContainer.Instance.AddService<IMessageBoxService>(messages);
        }

        public virtual void Dispose()
        {
            Parameters.CommunicationConnection?.Disconnect();
            Parameters.CommunicationConnection = null;
            Parameters.IsConnected = false;
            Parameters.User = null;
            Parameters.Password = null;
        }

        /// <summary>
        /// Logs in as the login dialog leaves it (upper-case user, plain password) and connects.
        /// </summary>
        protected static MUResult Connect(string user, string password, bool withInfo)
        {
            Parameters.User = user;
            Parameters.Password = password;
            return ConfigurationTransfer.OpenConnection(withInfo);
        }
    }
}
