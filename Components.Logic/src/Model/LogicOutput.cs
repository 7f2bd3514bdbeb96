/*
 * Represents a digital output that wraps one inner equation (plain, latch or timer) and renders it
 * as a single assignment statement. The inherited element and operator lists are always empty;
 * callers read the inner equation through the copies from GetLogicElements and GetLogicOperators.
 * The logic index is taken from the ".IndN" part of the data attribute's full name. The
 * constructors and SetLogicEquation clone the equation they are given, so later edits to the
 * source do not reach this output. Only OutputStatements yields text, and only once LogicVariable
 * is set.
 */
namespace Components.Logic.Model
{
    using Components.Base.Model;
    using Components.Base.Util;
    using Components.IEC61850.Base;
    using Components.Logic.Objects;
    using Components.Logic.Util;
    using Components.Logic.View;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class LogicOutput : LogicEquation
    {
        /// <summary>
        /// Always holds a clone, replaced as a whole by SetLogicEquation. Its type decides
        /// IsOutputTimer, IsOutputLatch and which timer or latch data is reported.
        /// </summary>
        private LogicEquation logicEquation;

        protected override uint? logicIndex
        {
            get
            {
                // Try and get index from ODT
                string pattern = "\\.Ind([0-9]+)";  // logic index is start+1
                // Example: a full name containing ".Ind3" captures "3" and gives index 2. With no
                // match, group 1 is empty, TryParse fails, and null is returned after logging an
                // error.
                Regex rx = new Regex(pattern);
                Match match = rx.Match(dataAttribute.fullName);
                string capture = match.Groups.Count == 2 ? match.Groups[1].Value : string.Empty;

                if (!uint.TryParse(capture, out uint myId))
                {
                    logger.Error(string.Format("Unable to get logic event index for {0}.", IEC61850Name));
                    return null;
                }

                return myId - 1;  // Logic Index is ODT Ind - 1
            }
        }

        public FormType FormType { get; set; }

        /// <summary>
        /// The input gathering for a LogicOutput should be handled a level up.  Returns empty;
        /// </summary>
        public override List<LogicElement> LogicElements
        {
            get
            {
                return new List<LogicElement>();
            }
        }

        /// <summary>
        /// The input gathering for a LogicOutput should be handled a level up.  Returns empty;
        /// </summary>
        public override List<LogicOperator> LogicOperators
        {
            get
            {
                return new List<LogicOperator>();
            }
        }

        public List<LogicElement> GetLogicElements()
        {
            // A new list is returned, so adding or removing entries does not change the inner
            // equation's list. The element objects themselves are shared, not copied.
            return new List<LogicElement>(this.logicEquation.LogicElements);
        }

        public List<LogicOperator> GetLogicOperators()
        {
            return new List<LogicOperator>(this.logicEquation.LogicOperators);
        }

        public LogicOutput(LogicOutput other) : base(other)
        {
            // Uses the inner equation's own virtual Clone, so a latch or timer inner equation
            // keeps its type in the copy.
            this.logicEquation = other.logicEquation.Clone();
        }

        public LogicOutput(DABase dataAttribute) : base(dataAttribute, string.Empty, LogicVariablePrefix.DIGOUT)
        {
            // Starts as a plain LogicEquation on the same attribute. Until SetLogicEquation is
            // called, both IsOutputTimer and IsOutputLatch return false.
            this.logicEquation = new LogicEquation(dataAttribute);
        }

        public override LogicEquation Clone()
        {
            return new LogicOutput(this);
        }

        public void SetLogicEquation(LogicEquation eq)
        {
            this.logicEquation = eq.Clone();
        }

        public void SetLogicEquation(LogicOutput other)
        {
            this.SetLogicEquation(other.logicEquation);
        }

        public Type GetOutputType()
        {
            return this.logicEquation.GetType();
        }

        public bool IsOutputTimer()
        {
            // This is an exact type comparison, so a subclass of TimerAssociationLogicEquation
            // would not count as a timer. IsOutputLatch below works the same way.
            return this.GetOutputType() == typeof(TimerAssociationLogicEquation);
        }

        public bool IsOutputLatch()
        {
            return this.GetOutputType() == typeof(LatchLogicEquation);
        }

        public TimerObject GetTimerObject()
        {
            // An output that is not a timer gets a default TimerObject rather than null.
            return IsOutputTimer() ? new TimerObject((this.logicEquation as TimerAssociationLogicEquation).timer) : new TimerObject();
        }

        public LatchObject GetLatchObject()
        {
            LatchObject latchObject = new LatchObject();

            if (!IsOutputLatch())
            {
                return latchObject;
            }

            LatchLogicEquation latch = this.logicEquation as LatchLogicEquation;
            latchObject.IsEnabled = latch.isLatchEnabled;
            // Only the first reset element is reported, wrapped in a new LogicElement. With no
            // reset element, SelectedReset is left as the default.
            LogicElement reset = latch.GetLatchReset().FirstOrDefault();

            if (reset != null)
            {
                latchObject.SelectedReset = new LogicElement(reset);
            }

            return latchObject;
        }

        public override string OutputStatement()
        {
            // LogicVariable is expected to be assigned before this is called. While it is empty,
            // the output produces no statement at all.
            if (string.IsNullOrEmpty(LogicVariable) || this.logicEquation == null) // LogicVariable should be populated by LogicSerializer
            {
                return string.Empty;
            }

            string expression = logicEquation.Expression();
            string commentExpression = logicEquation.ExpressionAsComment();

            // An empty inner expression still yields a statement, one that drives the output
            // false: "V := 0; //Name := FALSE".
            if (string.IsNullOrWhiteSpace(expression))
            {
                expression = "0";
                commentExpression = "FALSE";
            }

            // The format is "variable := expression; //IEC61850Name := comment expression", with
            // ":=" filled into both positions from argument 1.
            return string.Format("{0} {1} {2}; //{3} {1} {4}", LogicVariable, ":=", expression, IEC61850Name, commentExpression);
        }

        public override List<string> Statements()
        {
            return new List<string>();
        }

        public override List<string> VariablesDefinition()
        {
            return new List<string>();
        }

        public override List<string> OutputStatements()
        {
            string output = this.OutputStatement();

            // Returns a list with one statement, or an empty list when OutputStatement produced
            // nothing.
            if (!string.IsNullOrEmpty(output))
            {
                return new List<string> { output };
            }

            return new List<string>();
        }
    }
}
