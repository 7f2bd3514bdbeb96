using CommunicationModel = Components.Communication.Model.Communication;
using Xunit;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// The IP settings of the Ethernet ports in the SCL (Components.Communication.Model), as the
    /// key update carries those of the backed-up configuration into the new template.
    /// </summary>
    public class CommunicationModelTests : ComponentsCid
    {
        [Fact]
        public void EthernetSettingsOfABackupAreCarriedIntoTheTemplate()
        {
            OpenSCL.Object backup = Load();
            CommunicationModel port = new CommunicationModel()
            {
                IpEthernet = "127.0.0.9",
                NetworkMask = "255.255.0.0",
                IpGateway = "127.0.0.254"
            };
            Assert.True(port.SaveEthernet(backup, 0));
            Assert.False(port.SaveEthernet(backup, 1));

            OpenSCL.Object template = Load();
            CommunicationModel.SaveNewEthernet(backup, template);

            CommunicationModel loaded = new CommunicationModel();
            loaded.LoadEthernet(template, 0);
            Assert.Equal("127.0.0.9", loaded.IpEthernet);
            Assert.Equal("255.255.0.0", loaded.NetworkMask);
            Assert.Equal("127.0.0.254", loaded.IpGateway);
        }
    }
}
