using System.Linq;
using Components.Binary.ViewModel;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.Binary
{
    /// <summary>
    /// The user labels of a board's binary outputs, edited in the binary outputs panel.
    /// </summary>
    public class BinaryOutputsTests
    {
        [Fact]
        public void OutputsAreNumberedAndTheirLabelsSavedIntoTheDois()
        {
            tLDevice device = BinaryInputsTests.Device("CMDOUT", "Ind3", "Ind7");
            BinaryOutputsViewModel viewModel = new BinaryOutputsViewModel("Slot");
            bool updated = false, ended = false;
            viewModel.DataUpdated += (sender, e) => updated = true;
            viewModel.EditEnded += (sender, e) => ended = true;

            viewModel.Load(device, new[] { 3, 5, 7 });
            Assert.Equal(new[] { "1 - Ind3", "2 - Ind7" }, viewModel.Data.Select(o => o.Input));

            viewModel.OkCommand.Execute(null);
            Assert.False(updated);
            Assert.True(ended);

            viewModel.Data[1].UserLabel = "Trip";
            viewModel.OkCommand.Execute(null);
            Assert.True(updated);
            Assert.Equal("Trip", device.LN[0].DOI[1].desc);
        }
    }
}
