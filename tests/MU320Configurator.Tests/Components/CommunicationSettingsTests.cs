using System.Xml.Linq;
using Components.Communication.Objects;
using Components.Communication.Util;
using Xunit;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// The communication settings kept in the settings file beside the program. The device address
    /// stays 127.0.0.1 and the protocol SSH, so tests that connect meanwhile are not disturbed; the
    /// settings are put back afterwards. Tests that change the settings share this collection.
    /// </summary>
    [Collection("CommunicationSettings")]
    public class CommunicationSettingsTests
    {
        [Fact]
        public void SettingsAreKeptInTheFileAndAChangeDropsTheParameters()
        {
            CommunicationParameters previous = new CommunicationParameters();
            previous.GetParametersFromSettings();
            try
            {
                Settings.Protocol = CommunicationProtocol.TCP;
                Settings.IpAddress = "127.0.0.1";
                Settings.Port = "3";
                Settings.Speed = "9600";
                Settings.DataBits = "7";
                Settings.Parity = "E";
                Settings.StopBits = "2";

                XElement file = XDocument.Load(Settings.FileName).Root;
                Assert.Equal("9600", file.Element("Speed").Value);
                Assert.Equal(CommunicationProtocol.SSH, Settings.Protocol);
                Assert.Equal("127.0.0.1", Settings.IpAddress);
                Assert.Equal("3", Settings.Port);
                Assert.Equal("9600", Settings.Speed);
                Assert.Equal("7", Settings.DataBits);
                Assert.Equal(2, Constants.Parity[Settings.Parity]);
                Assert.Equal("2", Settings.StopBits);

                CommunicationParameters current = new CommunicationParameters();
                current.GetParametersFromSettings();
                CommunicationParameters again = new CommunicationParameters();
                again.GetParametersFromSettings();
                Assert.True(current != previous);
                Assert.True(current == again);
            }
            finally
            {
                Settings.Protocol = previous.Protocol;
                Settings.IpAddress = previous.IpAddress;
                Settings.Port = previous.Port;
                Settings.Speed = previous.Speed;
                Settings.DataBits = previous.DataBits;
                Settings.Parity = previous.Parity;
                Settings.StopBits = previous.StopBits;
            }
        }
    }
}
