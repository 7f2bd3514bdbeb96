using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IEC61850.SCL;
using MU320Configurator.Model;
using MU320DriverBase;
using Xunit;

namespace MU320Configurator.Tests.Model
{
    /// <summary>
    /// The device addresses of a configuration opened as MainWindowViewModel.OpenConfig opens it:
    /// the 6.2 driver writes the template of the part number, which is loaded as the active
    /// configuration and taken as the network baseline.
    /// </summary>
    [Collection("TempFolder")]
    public class ParametersTests : IDisposable
    {
        /// <summary>
        /// The device stand-in's part number; its twelfth character, 'B', lists Ethernet_2 only
        /// without network redundancy.
        /// </summary>
        private const string PartNumber = "MU320A1B3B4B5B6P1P1N1A04A";

        private readonly string workDir = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));

        public ParametersTests()
        {
            Directory.CreateDirectory(workDir);
            string fileName = Path.Combine(workDir, "configuration.cid");
            Parameters.ConfigVersion = 6.2m;
            Assert.True(DriverUtility.LoadDriver(Parameters.ConfigVersion).GenerateTemplate(fileName, PartNumber));
            Parameters.ActiveConfiguration = new Configuration(fileName);
            Parameters.SetActiveNetworkConfiguration();
        }

        public void Dispose()
        {
            Parameters.ActiveConfiguration = null;
            Directory.Delete(workDir, true);
        }

        private static void SetIpAddress(string apName, string ipAddress)
        {
            tConnectedAP connectedAP = Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork
                .SelectMany(o => o.ConnectedAP).First(o => o.apName == apName);
            connectedAP.Address.P.First(o => o.type == "IP").Value = ipAddress;
        }

        [Fact]
        public void GetIpAddressList_ListsBothPortsOfTheConfiguration()
        {
            Assert.Equal(new Dictionary<string, string> { { "Ethernet_1", "127.0.0.1" }, { "Ethernet_2", "127.0.1.1" } },
                Parameters.GetIpAddressList());
        }

        [Fact]
        public void NetworkConfigurationChanged_OnlyWhenAnAddressDiffersFromTheBaseline()
        {
            Assert.False(Parameters.NetworkConfigurationChanged());

            SetIpAddress("Ethernet_2", "127.0.1.2");

            Assert.True(Parameters.NetworkConfigurationChanged());
        }

        [Fact]
        public void WithNetworkRedundancy_Ethernet2IsNeitherListedNorCompared()
        {
            Parameters.ActiveConfiguration.PrivateParameters.NetworkRedundancyConfiguration.redundancyType = 1;

            Assert.Equal(new[] { "Ethernet_1" }, Parameters.GetIpAddressList().Keys);
            SetIpAddress("Ethernet_2", "127.0.1.2");
            Assert.False(Parameters.NetworkConfigurationChanged());
            SetIpAddress("Ethernet_1", "127.0.0.2");
            Assert.True(Parameters.NetworkConfigurationChanged());
        }
    }
}
