/*
 * Builds the fixed logic for a double-point position attribute: the constructor creates four
 * two-input AND equations over input1 and input2, one for each combination of the two LogicElement
 * flags, and appends them to the inherited internalEquations list. All four equations share the
 * same data attribute and InternalLogicEventsTable, and each is named after one DbPosEnum value.
 */
using System.Collections.Generic;
using IEC61850.SCL;
using Components.Logic.Util;
using Components.IEC61850.Base.Dataset;
using Components.IEC61850.Base.Types;
using Components.IEC61850.Base;

namespace Components.Logic.Model {
    public class DbposLogic : TwoBitLogicBase {

        /// <summary>
        /// input1 and input2 come from TwoBitLogicBase, which receives the on and off names here;
        /// the equations below read them.
        /// </summary>
        public DbposLogic(DABase dataAttribute,
                         Dictionary<string, uint> InternalLogicEventsTable) 
                :base(dataAttribute, DbPosEnum.on.ToString(), DbPosEnum.off.ToString()) {

            InternalLogicEquation intermediate = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable,
                       DbPosEnum.intermediate.ToString(), new List<LogicOperator>() { LogicOperator.AND });
            intermediate.LogicElements.Add(new LogicElement(input1, true));
            intermediate.LogicElements.Add(new LogicElement(input2, true));

            InternalLogicEquation on = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable,
                       DbPosEnum.on.ToString(), new List<LogicOperator>() { LogicOperator.AND });
            on.LogicElements.Add(new LogicElement(input1, false));
            on.LogicElements.Add(new LogicElement(input2, true));

            InternalLogicEquation off = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable,
                DbPosEnum.off.ToString(), new List<LogicOperator>() { LogicOperator.AND });
            off.LogicElements.Add(new LogicElement(input1, true));
            off.LogicElements.Add(new LogicElement(input2, false));

            InternalLogicEquation bad = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable,
                DbPosEnum.bad.ToString(), new List<LogicOperator>() { LogicOperator.AND });
            bad.LogicElements.Add(new LogicElement(input1, false));
            bad.LogicElements.Add(new LogicElement(input2, false));

            // Equations are appended in the order intermediate, on, off, bad, with flags
            // true/true, false/true, true/false and false/false, so every flag combination has an
            // equation.
            this.internalEquations.Add(intermediate);
            this.internalEquations.Add(on);
            this.internalEquations.Add(off);
            this.internalEquations.Add(bad);
        }
    }
}
