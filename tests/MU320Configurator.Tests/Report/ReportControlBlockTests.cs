/*
 * Exercises report control blocks in two ways. Through the report panel's view model, on the
 * fixture configuration's CTRL device as found by TreeViewReportGooseViewModel, and through
 * ReportControlBlockModel, on small tLDevice objects built by Device. The panel's commands write
 * into LN0.ReportControl of the device they were given, so the assertions read those SCL objects
 * directly.
 */
using System.Linq;
using Components.ReportControlBlock.Model;
using Components.ReportControlBlock.Objects;
using Components.ReportControlBlock.ViewModel;
using IEC61850.SCL;
using MU320Configurator.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.Report
{
    /// <summary>
    /// The report control blocks of a device's LN0 as the report panel adds, edits and removes them.
    /// </summary>
    [Collection("TempFolder")]
    public class ReportControlBlockTests : IClassFixture<NewConfigurationFixture>
    {
        public ReportControlBlockTests(NewConfigurationFixture fixture)
        {
        }

        private static tLDevice Device(params tReportControl[] reports)
        {
            // LN0 gets the given reports and one dataset, DigInput, for reports to refer to.
            return new tLDevice() { inst = "CTRL", LN0 = new tLN0() { ReportControl = reports, DataSet = new[] { new tDataSet() { name = "DigInput" } } } };
        }

        /// <summary>
        /// The report panel of the GOOSE/report tab on the configuration's CTRL device.
        /// </summary>
        [Fact]
        public void BlockIsAddedAndEditedInThePanel()
        {
            // The recorder is registered before the view model can show any message.
            MessageBoxRecorder.Register();
            var tree = new TreeViewReportGooseViewModel();
            tLDevice device = tree.GetDevice("CTRL");
            ReportControlBlockViewModel viewModel = new ReportControlBlockViewModel(device, tree.ConfReportControl);
            Assert.Equal(new[] { "DigInput" }, viewModel.DatasetItemSource);

            viewModel.NewReportCommand.Execute(null);
            viewModel.MessageName = "Brcb";
            viewModel.Dataset = "DigInput";
            viewModel.IsBuffered = true;
            viewModel.BufferTime = "50";
            viewModel.NumInstances = "2";
            viewModel.IntegrityTrigger = true;
            viewModel.IntegrityPeriod = "2000";
            // OK writes the new block into LN0.ReportControl.
            viewModel.OkCommand.Execute(null);

            tReportControl saved = device.LN0.ReportControl.Single(o => o.name == "Brcb");
            // The new block has confRev 1, is buffered with bufTime 50, is indexed with
            // RptEnabled.max 2 from NumInstances "2", has intgPd 2000, and has no rptID. The text
            // fields become unsigned numbers.
            Assert.Equal(new object[] { 1u, true, 50u, true, 2u, 2000u, null }, new object[] { saved.confRev, saved.buffered, saved.bufTime, saved.indexed, saved.RptEnabled.max, saved.intgPd, saved.rptID });
            // Only period (from the integrity trigger) and gi are set; gi is on even though the
            // test never sets it.
            Assert.Equal(new[] { false, false, false, true, true }, new[] { saved.TrgOps.dchg, saved.TrgOps.qchg, saved.TrgOps.dupd, saved.TrgOps.period, saved.TrgOps.gi });
            Assert.True(saved.OptFields.bufOvfl && !saved.OptFields.seqNum);

            // The list holds only the new block; Single fails otherwise.
            viewModel.SelectedReport = viewModel.ReportItemSource.Single();
            viewModel.EditReportCommand.Execute(null);
            viewModel.MessageName = "Brcb2";
            viewModel.IntegrityTrigger = false;
            viewModel.GiTrigger = false;
            viewModel.OkCommand.Execute(null);

            Assert.Equal(new[] { "Brcb2" }, viewModel.ReportItemSource.Select(o => o.MessageName));
            // With integrity and GI both off no trigger remains, and TrgOps is left null rather
            // than holding all false values.
            Assert.Null(device.LN0.ReportControl.Single(o => o.name == "Brcb2").TrgOps);
        }

        [Fact]
        public void NewBlockNeedsAFreeInstanceAndANameNotInUse()
        {
            // Rpt1 takes 2 instances through RptEnabled.max and Rpt2 takes at least 1, which
            // reaches the max of 3, so no new block fits until Rpt1 loses its RptEnabled.
            tLDevice device = Device(
                new tReportControl() { name = "Rpt1", indexed = true, RptEnabled = new tRptEnabled() { max = 2 } },
                new tReportControl() { name = "Rpt2", indexed = false });
            ReportControlBlockModel model = new ReportControlBlockModel(device, new tServiceConfReportControl() { max = 3 });

            Assert.False(model.ValidateNewReportControlBlock());
            device.LN0.ReportControl[0].RptEnabled = null;
            Assert.True(model.ValidateNewReportControlBlock());

            // Names are compared ignoring case, so RPT1 clashes with Rpt1.
            Assert.False(model.ValidateNewMessageName("RPT1"));
            // The second argument is the block's current name and is left out of the check.
            // Renaming Rpt1 to rpt1 is allowed, while rpt2 still clashes with Rpt2.
            Assert.True(model.ValidateNewMessageName("rpt1", "Rpt1"));
            Assert.False(model.ValidateNewMessageName("rpt2", "Rpt1"));
            Assert.True(model.ValidateNewMessageName("Rpt3"));

            // Removal also ignores case, so RPT1 removes Rpt1.
            Assert.True(model.RemoveReport(new ReportControlBlockObject() { MessageName = "RPT1" }));
            Assert.Equal(new[] { "Rpt2" }, model.LoadReport().Select(o => o.MessageName));
        }
    }
}
