using System;
using System.Collections.Generic;
using System.Linq;

using Components.IEC61850.Base;
using Components.Logic.Util;

namespace Components.Logic.Model
{
    /// <summary>
    /// Class container for advanced logic data.
    /// </summary>
    public class LogicEquation : LogicBase, ILogicSerializer
    {
        /// <summary>
        /// Virtual so that AssociationLogicEquation can supply default operators.
        /// </summary>
        public virtual List<LogicElement> LogicElements { get; set; }

        public virtual List<LogicOperator> LogicOperators { get; set; }

        #region Logic Index

        /// <summary>
        /// Logic index determined from the StructData.sAddr property.
        /// </summary>
        protected override uint? logicIndex
        {
            get
            {
                // sAddr must split on '|' into exactly five segments, and the fifth is used as the
                // index with no adjustment. For example, "a|b|c|d|7" gives 7. Any other segment
                // count or a non-numeric fifth segment logs an error and returns null.
                string[] seglist = dataAttribute.sAddr.Split('|');

                string logicIndexString = seglist.Count() == 5 ? seglist[4] : string.Empty;

                uint logicIndex;

                if (!uint.TryParse(logicIndexString, out logicIndex))
                {
                    logger.Error(string.Format("Unable to get logic event index for {0}.", IEC61850Name));
                    return null;
                }

                return logicIndex;
            }
        }
        #endregion Logic Index

        /// <summary>
        /// Constructor taking a single parameter.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        public LogicEquation(DABase dataAttribute)
            : this(dataAttribute, string.Empty)
        {
        }

        /// <summary>
        /// Constructor taking two parameters.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        /// <param name="IEC61850NameSuffix">Name to override IEC 61850 name in case the IEC 61850 name is not needed.</param>
        public LogicEquation(DABase dataAttribute, string IEC61850NameSuffix)
            : this(dataAttribute, IEC61850NameSuffix, LogicVariablePrefix.EQ)
        {
        }

        

        /// <summary>
        /// Constructor taking three parameters.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        /// <param name="IEC61850NameSuffix">Name to override IEC 61850 name in case the IEC 61850 name is not needed.</param>
        /// <param name="logicVariablePrefix">AdvancedScopedVariable to differentiate association logic from feeder logic.</param>
        public LogicEquation(DABase dataAttribute, string IEC61850NameSuffix, LogicVariablePrefix logicVariablePrefix)
            : this(dataAttribute, IEC61850NameSuffix, logicVariablePrefix, 0)
        {
        }

        /// <summary>
        /// Constructor taking four parameters.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        /// <param name="IEC61850NameSuffix">Name to override IEC 61850 name in case the IEC 61850 name is not needed.</param>
        /// <param name="logicVariablePrefix">AdvancedScopedVariable to differentiate association logic from feeder logic.</param>
        /// <param name="logicIndexOffset">Value added to the logic index.</param>
        protected LogicEquation(DABase dataAttribute, string IEC61850NameSuffix, LogicVariablePrefix logicVariablePrefix, uint logicIndexOffset)
            : base(dataAttribute, logicVariablePrefix, IEC61850NameSuffix, logicIndexOffset)
        {
            LogicElements = new List<LogicElement>();
            LogicOperators = new List<LogicOperator>();
        }

        protected LogicEquation(LogicEquation other)
            : base(other)
        {
            // Creates new lists that hold the same element and operator objects. The getters are
            // virtual, so a subclass's generated operators are copied in as explicit ones.
            LogicElements = new List<LogicElement>(other.LogicElements);
            LogicOperators = new List<LogicOperator>(other.LogicOperators);
        }

        /// <summary>
        /// Subclasses override this to keep their runtime type, which Equals depends on.
        /// </summary>
        public virtual LogicEquation Clone()
        {
            return new LogicEquation(this);
        }

