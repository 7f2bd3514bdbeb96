using Components.Logic.Model;
using MU320Configurator.Model;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Logic board of a circuit breaker (XCBR): the two inputs of its health and of its position,
    /// local mode, open and close blocks, the open, close and trip commands, and the resulting
    /// open and close equations.
    /// </summary>
    public class XcbrBoardViewModel : LnBoardViewModel
    {
        public XcbrLogic XCBRLogic { get { return LnLogic as XcbrLogic; } }

        public string TitleLabel { get { return XCBRLogic != null ? XCBRLogic.ln.name : "XCBR"; } }

        public LogicEquation EEHealthInput1 { get { return XCBRLogic.EEHealth.input1; } }
        public LogicEquation EEHealthInput2 { get { return XCBRLogic.EEHealth.input2; } }
        public LogicEquation PosInput1 { get { return XCBRLogic.Pos.input1; } }
        public LogicEquation PosInput2 { get { return XCBRLogic.Pos.input2; } }
        public AssociationLogicEquation Loc { get { return XCBRLogic.Loc; } }
        public LatchLogicEquation BlkOpn { get { return XCBRLogic.BlkOpn; } }
        public LatchLogicEquation BlkCls { get { return XCBRLogic.BlkCls; } }
        public AssociationLogicEquation OpOpn { get { return XCBRLogic.OpOpn; } }
        public AssociationLogicEquation OpCls { get { return XCBRLogic.OpCls; } }
        public AssociationLogicEquation OpTr { get { return XCBRLogic.OpTr; } }
        public LogicEquation ClsCol { get { return XCBRLogic.ClsCol; } }
        public OpnColLogic OpnCol { get { return XCBRLogic.OpnCol; } }
    }
}
