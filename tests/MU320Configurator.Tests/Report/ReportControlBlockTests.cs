using System.Linq;
using Components.ReportControlBlock.Model;
using Components.ReportControlBlock.Objects;
using Components.ReportControlBlock.ViewModel;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.Report
{
    /// <summary>
    /// The report control blocks of a device's LN0 as the report panel adds, edits and removes them.
    /// </summary>
    public class ReportControlBlockTests
    {
        private static tLDevice Device(params tReportControl[] reports)
        {
            return new tLDevice() { inst = "CTRL", LN0 = new tLN0() { ReportControl = reports, DataSet = new[] { new tDataSet() { name = "DigInput" } } } };
        }

        [Fact]
        public void BlockIsAddedAndEditedInThePanel()
        {
            tLDevice device = Device(new tReportControl() { name = "Urcb", datSet = "DigInput", indexed = false });
            ReportControlBlockViewModel viewModel = new ReportControlBlockViewModel(device, new tServiceConfReportControl() { max = 5 });
            Assert.Equal(new[] { "DigInput" }, viewModel.DatasetItemSource);

            viewModel.NewReportCommand.Execute(null);
            viewModel.MessageName = "Brcb";
            viewModel.Dataset = "DigInput";
            viewModel.IsBuffered = true;
            viewModel.BufferTime = "50";
            viewModel.NumInstances = "2";
            viewModel.IntegrityTrigger = true;
            viewModel.IntegrityPeriod = "2000";
            viewModel.OkCommand.Execute(null);

            Assert.Equal(new[] { "Brcb", "Urcb" }, viewModel.ReportItemSource.Select(o => o.MessageName));
            tReportControl saved = device.LN0.ReportControl.Single(o => o.name == "Brcb");
            Assert.Equal(new object[] { 1u, true, 50u, true, 2u, 2000u, null }, new object[] { saved.confRev, saved.buffered, saved.bufTime, saved.indexed, saved.RptEnabled.max, saved.intgPd, saved.rptID });
            Assert.Equal(new[] { false, false, false, true, true }, new[] { saved.TrgOps.dchg, saved.TrgOps.qchg, saved.TrgOps.dupd, saved.TrgOps.period, saved.TrgOps.gi });
            Assert.True(saved.OptFields.bufOvfl && !saved.OptFields.seqNum);

            viewModel.SelectedReport = viewModel.ReportItemSource[1];
            viewModel.EditReportCommand.Execute(null);
            viewModel.MessageName = "Urcb2";
            viewModel.GiTrigger = false;
            viewModel.OkCommand.Execute(null);

            Assert.Equal(new[] { "Brcb", "Urcb2" }, viewModel.ReportItemSource.Select(o => o.MessageName));
            Assert.Null(device.LN0.ReportControl.Single(o => o.name == "Urcb2").TrgOps);
        }

        [Fact]
        public void NewBlockNeedsAFreeInstanceAndANameNotInUse()
        {
            tLDevice device = Device(
                new tReportControl() { name = "Rpt1", indexed = true, RptEnabled = new tRptEnabled() { max = 2 } },
                new tReportControl() { name = "Rpt2", indexed = false });
            ReportControlBlockModel model = new ReportControlBlockModel(device, new tServiceConfReportControl() { max = 3 });

            Assert.False(model.ValidateNewReportControlBlock());
            device.LN0.ReportControl[0].RptEnabled = null;
            Assert.True(model.ValidateNewReportControlBlock());

            Assert.False(model.ValidateNewMessageName("RPT1"));
            Assert.True(model.ValidateNewMessageName("rpt1", "Rpt1"));
            Assert.False(model.ValidateNewMessageName("rpt2", "Rpt1"));
            Assert.True(model.ValidateNewMessageName("Rpt3"));

            Assert.True(model.RemoveReport(new ReportControlBlockObject() { MessageName = "RPT1" }));
            Assert.Equal(new[] { "Rpt2" }, model.LoadReport().Select(o => o.MessageName));
        }
    }
}