        private string Expression(List<string> variables)
        {
            var expression = new List<string>();

            // Operators sit between variables, so at most operators + 1 variables are used. With 3
            // variables and 1 operator the result is "a OR b" and the third variable is dropped.
            // Extra operators are ignored, and no variables gives an empty string.
            int count = Math.Min(variables.Count, LogicOperators.Count + 1);

            for (int index = 0; index < count; ++index)
            {
                expression.Add(variables[index]);
                if (index < count - 1)
                {
                    expression.Add(LogicOperators[index].ToString());
                }
            }

            return string.Join(" ", expression);
        }

        /// <summary>
        /// Makes a string that represents all the logic in easily human readable form.
        /// </summary>
        /// <returns>A grounded string that reprents the logic in easily human readable form.  Empty string if method does not work.</returns>
        public virtual string ExpressionAsComment()
        {
            // Uses the same pairing as Expression(), so the comment lines up term by term with the
            // emitted logic.
            var variables = LogicElements.Select(element => element.MakeIec61850NameString()).ToList();

            return Expression(variables);
        }

        /// <summary>
        /// Makes a string that represents all the logic.
        /// </summary>
        /// <returns>A grounded string that reprents the logic.  Empty string if method does not work.</returns>
        public virtual string Expression()
        {
            var variables = LogicElements.Select(element => element.MakeElementString()).ToList();

            return Expression(variables);
        }

        /// <summary>
        /// Generate the ACSL statement to write LogicVariable to the output variable.
        /// </summary>
        /// <returns>String of the form OUT<N> := <LogicVariable>.</returns>
        public virtual string OutputStatement()
        {
            // Uses logicIndex, not LogicVariable, for the number, so the output is always OUT plus
            // the same index. For example, "OUT5 := EQ5;".
            if (!logicIndex.HasValue || string.IsNullOrEmpty(LogicVariable))
                return string.Empty;

            var components = new string[]
            {
                LogicVariablePrefix.OUT.ToString(), logicIndex.Value.ToString(), ":=", LogicVariable
            };

            return string.Format("{0}{1} {2} {3};", components);
        }

        /// <summary>
        /// Generate the full ACSL statement.
        /// </summary>
        /// <returns>String of the form EQ<N> := <Expression>;</returns>
        public string Statement()
        {
            if (string.IsNullOrEmpty(LogicVariable))
                return string.Empty;

            var result = Expression();
            var comment = ExpressionAsComment();

            // An empty expression becomes the constant 0, so a valid assignment is still emitted.
            // The comment then reads FALSE.
            if (string.IsNullOrWhiteSpace(result))
            {
                result = "0";
                comment = "FALSE";
            }

            var components = new object[]{LogicVariable, ":=", result, IEC61850Name, comment};

            // Produces, for example, "EQ5 := <expr>; //name := <readable expr>", reusing ":=" in
            // the comment.
            return string.Format("{0} {1} {2}; //{3} {1} {4}", components);
        }

        #region ILogicBase Members
        /// <summary>
        /// Overriden LogicEquations method returns a list of just this equation.
        /// </summary>
        /// <returns>Self.</returns>
        public override List<LogicEquation> LogicEquations()
        {
            return new List<LogicEquation>() { this };
        }
        #endregion ILogicBase Members

        #region ILogicSerializer Members
        /// <summary>
        /// Returns collection of LogicEquation full statements.
        /// </summary>
        public virtual List<string> Statements()
        {
            // Returns an empty list instead of an empty string, so callers can concatenate the
            // results without blank lines.
            string equation = Statement();

            if (!string.IsNullOrEmpty(equation)) 
                return new List<string>() { equation };
            
            return new List<string>();
        }

        /// <summary>
        /// Returns collection of LogicEquation variable definitions.
        /// </summary>
        public virtual List<string> VariablesDefinition()
        {
            string variablesDefinition = VariableDefinition();

            if (!string.IsNullOrEmpty(variablesDefinition))   
                return new List<string> { variablesDefinition };
            
            return new List<string>();
        }

        /// <summary>
        /// Returns collection of LogicEquation output statements.
        /// </summary>
        public virtual List<string> OutputStatements()
        {
            string outputStatement = OutputStatement();

            if (!string.IsNullOrEmpty(outputStatement))
                return new List<string> { outputStatement };
            
            return new List<string>();
        }
        #endregion ILogicSerializer Members
    }
}
