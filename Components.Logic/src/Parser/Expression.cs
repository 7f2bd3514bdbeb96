/*
 * Models a chain of sub-expressions joined by logic operators, where operators[i] sits between
 * expressions[i] and expressions[i + 1]. Validity and the variable list are both gathered
 * recursively from the children, so nested expressions and latches contribute through their own
 * overrides.
 */
using System.Collections.Generic;
using System.Linq;

using Components.Logic.Util;

namespace Components.Logic.Parser
{
    /// <summary>
    /// A class that contains a list of Expressions and a list of operator.
    /// </summary>
    public class Expression : AbstractExpression
    {
        public readonly List<AbstractExpression> expressions = new List<AbstractExpression>();
        public readonly List<LogicOperator> operators = new List<LogicOperator>();

        public override bool ParseStatus
        {
            get
            {
                
                // For "a AND b OR c" there are 3 expressions and 2 operators, so 2 + 1 == 3 holds.
                // An empty default Expression has 0 + 1 != 0, so it never reports success.
                return operators.Count + 1 == expressions.Count && modifier.ParseStatus && expressions.All(exp => exp.ParseStatus);
            }
        }

        public Expression() : base(string.Empty)
        {

        }

        public Expression(string text, Modifier modifier,
            List<AbstractExpression> subExpressions, List<LogicOperator> operators) : base(text, modifier)
        {
            // The caller's lists are stored as given, not copied, so later changes to them show up
            // here.
            this.operators = operators;
            expressions = subExpressions;
        }

        public override List<Variable> UniqueVariables()
        {
            List<Variable> variables = new List<Variable>();

            foreach (AbstractExpression sub in expressions)
            {
                variables.AddRange(sub.UniqueVariables());
            }

            VariableComparer varCom = new VariableComparer();

            // Distinct keeps the first occurrence of each variable that VariableComparer treats as
            // equal, so the order follows the order of the sub-expressions.
            return variables.Distinct(varCom).ToList();
        }
    }
}
