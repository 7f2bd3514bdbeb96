using Components.IEC61850.Base;
using Components.Logic.Model;
using Components.Logic.Util;
using IEC61850.SCL;

namespace MU320Configurator.Tests.LogicPrograms
{
    /// <summary>
    /// The logic of one board as the model builds it (MU320Configurator.Model.Logic with its binary
    /// input and output nodes): two binary inputs, DIGIN0 and DIGIN1, and two outputs, DIGOUT0 and
    /// DIGOUT1, each named after the stVal of its node's Ind data object.
    /// </summary>
    internal class BoardLogic : AbstractLogic
    {
        private class BinaryInputs : LNBase
        {
            public SpsDOI Ind1 = new SpsDOI("Ind1");
            public SpsDOI Ind2 = new SpsDOI("Ind2");

            public BinaryInputs() : base("GGIO", "BININ", "1", "BININ", "CTRL") { }
        }

        private class BinaryOutputs : LNBase
        {
            public SpsDOI Ind1 = new SpsDOI("Ind1");
            public SpsDOI Ind2 = new SpsDOI("Ind2");

            public BinaryOutputs() : base("GGIO", "CMDOUT", "1", "CMDOUT", "CTRL") { }
        }

        private class InputLogic : AbstractLnLogic
        {
            public InputLogic(BinaryInputs ln) : base(ln)
            {
                Equations.Add(new LogicInput(ln.Ind1.stVal, LogicVariablePrefix.DIGIN));
                Equations.Add(new LogicInput(ln.Ind2.stVal, LogicVariablePrefix.DIGIN));
            }
        }

        private class OutputLogic : AbstractLnLogic
        {
            public OutputLogic(BinaryOutputs ln) : base(ln)
            {
                Equations.Add(new LogicOutput(ln.Ind1.stVal));
                Equations.Add(new LogicOutput(ln.Ind2.stVal));
            }
        }

        public BoardLogic(string fileName) : base(fileName, null) { }

        public BoardLogic(tPrivate data) : base(data, null) { }

        public override uint? FirstInternalIndex
        {
            get { return 0x801; }
        }

        public override void ReloadDefaultEquations()
        {
            LnList.Clear();
            LnList.Add(new InputLogic(new BinaryInputs()));
            LnList.Add(new OutputLogic(new BinaryOutputs()));
        }

        public LogicBase Input(int index)
        {
            return LnList[0].LogicBases()[index];
        }

        public LogicOutput Output(int index)
        {
            return LnList[1].EquationsOfType<LogicOutput>()[index];
        }
    }
}
