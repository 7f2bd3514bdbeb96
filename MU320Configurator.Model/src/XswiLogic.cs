/*
 * Builds the logic equations of one Xswi node. The constructor creates the node from the device
 * instance, node instance and prefix. It then registers the health, position, local, block and
 * operate equations, and finally two collection equations composed from them. The typed properties
 * look each equation up again in Equations, so a property is only meaningful after the constructor
 * has added its equation.
 */
using Components.IEC61850.Base;
using Components.Logic.Model;
using Components.Logic.Util;
using MU320Configurator.Util;
using OpenSCL;
using System.Collections.Generic;

namespace MU320Configurator.Model
{
    /// <summary>
    /// The disconnector counterpart of XcbrLogic. The Xswi node has no OpTr, so the open collection
    /// is a single AND group like the close one: operate open, not blocked, not local.
    /// </summary>
    public class XswiLogic : AbstractLnLogic
    {
        /// <summary>
        /// The base holds the node created in the constructor, so this cast succeeds; every
        /// property below reads through it.
        /// </summary>
        private Xswi xswi => ln as Xswi;

        public LatchLogicEquation BlkCls => FirstOrDefaultEquation<LatchLogicEquation>(xswi.BlkCls.stVal);
        public LatchLogicEquation BlkOpn => FirstOrDefaultEquation<LatchLogicEquation>(xswi.BlkOpn.stVal);
        public LogicEquation ClsCol => FirstOrDefaultEquation<LogicEquation>(xswi.ClsCol.stVal);
        /// <summary>
        /// Health and position are found by type alone, with no data attribute to match.
        /// </summary>
        public HealthLogic EEHealth => FirstOrDefaultEquation<HealthLogic>();
        public AssociationLogicEquation Loc => FirstOrDefaultEquation<AssociationLogicEquation>(xswi.Loc.stVal);
        public AssociationLogicEquation OpCls => FirstOrDefaultEquation<AssociationLogicEquation>(xswi.OpCls.stVal);
        public AssociationLogicEquation OpOpn => FirstOrDefaultEquation<AssociationLogicEquation>(xswi.OpOpn.stVal);
        public LogicEquation OpnCol => FirstOrDefaultEquation<LogicEquation>(xswi.OpnCol.stVal);
        public DbposLogic Pos => FirstOrDefaultEquation<DbposLogic>();

        public XswiLogic(OpenSCL.Object sclObject, string ldInst, string lnInst, string lnPrefix) : base(sclObject, new Xswi(ldInst, lnInst, lnPrefix))
        {
            // Only these two equations receive the event name-to-index table.
            Equations.Add(new HealthLogic(xswi.EEHealth.stVal, LogicEventTables.InternalLogicIec61850NameToIndex));
            Equations.Add(new DbposLogic(xswi.Pos.stVal, LogicEventTables.InternalLogicIec61850NameToIndex));

            Equations.Add(new AssociationLogicEquation(xswi.Loc.stVal));
            Equations.Add(new LatchLogicEquation(xswi.BlkOpn.stVal));
            Equations.Add(new LatchLogicEquation(xswi.BlkCls.stVal));

            Equations.Add(new AssociationLogicEquation(xswi.OpOpn.stVal));
            Equations.Add(new AssociationLogicEquation(xswi.OpCls.stVal));

            // Both collections are looked up in Equations, so their inputs are added first.
            LogicEquation clsCol = new LogicEquation(xswi.ClsCol.stVal);
            clsCol.LogicElements.Add(new LogicElement(OpCls, false));
            clsCol.LogicElements.Add(new LogicElement(BlkCls, true));
            // Both collections share the same Loc equation instance, so a change to it affects
            // close and open alike.
            clsCol.LogicElements.Add(new LogicElement(Loc, true));
            // Three elements need two operators, one between each neighbouring pair, so adding an
            // element means adding an operator too.
            clsCol.LogicOperators.AddRange(new List<LogicOperator>() { LogicOperator.AND, LogicOperator.AND });
            Equations.Add(clsCol);

            LogicEquation opnCol = new LogicEquation(xswi.OpnCol.stVal);
            opnCol.LogicElements.Add(new LogicElement(OpOpn, false));
            opnCol.LogicElements.Add(new LogicElement(BlkOpn, true));
            opnCol.LogicElements.Add(new LogicElement(Loc, true));
            opnCol.LogicOperators.AddRange(new List<LogicOperator>() { LogicOperator.AND, LogicOperator.AND });
            Equations.Add(opnCol);

            LoadShortAddressLn(xswi, sclObject);
        }
    }
}
