/*
 * Drives the view models of the binary panels on a new configuration from the shared fixture and
 * checks what their OK command writes. User labels go into DOI descriptions of the CTRL device.
 * Input timing settings go into the active binary input setting, which must survive a Save As
 * followed by an Open. InputsPanel and Doi build a panel, or find a DOI, from a
 * TreeViewBinaryViewModel. MessageBoxRecorder records the message boxes, and its SaveFileName
 * answers the save dialog.
 */
using System.IO;
using System.Linq;
using Components.Base.Objects;
using Components.Binary.Model;
using Components.Binary.ViewModel;
using IEC61850.SCL;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.Binary
{
    /// <summary>
    /// The binary tab's panels of board D (B4: inputs 17 to 22, outputs 17 to 24), joined as
    /// TreeViewBinaryUserControl joins them: user labels go into the DOIs of the configuration,
    /// the inputs' debounce, pickup and dropoff settings into its REASON_BINARY_INPUTS section.
    /// </summary>
    [Collection("TempFolder")]
    public class BinaryTests : IClassFixture<NewConfigurationFixture>
    {
        private readonly NewConfigurationFixture fixture;

        public BinaryTests(NewConfigurationFixture fixture)
        {
            this.fixture = fixture;
        }

        private static BinaryInputsViewModel InputsPanel(TreeViewBinaryViewModel tree)
        {
            var viewModel = new BinaryInputsViewModel();
            // The panel gets slot D's inputs for the part number's Cortec, the configuration
            // version flag and the tree's binary input setting. A tree built after reopening
            // therefore reads the values of the reopened file.
            viewModel.Load(tree.GetDevice("CTRL"), Utility.GetInputs("D", tree.Cortec()), "D", tree.IsBaseConfigVersion(), tree.GetBinaryInputSetting());
            return viewModel;
        }

        private static tDOI Doi(TreeViewBinaryViewModel tree, string lnType, string name)
        {
            // Single throws when the device has no LN of that type, or several, or no DOI of that
            // name, or several, so a mismatch fails the test at this call.
            return tree.GetDevice("CTRL").LN.Single(o => o.lnType == lnType).DOI.Single(o => o.name == name);
        }

        [Fact]
        public void InputsPanel_AppliesADebounceTimeToAllAndAPickupTime_SavedAsCidAndOpenedAgain()
        {
            var box = MessageBoxRecorder.Register();
            var tree = new TreeViewBinaryViewModel();
            var viewModel = InputsPanel(tree);
            var component = new BinaryInputComponentViewModel();
            // The component works on the rows of viewModel.Data, so its bulk edits reach the rows
            // that OkCommand saves.
            component.Load(viewModel.Data);
            bool updated = false;
            viewModel.DataUpdated += (sender, e) => updated = true;

            Assert.Equal(new[] { "1 - Ind17", "2 - Ind18", "3 - Ind19", "4 - Ind20", "5 - Ind21", "6 - Ind22" }, viewModel.Data.Select(o => o.Input));
            BinaryInput ind17 = viewModel.Data[0];
            // These are the new configuration's defaults: debounce 11, pickup 100, dropoff 100,
            // with debounce disabled.
            Assert.Equal(new[] { 11, 100, 100 }, new[] { ind17.DebounceTime.Value, ind17.PickupTime.Value, ind17.DropoffTime.Value });
            Assert.False(ind17.DebounceTime.Enabled);

            // Debounce is enabled on every input before the global value is applied. The reopened
            // input 6 then shows debounce enabled with a value of 20.
            component.EnableAllInputs("debounceTime");
            component.DebounceTimeGlobalValue = 20;
            component.ApplyAll("debounceTime");
            ind17.UserLabel = "Breaker open";
            viewModel.Data[1].PickupTime.Enabled = true;
            viewModel.Data[1].PickupTime.Value = 250;
            Assert.True(component.ValidateBinaryInputs());
            viewModel.OkCommand.Execute(null);

            Assert.True(updated);
            Assert.Equal("Breaker open", Doi(tree, "BININ", "Ind17").desc);
            // Save As writes the private section into the .cid; Open reads it back for the panel.
            box.SaveFileName = Path.Combine(fixture.Folder, "binary.cid");
            Assert.True(fixture.MainWindow.SaveFileAs());
            // After the open, the reopened file is the configuration that the new tree and
            // Parameters.ActiveBinaryInputSetting read below.
            NewConfigurationFixture.OpenFile(box.SaveFileName).UnregisterEvents();

            Assert.Empty(box.Errors);
            var reopened = InputsPanel(new TreeViewBinaryViewModel());
            Assert.Equal(new[] { true, true }, new[] { reopened.Data[5].DebounceTime.Enabled, reopened.Data[1].PickupTime.Enabled });
            Assert.Equal(new[] { 20, 100, 250 }, new[] { reopened.Data[5].DebounceTime.Value, reopened.Data[5].PickupTime.Value, reopened.Data[1].PickupTime.Value });
            Assert.Equal("Breaker open", reopened.Data[0].UserLabel);
            tBinaryInputs read = Parameters.ActiveBinaryInputSetting.BinaryInputSettings;
            // BinaryInput1 is outside this panel, which holds inputs 17 to 22. ApplyAll therefore
            // left it disabled at 11, although the panel's rows all got 20.
            Assert.Equal(new[] { 0, 11 }, new[] { read.BinaryInput1.debounceEnable, read.BinaryInput1.debounceTime });
        }

        [Fact]
        public void OutputsPanel_SavesAChangedLabelIntoItsDoi()
        {
            MessageBoxRecorder.Register();
            var tree = new TreeViewBinaryViewModel();
            var viewModel = new BinaryOutputsViewModel("D");
            viewModel.Load(tree.GetDevice("CTRL"), Utility.GetOutputs("D", tree.Cortec()));
            bool updated = false, ended = false;
            viewModel.DataUpdated += (sender, e) => updated = true;
            viewModel.EditEnded += (sender, e) => ended = true;

            // Slot D has 8 outputs, and each row is numbered from 1 and carries its Ind name, so
            // row 2 is Ind18.
            Assert.Equal(8, viewModel.Data.Count);
            Assert.Equal("2 - Ind18", viewModel.Data[1].Input);
            viewModel.OkCommand.Execute(null);
            // With nothing changed, OK ends the edit without raising DataUpdated. A changed label
            // then raises it and is written to the CMDOUT DOI.
            Assert.False(updated);
            Assert.True(ended);

            viewModel.Data[1].UserLabel = "Trip";
            viewModel.OkCommand.Execute(null);
            Assert.True(updated);
            Assert.Equal("Trip", Doi(tree, "CMDOUT", "Ind18").desc);
        }
    }
}
