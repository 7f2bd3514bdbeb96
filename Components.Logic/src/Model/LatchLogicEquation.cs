/*
 * Holds a latch equation as two association equations: a set side and a reset side. When the latch
 * is enabled it renders them as LATCH ( reset , set ); when it is disabled it renders the set side
 * alone. The inherited element and operator getters expose only the set side; the reset side is
 * read through GetLatchReset. The copy constructor builds new AssociationLogicEquation instances
 * from the other's sides, so a Clone does not share the side objects.
 */
namespace Components.Logic.Model
{
    using Components.IEC61850.Base;
    using Components.Logic.Util;
    using System.Collections.Generic;

    public class LatchLogicEquation : LogicEquation
    {
        private AssociationLogicEquation latchSet;

        private AssociationLogicEquation latchReset;

        /// <summary>
        /// Read by LatchExpression and false on construction, so a new latch emits only its set
        /// expression until this is switched on.
        /// </summary>
        public bool isLatchEnabled;

        public override List<LogicElement> LogicElements
        {
            get
            {
                // The set side is created in every constructor shown, so this empty branch only
                // guards a null side. When the side exists, only its elements are returned and the
                // reset elements are never included.
                if (latchSet == null)
                {
                    return new List<LogicElement>(); ;
                }

                return GetLatchSet();
            }
        }

        public override List<LogicOperator> LogicOperators
        {
            get
            {
                // Only the set side's operators are exposed. An empty list is returned when that
                // side has none.
                if (GetLatchSetOperators().Count > 0)
                {
                    return GetLatchSetOperators();
                }

                return new List<LogicOperator>();
            }
        }

        public LatchLogicEquation(DABase dataAttribute) : this(dataAttribute, LogicVariablePrefix.EQ)
        {
        }

        public LatchLogicEquation(DABase dataAttribute, LogicVariablePrefix logicVariablePrefix) : base(dataAttribute, string.Empty, logicVariablePrefix)
        {
            latchSet = new AssociationLogicEquation(dataAttribute);
            latchReset = new AssociationLogicEquation(dataAttribute);
            isLatchEnabled = false;
        }

        public LatchLogicEquation(LatchLogicEquation other) : base(other)
        {
            this.latchSet = new AssociationLogicEquation(other.latchSet); // Deep copy
            this.latchReset = new AssociationLogicEquation(other.latchReset); // Deep copy
            this.isLatchEnabled = other.isLatchEnabled;
        }

        public override LogicEquation Clone()
        {
            return new LatchLogicEquation(this);
        }

        public override string Expression()
        {
            // Reset is passed first and set second, matching the order LatchExpression writes them
            // into LATCH ( reset , set ).
            return LatchExpression(latchReset.Expression(), latchSet.Expression());
        }

        public override string ExpressionAsComment() // Comment version has no LogicVariable
        {
            return LatchExpression(latchReset.ExpressionAsComment(), latchSet.ExpressionAsComment());
        }

        /// <summary>
        /// Replaces the set side's element list. SetLatchReset does the same for the reset side;
        /// there is no matching setter for reset operators.
        /// </summary>
        public void SetLatchSet(List<LogicElement> logicElements)
        {
            latchSet.LogicElements = logicElements;
        }

        public void SetLatchReset(List<LogicElement> logicElements)
        {
            latchReset.LogicElements = logicElements;
        }

        public void SetLatchSetOperators(List<LogicOperator> logicOperators)
        {
            latchSet.LogicOperators = logicOperators;
        }

        public List<LogicElement> GetLatchSet()
        {
            return latchSet.LogicElements;
        }

        public List<LogicElement> GetLatchReset()
        {
            return latchReset.LogicElements;
        }

        public List<LogicOperator> GetLatchSetOperators()
        {
            return latchSet.LogicOperators;
        }

        private string LatchExpression(string resetExpression, string setExpression)
        {
            if (!isLatchEnabled)
            {
                return setExpression;  // latch disabled, return just the set expression
            }

            // Check that both Set and Reset are not empty
            if (resetExpression == string.Empty || setExpression == string.Empty)
            {
                logger.Error(string.Format("Unable to create logic for {0}: Latch enabled but Set/Reset inputs not defined.", IEC61850Name));
                return string.Empty;
            }

            return string.Format("{0} ( {1} , {2} )", LogicModifierType.LATCH.ToString(), resetExpression, setExpression);
        }
    }
}
