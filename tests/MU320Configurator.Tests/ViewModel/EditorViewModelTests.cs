using System.Collections.Generic;
using System.Linq;
using Components.Communication.Util;
using Components.Dataset.Model;
using Components.Logic.Model;
using Components.Logic.Util;
using Components.Logic.ViewModel;
using IEC61850.SCL;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// Editors whose OK does more than hand the fields to one model call, on a new configuration.
    /// </summary>
    [Collection("TempFolder")]
    public class EditorViewModelTests : IClassFixture<NewConfigurationFixture>
    {
        public EditorViewModelTests(NewConfigurationFixture fixture)
        {
        }

        /// <summary>
        /// A new configuration holds no manual daylight saving dates: choosing manual dates takes
        /// copies of the template's nodes and writes the edited dates into them. Equal start and
        /// end are refused.
        /// </summary>
        [Fact]
        public void ManualDaylightSavingDatesAreWrittenAndEqualDatesRefused()
        {
            var box = MessageBoxRecorder.Register();
            var editor = new LocalTimeSettingsViewModel();
            Assert.False(editor.Synchronization.ManualDst);

            Synchronization dst = editor.Synchronization;
            dst.DisableDst = dst.AutoDst = false;
            dst.ManualDst = true;
            dst.StartWeek = dst.EndWeek = 2;
            dst.StartDayOfWeek = dst.EndDayOfWeek = 7;
            dst.StartMonth = dst.EndMonth = 10;
            editor.OkCommand.Execute(null);

            Assert.Single(box.Errors);
            Assert.False(new LocalTimeSettingsViewModel().Synchronization.ManualDst);

            dst.EndMonth = 2;
            dst.EndHour = 1;
            editor.OkCommand.Execute(null);

            Synchronization saved = new LocalTimeSettingsViewModel().Synchronization;
            Assert.True(saved.ManualDst);
            Assert.Equal(new[] { 2, 7, 10, 2, 7, 2, 1 }, new[] { saved.StartWeek, saved.StartDayOfWeek, saved.StartMonth, saved.EndWeek, saved.EndDayOfWeek, saved.EndMonth, saved.EndHour });
            tDOI template = Parameters.DefaultConfiguration.GetLDevice("BASE").LN.Single(o => o.lnClass == "LTIM").DOI.Single(o => o.name == "TmChgStdTm");
            Assert.Equal("0", template.SDI[0].DAI.Single(o => o.name == "hr").Val[0].Value);
        }

        /// <summary>
        /// The edited GOOSE block replaces the stored one; the fast GOOSE's minimum time must lie
        /// in the driver's fast range.
        /// </summary>
        [Fact]
        public void EditedGooseBlockIsStoredAndMinimumTimeOutOfRangeRefused()
        {
            var box = MessageBoxRecorder.Register();
            var editor = new GOOSETransmitViewModel();
            editor.SelectedGooseTransmit = editor.GooseTransmitItemSource.Single(o => o.MessageName == "FastGOOSE1");
            editor.EditGooseTransmit();

            editor.GooseTransmit.Description = "Bay 7 trips";
            editor.GooseTransmit.MinimumTime = 10;
            string focused = null;
            editor.FocusRequested += (s, e) => focused = e.Parameters[0].ToString();
            editor.OkCommand.Execute(null);

            Assert.Equal("textbox_MinTime", focused);
            Assert.Single(box.Errors);

            editor.GooseTransmit.MinimumTime = 3;
            editor.OkCommand.Execute(null);

            GOOSETransmitObject stored = new GOOSE(Parameters.ActiveConfiguration.GetLDevice("CTRL")).LoadGOOSETransmit().Single(o => o.MessageName == "FastGOOSE1");
            Assert.Equal("Bay 7 trips", stored.Description);
            Assert.Equal(3, stored.MinimumTime);
            Assert.Single(box.Errors);
        }

        /// <summary>
        /// A new prefix renames the breaker node in the configuration, in the dataset members that
        /// point to it and in its logic.
        /// </summary>
        [Fact]
        public void BreakerPrefixRenamesTheNodeItsDatasetMembersAndItsLogic()
        {
            XcbrLogic logic = Parameters.ActiveStructuredTextConfiguration.LnList.OfType<XcbrLogic>().First(o => o.ln.ldInst == "CB01");
            tDataSet dataset = Parameters.ActiveConfiguration.GetLDevice("CTRL").LN0.DataSet[0];
            dataset.FCDA = dataset.FCDA.Concat(new[] { new tFCDA { ldInst = "CB01", lnClass = "XCBR", lnInst = logic.ln.inst, doName = "Pos", daName = "stVal", fc = "ST" } }).ToArray();

            var board = new XcbrBoardViewModel();
            board.Load(logic);
            board.Prefix = "QA";

            Assert.True(board.SavePrefix());
            Assert.Equal("QA", Parameters.ActiveConfiguration.GetLDevice("CB01").LN.Single(o => o.lnClass == "XCBR" && o.inst == logic.ln.inst).prefix);
            Assert.Equal("QA", dataset.FCDA.Last().prefix);
            Assert.Equal("QAXCBR" + logic.ln.inst, board.XCBRLogic.ln.name);
            Assert.StartsWith("CB01/QAXCBR" + logic.ln.inst + ".Pos", board.PosInput1.dataAttribute.fullName);
            Assert.False(board.SavePrefix());
        }

        /// <summary>
        /// The sampled values tree lists each analog device with its control blocks; a block's
        /// editor saves into the device the tree node names.
        /// </summary>
        [Fact]
        public void SampledValueBlockOfTheTreeIsEditedInItsDevice()
        {
            MessageBoxRecorder.Register();
            var tree = new TreeViewSampledValuesViewModel();
            Assert.Equal(new[] { "MU01", "MU02" }, tree.Items.Select(o => o.Text));

            SampledValuesHierarchicalObjectViewModel block = tree.Items[1].Children.First(o => o.Data.SampledValue.Enabled);
            Assert.False(block.HasItems);
            var editor = new SampledValuesViewModel(block);
            editor.SMVID = "Bay7_MU02";
            editor.OkCommand.Execute(null);

            Assert.Contains(new SampledValue("MU02").LoadSampledValues(), o => o.MessageName == block.Text && o.SMVID == "Bay7_MU02");
            Assert.DoesNotContain(new SampledValue("MU01").LoadSampledValues(), o => o.SMVID == "Bay7_MU02");
        }

        /// <summary>
        /// The IED tab's simple editors and the power system's: each OK writes its section of the
        /// active configuration.
        /// </summary>
        [Fact]
        public void IedEditorsWriteTheirSections()
        {
            MessageBoxRecorder.Register();

            // The power system tree lists the analog devices; each opens its editor.
            var powerTree = new TreeViewPowerSystemViewModel();
            Assert.Equal(new[] { "MU01", "MU02" }, powerTree.Items.Select(o => o.Text));
            var power = new PowerSystemViewModel(powerTree.Items[0].Text, powerTree.Items[0].BoardDescription);
            power.PowerSystem.NominalFrequency.ParameterValue = 50;
            power.OkCommand.Execute(null);
            var storedPower = new PowerSystem("MU01");
            storedPower.Load();
            Assert.Equal(50, storedPower.NominalFrequency.ParameterValue);

            var time = new TimeSourceViewModel { TimeSource = 1 };
            Assert.True(time.IsPTP);
            time.Synchronization.AnnounceReceiptTimeout = "3";
            time.Synchronization.DomainNumber = 4;
            time.OkCommand.Execute(null);
            var storedTime = new TimeSourceViewModel();
            Assert.Equal(new[] { 1, 4 }, new[] { storedTime.TimeSource, storedTime.Synchronization.DomainNumber });

            var simulate = new MU320Configurator.ViewModel.Objects.SimulateViewModel();
            bool simulated = !simulate.IsReceiveSimulatedGOOSEEnabled;
            simulate.IsReceiveSimulatedGOOSEEnabled = simulated;
            simulate.OkCommand.Execute(null);
            Assert.Equal(simulated, new MU320Configurator.ViewModel.Objects.SimulateViewModel().IsReceiveSimulatedGOOSEEnabled);

            var mode = new MU320Configurator.ViewModel.Objects.ModeBehaviorViewModel();
            Assert.Equal(new[] { "1", "2" }, new[] { mode.TestInput, mode.BlockedInput });
            string ctrlMode = mode.ModeItemSource.Last(o => o != mode.CTRLMode);
            mode.CTRLMode = ctrlMode;
            mode.OkCommand.Execute(null);
            Assert.Equal(ctrlMode, new MU320Configurator.ViewModel.Objects.ModeBehaviorViewModel().CTRLMode);

            var fuse = new VTFuseFailureViewModel();
            Assert.True(fuse.IsMU01Enabled);
            string input = fuse.InputItemSource.Keys.Last(o => o != fuse.InputsMU01["2"]);
            fuse.InputsMU01["2"] = input;
            fuse.OkCommand.Execute(null);
            Assert.Equal(input, new VTFuseFailureViewModel().InputsMU01["2"]);
        }

        /// <summary>
        /// The network editor of a part number with redundant ports: PRP is kept in the private
        /// parameters, with the one channel supervision node it takes in the base device; no
        /// redundancy brings all of them back.
        /// </summary>
        [Fact]
        public void PrpRedundancyIsKeptWithItsChannelSupervision()
        {
            var editor = new CommunicationViewModel();
            Assert.True(editor.IsNetworkRedudancyEnabled());
            editor.Communication.NetworkRedundancy = NetworkRedundancyType.PRP;
            editor.SaveNetworkRedundancyPrivateData();

            Assert.Equal(NetworkRedundancyType.PRP, new CommunicationViewModel().Communication.NetworkRedundancy);
            // The new PRP block keeps its defaults (entry forget time 40 x 10 ms), and a save writes
            // back the values it read.
            var reopened = new CommunicationViewModel();
            Assert.Equal("400", reopened.Communication.EntryForgetTime);
            reopened.SaveNetworkRedundancyPrivateData();
            Assert.Equal("400", new CommunicationViewModel().Communication.EntryForgetTime);
            Assert.Equal(editor.PRP_LCCHs().Select(o => o.inst), Parameters.ActiveConfiguration.GetLDevice("BASE").LN.Where(o => o.lnClass == "LCCH").Select(o => o.inst));

            editor.Communication.NetworkRedundancy = NetworkRedundancyType.NONE;
            editor.SaveNetworkRedundancyPrivateData();
            Assert.Equal(editor.NoNetworkRedundancyLCCHs().Count, Parameters.ActiveConfiguration.GetLDevice("BASE").LN.Count(o => o.lnClass == "LCCH"));
        }

        /// <summary>
        /// A calculated neutral has no VT fuse input; the other inputs, also those of the second
        /// device, are still saved, even when an instance is missing from the loaded inputs. The
        /// model, loaded again for the report, keeps both devices.
        /// </summary>
        [Fact]
        public void FuseInputsAreSavedWithTheNeutralVoltageCalculated()
        {
            MessageBoxRecorder.Register();
            var power = new PowerSystemViewModel("MU01", "MU01");
            power.PowerSystem.PotentialNeutral = 1;
            power.OkCommand.Execute(null);

            var fuse = new VTFuseFailureViewModel();
            Assert.Equal("---", fuse.InputsMU01["4"]);
            string input = fuse.InputItemSource.Keys.Last(o => o != fuse.InputsMU02["1"]);
            fuse.InputsMU02["1"] = input;
            fuse.InputsMU01.Remove("4");
            fuse.OkCommand.Execute(null);

            Assert.Equal(input, new VTFuseFailureViewModel().InputsMU02["1"]);
            var model = new VTFuseFailure();
            model.LoadVTFuseFailure();
            Assert.True(model.IsNeutral1Calc);
            Assert.Equal(2, model.LoadPDFSection().Fields.Count);
        }

        /// <summary>
        /// The driver's fast GOOSE, once disabled, stays listed and is enabled again under its own
        /// name, also when the list's selection moved while it was edited.
        /// </summary>
        [Fact]
        public void DisabledFastGooseIsEnabledAgainUnderItsName()
        {
            var box = MessageBoxRecorder.Register();
            var editor = new GOOSETransmitViewModel();
            editor.SelectedGooseTransmit = editor.GooseTransmitItemSource.Single(o => o.MessageName == "FastGOOSE1");
            editor.EditGooseTransmit();
            editor.GooseTransmit.Enabled = false;
            editor.OkCommand.Execute(null);
            Assert.DoesNotContain(new GOOSE(Parameters.ActiveConfiguration.GetLDevice("CTRL")).LoadGOOSETransmit(), o => o.Enabled);

            editor.SelectedGooseTransmit = editor.GooseTransmitItemSource.Single(o => o.MessageName == "FastGOOSE1");
            editor.EditGooseTransmit();
            editor.SelectedGooseTransmit = null;
            editor.GooseTransmit.Enabled = true;
            editor.OkCommand.Execute(null);

            Assert.Empty(box.Errors);
            Assert.Contains(new GOOSE(Parameters.ActiveConfiguration.GetLDevice("CTRL")).LoadGOOSETransmit(), o => o.MessageName == "FastGOOSE1" && o.Enabled);
        }

        /// <summary>
        /// A disconnector's open block latches with the reset that its board loads, negated as
        /// the logic holds it, and keeps it through the latch editor.
        /// </summary>
        [Fact]
        public void DisconnectorBlockKeepsItsNegatedReset()
        {
            var tree = new TreeViewLogicViewModel();
            var board = new XSWIBoardViewModel();
            board.Load(tree.GetLnLogic(tree.GetXswiLogicNames()[0]));
            LogicBase reset = board.Loc;
            board.BlkOpn.isLatchEnabled = true;
            board.BlkOpn.SetLatchReset(new List<LogicElement> { new LogicElement(reset, true) });

            var block = new BlockOutputViewModel();
            block.Load(board.BlkOpn);
            var latch = new LogicLatchViewModel { LogicLnList = tree.GetLogicLnList(), Latch = block.GetLatchObject() };
            block.SaveLatch(latch.Latch);

            LogicElement saved = Assert.Single(board.BlkOpn.GetLatchReset());
            Assert.True(saved.isNot);
            Assert.Same(reset, saved.Element);
        }

        /// <summary>
        /// A monitoring node's output (data model board) takes the inputs and the operator its
        /// editor holds, and the logic of the configuration writes the new equation.
        /// </summary>
        [Fact]
        public void MonitoringOutputEquationIsWrittenIntoTheLogic()
        {
            Parameters.MustSave = false;
            var tree = new TreeViewLogicViewModel();
            var board = new DataModelBoardViewModel();
            board.Load(tree.GetLnLogic(tree.GetSimgLogicNames()[0]));
            var output = new GenericOutputViewModel();
            output.Load(board.LogicEquations[0]);

            var inputs = new LogicInputSelectionViewModel { LogicLnList = tree.GetLogicLnList(), SelectedGroup = LogicPreFilters.BINARY_IN };
            inputs.Inputs = output.GetLogicElements();
            Assert.True(inputs.AddInput(inputs.OperandsItemSource[0]));
            Assert.True(inputs.AddInput(inputs.OperandsItemSource[1]));
            output.SaveInputs(inputs.Inputs);
            output.SaveOperators(LogicOperator.AND);
            board.OkButtonClick();

            Assert.True(Parameters.MustSave);
            Assert.Contains("CTRL/SIMG1.InsAlm.stVal := CTRL/BININGGIO1.Ind1.stVal AND CTRL/BININGGIO1.Ind2.stVal", Parameters.ActiveStructuredTextConfiguration.Serialize());
        }
    }
}
