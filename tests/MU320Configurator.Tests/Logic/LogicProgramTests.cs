using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using Components.Logic.Model;
using Components.Logic.Objects;
using Components.Base.Util;
using Components.Logic.Util;
using Components.Logic.ViewModel;
using IEC61850.SCL;
using MU320Configurator.Model;
using Utility = MU320Configurator.Util.Utility;
using MU320Configurator.ViewModel;
using Xunit;
using LogicConstants = Components.Logic.Util.Constants;

namespace MU320Configurator.Tests.LogicPrograms
{
    /// <summary>
    /// The structured-text logic of a new configuration (MU320Configurator.Model.Logic): the
    /// binary output equations edited in the logic tab, the input selection's groups, and the
    /// program read from and written to a file or the REASON_LOGIC private section. On the
    /// configuration's binary board D, output Ind17 is DIGOUT16; inputs Ind1 and Ind2 are DIGIN0
    /// and DIGIN1.
    /// </summary>
    [Collection("TempFolder")]
    public class LogicProgramTests : IClassFixture<NewConfigurationFixture>
    {
        private readonly NewConfigurationFixture fixture;

        public LogicProgramTests(NewConfigurationFixture fixture)
        {
            this.fixture = fixture;
        }

        private static string Program(params string[] statements)
        {
            return "PROGRAM 1234\n\tVAR\n\t\tEQ1 : BOOL;\n\tEND_VAR\n\t" + string.Join("\n\t", statements) + "\nEND_PROGRAM";
        }

        private static LogicOutput Output(AbstractLogic logic, int index)
        {
            return logic.LnList.OfType<BinaryOutputLogic>().Single().IndList[index];
        }

        private static LogicInput Input(AbstractLogic logic, int index)
        {
            return logic.LnList.OfType<BinaryInputLogic>().Single().IndList[index];
        }

        /// <summary>
        /// A board's panel (TreeViewLogicUserControl, BinaryBoardComponent): the first output
        /// takes two binary inputs through a pickup timer, and the configuration's logic writes it.
        /// </summary>
        [Fact]
        public void BinaryOutputPanel_WritesATimedEquationIntoTheLogic()
        {
            var tree = new TreeViewLogicViewModel();
            int[] outputs = Utility.GetOutputs("D", tree.Cortec);
            var board = new BinaryBoardViewModel("D", tree.Cortec, Utility.GetBoardModel(MU320Configurator.Util.Constants.Slots["D"], tree.Cortec));
            board.Load(tree.GetOutputsEquations(outputs, outputs.Select(o => FormType.A).ToArray()));
            board.LogicLnList = tree.GetLogicLnList();

            var panel = new BinaryOutputViewModel { LogicLnList = board.LogicLnList };
            panel.Load(board.LogicOutputs[0]);
            var inputs = new LogicInputSelectionViewModel { LogicLnList = panel.LogicLnList, SelectedGroup = LogicPreFilters.BINARY_IN, Inputs = panel.GetLogicElements() };
            panel.LoadMode();
            Assert.True(inputs.AddInput(inputs.OperandsItemSource[0]));
            Assert.True(inputs.AddInput(inputs.OperandsItemSource[1]));
            panel.Mode = BinaryOutputType.TON;
            panel.Save(inputs.Inputs, new TimerObject { Type = panel.GetTimerType(), PickUpTimer = 100 }, LogicOperator.AND);
            board.OkButtonClick();

            Assert.Contains("\tDIGOUT16 := TON_100 ( DIGIN0 AND DIGIN1 ); //CTRL/CMDOUTGGIO2.Ind17.stVal := TON_100 ( CTRL/BININGGIO1.Ind1.stVal AND CTRL/BININGGIO1.Ind2.stVal )\n",
                Parameters.ActiveStructuredTextConfiguration.Serialize());
        }

        /// <summary>
        /// The groups of the input selection: all signals, a node type's, and the control group's
        /// collision signals only. The latch's reset is one of its signals; a name that matches
        /// none sets no reset.
        /// </summary>
        [Fact]
        public void InputSelection_OffersTheSignalsOfTheChosenGroup()
        {
            var tree = new TreeViewLogicViewModel();
            var inputs = new LogicInputSelectionViewModel { LogicLnList = tree.GetLogicLnList(), SelectedGroup = LogicPreFilters.ALL };
            int all = inputs.OperandsItemSource.Count;

            inputs.SelectedGroup = LogicPreFilters.BINARY_IN;
            Assert.Equal(Utility.GetAllInputs(NewConfigurationFixture.PartNumber).Count, inputs.OperandsItemSource.Count);
            Assert.All(inputs.DataAttributes, o => Assert.StartsWith("CTRL/BININGGIO1.", o.IEC61850Name));
            inputs.SelectedGroup = LogicPreFilters.CONTROL;
            Assert.NotEmpty(inputs.DataAttributes);
            Assert.All(inputs.DataAttributes, o => Assert.Contains(o.dataAttribute.parentDoiName, new[] { "OpnCol", "ClsCol" }));
            Assert.True(all > Utility.GetAllInputs(NewConfigurationFixture.PartNumber).Count + inputs.OperandsItemSource.Count);

            var latch = new LogicLatchViewModel { LogicLnList = tree.GetLogicLnList() };
            latch.SelectedInput = "CTRL/BININGGIO1.Ind999.stVal";
            latch.SetResetInput();
            Assert.Null(latch.SelectedReset);
            latch.SelectedInput = latch.OperandsItemSource.First();
            latch.SetResetInput();
            Assert.Equal(latch.SelectedInput, latch.SelectedReset.Element.IEC61850Name);
        }

