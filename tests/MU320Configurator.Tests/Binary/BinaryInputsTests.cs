using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Components.Base.Objects;
using Components.Binary.Model;
using Components.Binary.ViewModel;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.Binary
{
    /// <summary>
    /// The binary inputs of a board edited in the binary inputs panel: user labels go into the
    /// DOIs, the debounce, pickup and dropoff settings into the REASON_BINARY_INPUTS private section.
    /// </summary>
    public class BinaryInputsTests
    {
        internal static tLDevice Device(string lnType, params string[] doiNames)
        {
            tLN ln = new tLN() { lnType = lnType, lnClass = "GGIO", prefix = lnType, inst = "1", DOI = doiNames.Select(o => new tDOI() { name = o }).ToArray() };
            return new tLDevice() { inst = "CTRL", LN = new[] { ln } };
        }

        [Fact]
        public void InputsAreEditedAndTheirSettingsSavedAndReadBack()
        {
            tLDevice device = Device("BININ", "Ind1", "Ind2", "Ind17");
            XmlElement section = new XmlDocument().CreateElement("eVN", "BinaryInputs", tBinaryInputs.VendorNamespace);
            tPrivate data = new tPrivate() { type = "REASON_BINARY_INPUTS", Any = new XmlNode[] { section } };
            List<int> inputs = new List<int>() { 1, 5, 17 };
            BinaryInputSetting setting = new BinaryInputSetting(data, inputs);
            BinaryInputsViewModel viewModel = new BinaryInputsViewModel();
            bool updated = false;
            viewModel.DataUpdated += (sender, e) => updated = true;

            viewModel.Load(device, inputs.ToArray(), "Slot", false, setting);
            Assert.Equal(new[] { "1 - Ind1", "2 - Ind17" }, viewModel.Data.Select(o => o.Input));
            BinaryInput ind17 = viewModel.Data[1];
            Assert.Equal(new[] { 11, 100, 100 }, new[] { ind17.DebounceTime.Value, ind17.PickupTime.Value, ind17.DropoffTime.Value });
            Assert.False(ind17.DebounceTime.Enabled);

            viewModel.Data[0].UserLabel = "Breaker open";
            ind17.DebounceTime.Enabled = true;
            ind17.DebounceTime.Value = 20;
            viewModel.Save();

            Assert.True(updated);
            Assert.Equal("Breaker open", device.LN[0].DOI[0].desc);
            Assert.True(ind17.TimeChanged);
            Assert.False(viewModel.Data[0].TimeChanged);
            setting.Save();

            tBinaryInputs read = new BinaryInputSetting(data, inputs).BinaryInputSettings;
            Assert.Equal(new[] { 1, 20, 0, 100, 0, 100 }, new[] { read.BinaryInput17.debounceEnable, read.BinaryInput17.debounceTime, read.BinaryInput17.pickupEnable, read.BinaryInput17.pickupTime, read.BinaryInput17.dropoffEnable, read.BinaryInput17.dropoffTime });
            Assert.Equal(11, read.BinaryInput1.debounceTime);
            Assert.Null(read.BinaryInput2);
        }
    }
}
