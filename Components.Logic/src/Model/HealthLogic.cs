/*
 * Builds the fixed health logic for a data attribute: the constructor adds three equations, each
 * named after a HealthEnum value, to the inherited internalEquations list. All of them read the
 * base class's input1 and input2 and share one InternalLogicEventsTable.
 */
using System.Collections.Generic;
using IEC61850.SCL;
using Components.Logic.Util;
using Components.IEC61850.Base.Dataset;
using Components.IEC61850.Base.Types;
using Components.IEC61850.Base;

namespace Components.Logic.Model {
    public class HealthLogic : TwoBitLogicBase {
        public HealthLogic(DABase dataAttribute,
                           Dictionary<string, uint> InternalLogicEventsTable)
            : base(dataAttribute, HealthEnum.Invalid.ToString(), HealthEnum.Warning.ToString()) {
            InternalLogicEquation healthOK = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable,
                       HealthEnum.Ok.ToString(), new List<LogicOperator>() { LogicOperator.AND });
            healthOK.LogicElements.Add(new LogicElement(input1, true));
            healthOK.LogicElements.Add(new LogicElement(input2, true));

            InternalLogicEquation healthWarning = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable,
                HealthEnum.Warning.ToString(), new List<LogicOperator>() { LogicOperator.AND });
            healthWarning.LogicElements.Add(new LogicElement(input1, true));
            healthWarning.LogicElements.Add(new LogicElement(input2, false));

            // Invalid depends on input1 alone, with the false flag, so it takes no operator list;
            // Ok and Warning both need input1 with the true flag and differ only in input2's flag.
            InternalLogicEquation healthAlarm = new InternalLogicEquation(dataAttribute, InternalLogicEventsTable, HealthEnum.Invalid.ToString());
            healthAlarm.LogicElements.Add(new LogicElement(input1, false));

            internalEquations.Add(healthOK);
            internalEquations.Add(healthWarning);
            internalEquations.Add(healthAlarm);
        }
    }
}
