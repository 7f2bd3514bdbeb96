using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Components.Logic.Model;
using Components.Logic.Objects;
using Components.Logic.Util;
using Components.Logic.ViewModel;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.LogicPrograms
{
    /// <summary>
    /// The structured-text logic program of the binary outputs: read from a file or from the
    /// REASON_LOGIC private section, edited as the binary output panel saves it, and written back.
    /// </summary>
    public class LogicProgramTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "logic-" + Guid.NewGuid().ToString("N"));

        public LogicProgramTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        internal static string Program(params string[] statements)
        {
            return "PROGRAM 1234\n\tVAR\n\t\tEQ1 : BOOL;\n\tEND_VAR\n\t" + string.Join("\n\t", statements) + "\nEND_PROGRAM";
        }

        [Fact]
        public void LogicFileIsParsedChangedAndSavedBack()
        {
            string file = Path.Combine(folder, "logic.st");
            File.WriteAllText(file, Program("DIGOUT0 := DIGIN0 AND NOT ( DIGIN1 ); //comment"));

            BoardLogic logic = new BoardLogic(file);
            LogicOutput output = logic.Output(0);
            Assert.Equal(new[] { logic.Input(0), logic.Input(1) }, output.GetLogicElements().Select(o => o.Element));
            Assert.Equal(new[] { false, true }, output.GetLogicElements().Select(o => o.isNot));
            Assert.Equal(new[] { LogicOperator.AND }, output.GetLogicOperators());

            // A pickup timer, chosen in the binary output panel.
            BinaryOutputViewModel panel = new BinaryOutputViewModel();
            panel.Load(output);
            panel.LoadMode();
            Assert.Equal(BinaryOutputType.NONE, panel.Mode);
            panel.Mode = BinaryOutputType.TON;
            Assert.True(panel.IsTimer());
            panel.Save(panel.GetLogicElements(), new TimerObject() { Type = panel.GetTimerType(), PickUpTimer = 100 }, panel.GetOperator());
            Assert.True(logic.Save(file, "5678"));

            string text = File.ReadAllText(file);
            Assert.StartsWith("PROGRAM 5678\n", text);
            Assert.Contains("\tDIGOUT0 := TON_100 ( DIGIN0 AND NOT ( DIGIN1 ) ); //CTRL/CMDOUTGGIO1.Ind1.stVal := TON_100 ( CTRL/BININGGIO1.Ind1.stVal AND NOT ( CTRL/BININGGIO1.Ind2.stVal ) )\n", text);
            Assert.Contains("\tDIGOUT1 := 0; //CTRL/CMDOUTGGIO1.Ind2.stVal := FALSE\n", text);
            Assert.EndsWith("END_PROGRAM", text);

            BinaryOutputViewModel read = new BinaryOutputViewModel();
            read.Load(new BoardLogic(file).Output(0));
            read.LoadMode();
            Assert.Equal(BinaryOutputType.TON, read.Mode);
            Assert.Equal(100u, read.GetTimerObject().PickUpTimer);
        }

        [Fact]
        public void PrivateSectionKeepsALatchCompressed()
        {
            tPrivate data = new tPrivate() { type = Constants.PRIVATE_LOGIC, Any = new XmlNode[] { new XmlDocument().CreateTextNode("empty") } };
            BoardLogic logic = new BoardLogic(data);
            Assert.Empty(logic.Output(1).GetLogicElements());

            // Set by DIGIN0, reset by DIGIN1, chosen in the binary output panel.
            BinaryOutputViewModel panel = new BinaryOutputViewModel();
            panel.Load(logic.Output(1));
            panel.Mode = BinaryOutputType.LATCH;
            LatchObject latch = new LatchObject() { IsEnabled = true, SelectedReset = new LogicElement(logic.Input(1)) };
            panel.Save(new ObservableCollection<LogicElement>() { new LogicElement(logic.Input(0)) }, latch, LogicOperator.OR);
            Assert.True(logic.Save());
            Assert.DoesNotContain("LATCH", data.Any[0].Value);

            LogicOutput read = new BoardLogic(data).Output(1);
            BinaryOutputViewModel readPanel = new BinaryOutputViewModel();
            readPanel.Load(read);
            readPanel.LoadMode();
            Assert.Equal(BinaryOutputType.LATCH, readPanel.Mode);
            LatchObject readLatch = readPanel.GetLatchObject();
            Assert.True(readLatch.IsEnabled);
            Assert.Equal(logic.Input(1), readLatch.SelectedReset.Element);
            Assert.Equal(new[] { logic.Input(0) }, read.GetLogicElements().Select(o => o.Element));
        }

        [Fact]
        public void PulsesAreReadAndStatementsWithUnknownVariablesAreDropped()
        {
            string file = Path.Combine(folder, "logic.st");
            File.WriteAllText(file, Program("DIGOUT0 := DIGIN0 OR DIGIN7;", "DIGOUT1 := TOFF_200 ( RISE ( DIGIN1 ) );"));

            BoardLogic logic = new BoardLogic(file);

            Assert.Empty(logic.Output(0).GetLogicElements());
            TimerObject pulse = logic.Output(1).GetTimerObject();
            Assert.Equal(TimerType.PULSE, pulse.Type);
            Assert.Equal(200u, pulse.DropOffTimer);
            Assert.Equal(new[] { logic.Input(1) }, logic.Output(1).GetLogicElements().Select(o => o.Element));
            Assert.Contains("DIGOUT1 := TOFF_200 ( RISE ( DIGIN1 ) );", logic.Serialize());
        }
    }
}
