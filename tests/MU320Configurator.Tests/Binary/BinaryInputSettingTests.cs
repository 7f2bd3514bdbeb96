using System.Collections.Generic;
using System.Xml;
using Components.Binary.Model;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.Binary
{
    /// <summary>
    /// The debounce, pickup and dropoff settings of the binary inputs, kept in the
    /// REASON_BINARY_INPUTS private section of the configuration.
    /// </summary>
    public class BinaryInputSettingTests
    {
        [Fact]
        public void DefaultSettingsAreChangedSavedAndReadBack()
        {
            XmlElement empty = new XmlDocument().CreateElement("eVN", "BinaryInputs", tBinaryInputs.VendorNamespace);
            tPrivate data = new tPrivate() { type = "REASON_BINARY_INPUTS", Any = new XmlNode[] { empty } };
            List<int> inputs = new List<int>() { 1, 17 };

            BinaryInputSetting setting = new BinaryInputSetting(data, inputs);
            Assert.Equal(11, setting.BinaryInputSettings.BinaryInput17.debounceTime);
            Assert.Null(setting.BinaryInputSettings.BinaryInput2);
            setting.UpdateDebounceSettings(1, 20);
            setting.Save();

            Assert.Equal("eVN:BinaryInputs", data.Any[0].Name);
            tBinaryInputs read = new BinaryInputSetting(data, inputs).BinaryInputSettings;
            foreach (tBinaryInput input in new[] { read.BinaryInput1, read.BinaryInput17 })
            {
                Assert.Equal(new[] { 1, 20, 0, 100, 0, 100 }, new[] { input.debounceEnable, input.debounceTime, input.pickupEnable, input.pickupTime, input.dropoffEnable, input.dropoffTime });
            }
            Assert.Null(read.BinaryInput2);
        }
    }
}