        /// <summary>
        /// The program read from a file (the .st of a backup) and written back: a timer over a
        /// negated input, a pulse, and a statement naming a variable the device lacks, which is
        /// dropped.
        /// </summary>
        [Fact]
        public void LogicFile_IsParsedAndWrittenBack()
        {
            string file = Path.Combine(fixture.Folder, "logic.st");
            File.WriteAllText(file, Program("DIGOUT16 := TON_100 ( DIGIN0 AND NOT ( DIGIN1 ) ); //comment", "DIGOUT17 := TOFF_200 ( RISE ( DIGIN1 ) );", "DIGOUT18 := DIGIN0 OR DIGIN999;"));

            Logic logic = new Logic(file, Parameters.ActiveConfiguration.SCLObject);

            var timed = new BinaryOutputViewModel();
            timed.Load(Output(logic, 0));
            timed.LoadMode();
            Assert.Equal(BinaryOutputType.TON, timed.Mode);
            Assert.Equal(100u, timed.GetTimerObject().PickUpTimer);
            Assert.Equal(new[] { Input(logic, 0), Input(logic, 1) }, Output(logic, 0).GetLogicElements().Select(o => o.Element));
            Assert.Equal(new[] { false, true }, Output(logic, 0).GetLogicElements().Select(o => o.isNot));
            TimerObject pulse = Output(logic, 1).GetTimerObject();
            Assert.Equal(TimerType.PULSE, pulse.Type);
            Assert.Equal(200u, pulse.DropOffTimer);
            Assert.Empty(Output(logic, 2).GetLogicElements());

            Assert.True(logic.Save(file, "5678"));
            string text = File.ReadAllText(file);
            Assert.StartsWith("PROGRAM 5678\n", text);
            Assert.Contains("\tDIGOUT16 := TON_100 ( DIGIN0 AND NOT ( DIGIN1 ) ); //CTRL/CMDOUTGGIO2.Ind17.stVal := TON_100 ( CTRL/BININGGIO1.Ind1.stVal AND NOT ( CTRL/BININGGIO1.Ind2.stVal ) )\n", text);
            Assert.Contains("\tDIGOUT17 := TOFF_200 ( RISE ( DIGIN1 ) );", text);
            Assert.Contains("\tDIGOUT18 := 0; //CTRL/CMDOUTGGIO2.Ind19.stVal := FALSE\n", text);
            Assert.EndsWith("END_PROGRAM", text);
        }

        /// <summary>
        /// A latch chosen in the binary output panel (set by DIGIN0, reset by DIGIN1) is kept in the
        /// private section, compressed, and read back.
        /// </summary>
        [Fact]
        public void PrivateSection_KeepsALatchCompressed()
        {
            tPrivate data = new tPrivate() { type = LogicConstants.PRIVATE_LOGIC, Any = new XmlNode[] { new XmlDocument().CreateTextNode("empty") } };
            Logic logic = new Logic(data, Parameters.ActiveConfiguration.SCLObject);
            Assert.Empty(Output(logic, 1).GetLogicElements());

            BinaryOutputViewModel panel = new BinaryOutputViewModel();
            panel.Load(Output(logic, 1));
            panel.Mode = BinaryOutputType.LATCH;
            LatchObject latch = new LatchObject() { IsEnabled = true, SelectedReset = new LogicElement(Input(logic, 1)) };
            panel.Save(new ObservableCollection<LogicElement>() { new LogicElement(Input(logic, 0)) }, latch, LogicOperator.OR);
            Assert.True(logic.Save());
            Assert.DoesNotContain("LATCH", data.Any[0].Value);

            Logic read = new Logic(data, Parameters.ActiveConfiguration.SCLObject);
            BinaryOutputViewModel readPanel = new BinaryOutputViewModel();
            readPanel.Load(Output(read, 1));
            readPanel.LoadMode();
            Assert.Equal(BinaryOutputType.LATCH, readPanel.Mode);
            LatchObject readLatch = readPanel.GetLatchObject();
            Assert.True(readLatch.IsEnabled);
            Assert.Equal(Input(read, 1), readLatch.SelectedReset.Element);
            Assert.Equal(new[] { Input(read, 0) }, Output(read, 1).GetLogicElements().Select(o => o.Element));
        }

        /// <summary>
        /// The logic compiler in Utils beside the program (its stand-in, which the build copies
        /// there) takes the configuration's saved program, and refuses a broken statement with the
        /// message of the code it prints.
        /// </summary>
        [Fact]
        public void CompileLogicFile_AcceptsTheSavedLogicAndLogsTheCodeOfABrokenOne()
        {
            string folder = Path.Combine(Path.GetTempPath(), "compile-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "logic.st");
            NLog.Targets.MemoryTarget log = new NLog.Targets.MemoryTarget() { Layout = "${message}" };
            NLog.Config.LoggingConfiguration previous = NLog.LogManager.Configuration;
            try
            {
                Assert.True(Parameters.ActiveStructuredTextConfiguration.Save(file, "1234"));
                Assert.True(Components.Logic.Util.Utility.CompileLogicFile(file, folder));
                Assert.NotEmpty(File.ReadAllText(Path.Combine(folder, LogicConstants.DEFAULT_OUT_DAT)));

                File.WriteAllText(file, Program("DIGOUT0 := ;"));
                NLog.Config.LoggingConfiguration configuration = new NLog.Config.LoggingConfiguration();
                configuration.AddRule(NLog.LogLevel.Error, NLog.LogLevel.Fatal, log, "Components.Logic.Util.Utility");
                NLog.LogManager.Configuration = configuration;
                Assert.False(Components.Logic.Util.Utility.CompileLogicFile(file, folder));
            }
            finally
            {
                NLog.LogManager.Configuration = previous;
                Directory.Delete(folder, true);
            }
            Assert.Contains("Error at equation input. Error at equation input (right part).", log.Logs);
        }
    }
}
