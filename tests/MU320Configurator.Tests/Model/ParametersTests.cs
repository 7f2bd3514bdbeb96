/*
 * Tests Parameters.GetIpAddressList and NetworkConfigurationChanged on the class fixture's
 * configuration. SetIpAddress writes addresses straight into the SCL Communication section, the
 * same place the two methods read from. The fixture's configuration is shared by the class's
 * tests, so Dispose restores both addresses and redundancyType after each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IEC61850.SCL;
using MU320Configurator.Model;
using Xunit;

namespace MU320Configurator.Tests.Model
{
    /// <summary>
    /// The device addresses of the configuration, which sending compares with the baseline taken
    /// when it was opened (to warn that the device's address changes) and connecting tries. The
    /// part number's twelfth character, 'B', lists Ethernet_2 only without network redundancy.
    /// </summary>
    [Collection("TempFolder")]
    public class ParametersTests : IClassFixture<NewConfigurationFixture>, IDisposable
    {
        public ParametersTests(NewConfigurationFixture fixture)
        {
        }

        public void Dispose()
        {
            // These are the starting addresses the first test asserts. Restoring them makes
            // NetworkConfigurationChanged false again for the next test.
            SetIpAddress("Ethernet_1", "127.0.0.1");
            SetIpAddress("Ethernet_2", "127.0.1.1");
            Parameters.ActiveConfiguration.PrivateParameters.NetworkRedundancyConfiguration.redundancyType = 0;
        }

        private static void SetIpAddress(string apName, string ipAddress)
        {
            // Searches the ConnectedAP entries of every subnetwork by apName; First throws if no
            // entry matches.
            tConnectedAP connectedAP = Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork
                .SelectMany(o => o.ConnectedAP).First(o => o.apName == apName);
            // Only the address's P element of type IP is changed.
            connectedAP.Address.P.First(o => o.type == "IP").Value = ipAddress;
        }

        [Fact]
        public void WithoutNetworkRedundancy_BothPortsAreListedAndCompared()
        {
            Assert.Equal(new Dictionary<string, string> { { "Ethernet_1", "127.0.0.1" }, { "Ethernet_2", "127.0.1.1" } },
                Parameters.GetIpAddressList());
            Assert.False(Parameters.NetworkConfigurationChanged());

            // With redundancy off, changing Ethernet_2 alone is enough to count as a change.
            SetIpAddress("Ethernet_2", "127.0.1.2");

            Assert.True(Parameters.NetworkConfigurationChanged());
        }

        [Fact]
        public void WithNetworkRedundancy_Ethernet2IsNeitherListedNorCompared()
        {
            // A redundancyType of 1 turns network redundancy on. Dispose sets it back to 0, the
            // value under which Ethernet_2 is listed.
            Parameters.ActiveConfiguration.PrivateParameters.NetworkRedundancyConfiguration.redundancyType = 1;

            Assert.Equal(new[] { "Ethernet_1" }, Parameters.GetIpAddressList().Keys);
            SetIpAddress("Ethernet_2", "127.0.1.2");
            // A changed Ethernet_2 is ignored while redundancy is on; only Ethernet_1 counts.
            Assert.False(Parameters.NetworkConfigurationChanged());
            SetIpAddress("Ethernet_1", "127.0.0.2");
            Assert.True(Parameters.NetworkConfigurationChanged());
        }
    }
}
