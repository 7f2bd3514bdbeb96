using System.Linq;
using Components.ReportControlBlock.Model;
using Components.ReportControlBlock.Objects;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.Report
{
    /// <summary>
    /// The report control blocks of a device's LN0 as the report panel adds, edits and removes them.
    /// </summary>
    public class ReportControlBlockModelTests
    {
        private static tLDevice Device(params tReportControl[] reports)
        {
            return new tLDevice() { inst = "CTRL", LN0 = new tLN0() { ReportControl = reports, DataSet = new[] { new tDataSet() { name = "DigInput" } } } };
        }

        [Fact]
        public void BlockIsSavedLoadedBackAndRemoved()
        {
            tLDevice device = Device(new tReportControl() { name = "Urcb", datSet = "DigInput", indexed = false });
            ReportControlBlockModel model = new ReportControlBlockModel(device, new tServiceConfReportControl() { max = 5 });
            Assert.Equal(new[] { "DigInput" }, model.LoadDatasets());

            Assert.True(model.SaveReport(new ReportControlBlockObject()
            {
                MessageName = "Brcb", Dataset = "DigInput", ReportID = "", Bufferd = true, BuferTime = 50, Indexed = true, NumInstances = 2,
                IntegrityTrigger = true, IntegritPeriod = 2000, GiTrigger = true, SeqNumOpt = true, BufOvflOpt = true
            }));
            Assert.True(model.SaveReport(new ReportControlBlockObject() { MessageName = "Plain", Dataset = "DigInput" }));

            Assert.Equal(new[] { "Brcb", "Plain", "Urcb" }, model.LoadReport().Select(o => o.MessageName));
            ReportControlBlockObject read = model.LoadReport()[0];
            Assert.Equal(1u, read.ConfRev);
            Assert.Null(read.ReportID);
            Assert.True(read.Bufferd && read.Indexed && read.IntegrityTrigger && read.GiTrigger && read.SeqNumOpt && read.BufOvflOpt);
            Assert.False(read.DChgTrigger || read.ReportTimeStampOpt);
            Assert.Equal(new uint[] { 50, 2, 2000 }, new[] { read.BuferTime, read.NumInstances, read.IntegritPeriod });
            Assert.Null(device.LN0.ReportControl.Single(o => o.name == "Plain").TrgOps);
            Assert.Equal(1u, model.AvailableReportInstances);

            Assert.True(model.RemoveReport(new ReportControlBlockObject() { MessageName = "BRCB" }));
            Assert.Equal(new[] { "Plain", "Urcb" }, model.LoadReport().Select(o => o.MessageName));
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
        }
    }
}
