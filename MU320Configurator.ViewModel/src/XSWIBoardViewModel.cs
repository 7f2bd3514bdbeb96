/*
 * Passes a disconnector's logic, held by the base board as LnLogic, to its board view: the
 * two-input pairs of its health and position, local mode, the open and close blocks and commands,
 * and the resulting equations, each read live from the logic.
 */
using Components.Logic.Model;
using MU320Configurator.Model;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Logic board of a disconnector (XSWI): as the breaker board, without the trip command.
    /// </summary>
    public class XSWIBoardViewModel : LnBoardViewModel
    {
        /// <summary>
        /// The cast yields null when the board holds some other logic, so each read casts LnLogic
        /// again.
        /// </summary>
        public XswiLogic XSWILogic { get { return LnLogic as XswiLogic; } }

        /// <summary>
        /// Falls back to "XSWI" when no XswiLogic is held.
        /// </summary>
        public string TitleLabel { get { return XSWILogic != null ? XSWILogic.ln.name : "XSWI"; } }

        public LogicEquation EEHealthInput1 { get { return XSWILogic.EEHealth.input1; } }
        public LogicEquation EEHealthInput2 { get { return XSWILogic.EEHealth.input2; } }
        public LogicEquation PosInput1 { get { return XSWILogic.Pos.input1; } }
        public LogicEquation PosInput2 { get { return XSWILogic.Pos.input2; } }
        public AssociationLogicEquation Loc { get { return XSWILogic.Loc; } }
        public LatchLogicEquation BlkOpn { get { return XSWILogic.BlkOpn; } }
        public LatchLogicEquation BlkCls { get { return XSWILogic.BlkCls; } }
        public AssociationLogicEquation OpOpn { get { return XSWILogic.OpOpn; } }
        public AssociationLogicEquation OpCls { get { return XSWILogic.OpCls; } }
        /// <summary>
        /// OpnCol here is a plain LogicEquation, not the breaker's OpnColLogic.
        /// </summary>
        public LogicEquation ClsCol { get { return XSWILogic.ClsCol; } }
        public LogicEquation OpnCol { get { return XSWILogic.OpnCol; } }
    }
}
