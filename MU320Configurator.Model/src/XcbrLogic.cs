/*
 * Builds the set of logic equations for an Xcbr logical node from an SCL object. The constructor
 * creates an Xcbr from the device, instance and prefix identifiers and adds one equation per
 * status signal. It then builds two combined equations from the ones added earlier and finally
 * loads short addresses. Most public properties fetch their equation by type and the signal's
 * stVal. EEHealth, OpnCol and Pos are fetched by type alone.
 */
using Components.IEC61850.Base;
using Components.Logic.Model;
using Components.Logic.Util;
using MU320Configurator.Util;
using OpenSCL;
using System;
using System.Collections.Generic;

namespace MU320Configurator.Model
{
    public class XcbrLogic : AbstractLnLogic
    {
        /// <summary>
        /// Typed view of the node passed to the base constructor. It is null if ln is not an Xcbr.
        /// </summary>
        private Xcbr xcbr => ln as Xcbr;

        public LatchLogicEquation BlkCls => FirstOrDefaultEquation<LatchLogicEquation>(xcbr.BlkCls.stVal);
        public LatchLogicEquation BlkOpn => FirstOrDefaultEquation<LatchLogicEquation>(xcbr.BlkOpn.stVal); 
        public LogicEquation ClsCol => FirstOrDefaultEquation<LogicEquation>(xcbr.ClsCol.stVal);
        /// <summary>
        /// Matched by type only, with no stVal to tell equations apart.
        /// </summary>
        public HealthLogic EEHealth => FirstOrDefaultEquation<HealthLogic>();
        public AssociationLogicEquation Loc => FirstOrDefaultEquation<AssociationLogicEquation>(xcbr.Loc.stVal);
        public AssociationLogicEquation OpCls => FirstOrDefaultEquation<AssociationLogicEquation>(xcbr.OpCls.stVal);
        public AssociationLogicEquation OpOpn => FirstOrDefaultEquation<AssociationLogicEquation>(xcbr.OpOpn.stVal);
        public OpnColLogic OpnCol => FirstOrDefaultEquation<OpnColLogic>();
        public AssociationLogicEquation OpTr => FirstOrDefaultEquation<AssociationLogicEquation>(xcbr.OpTr.stVal);
        public DbposLogic Pos => FirstOrDefaultEquation<DbposLogic>();

        public XcbrLogic(OpenSCL.Object sclObject, string ldInst, string lnInst, string lnPrefix) : base(sclObject, new Xcbr(ldInst, lnInst, lnPrefix))
        {
            List<LogicOperator> opterators2 = new List<LogicOperator>() { LogicOperator.AND, LogicOperator.AND };
            List<LogicOperator> opterators4 = new List<LogicOperator>() { LogicOperator.AND, LogicOperator.AND, LogicOperator.OR, LogicOperator.AND };

            // Health and position equations take the internal name-to-index table as well as their
            // stVal.
            Equations.Add(new HealthLogic(xcbr.EEHealth.stVal, LogicEventTables.InternalLogicIec61850NameToIndex));
            Equations.Add(new DbposLogic(xcbr.Pos.stVal, LogicEventTables.InternalLogicIec61850NameToIndex));

            Equations.Add(new AssociationLogicEquation(xcbr.Loc.stVal));
            Equations.Add(new LatchLogicEquation(xcbr.BlkOpn.stVal));
            Equations.Add(new LatchLogicEquation(xcbr.BlkCls.stVal));
           
            Equations.Add(new AssociationLogicEquation(xcbr.OpOpn.stVal));
            Equations.Add(new AssociationLogicEquation(xcbr.OpCls.stVal));
            Equations.Add(new AssociationLogicEquation(xcbr.OpTr.stVal));

            // OpCls, BlkCls and Loc are read through their getters below, so this block must stay
            // after the lines that add those equations.
            LogicEquation clsCol = new LogicEquation(xcbr.ClsCol.stVal);          
            clsCol.LogicElements.Add(new LogicElement(OpCls, false));
            clsCol.LogicElements.Add(new LogicElement(BlkCls, true));
            clsCol.LogicElements.Add(new LogicElement(Loc, true));
            // The two AND operators join the three elements in order: OpCls, then BlkCls, then
            // Loc. The second LogicElement argument is false for OpCls and true for the other two.
            clsCol.LogicOperators.AddRange(opterators2);
            Equations.Add(clsCol);

            ////OP Open Collection
            OpnColLogic opnCol = new OpnColLogic(xcbr.OpnCol.stVal, OpOpn, BlkOpn, Loc, OpTr, LogicEventTables.InternalLogicIec61850NameToIndex);
            Equations.Add(opnCol);

            // Runs last, after every equation has been added to Equations.
            LoadShortAddressLn(xcbr, sclObject);   
        }
    }
}
