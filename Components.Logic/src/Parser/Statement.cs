/*
 * Parses one line of logic text into an assigned Variable and its right-hand expression, then
 * classifies the line by the shape of that expression. The constructor splits the text once, and
 * every classifier reads only the resulting variable and expression fields. IsAssociationEquation,
 * IsLatch and IsTimerAssociation all reuse the private check for a lone variable or a flat OR/AND
 * list of variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Logic.Parser;
using Components.Logic.Util;

namespace Components.Logic.Parser {
    public class Statement {
        #region fields

        public readonly string text;
        public readonly Variable variable;
        public readonly AbstractExpression expression;

        #endregion fields

        #region properties

        public bool ParseStatus {
            get {
                return variable.ParseStatus && expression.ParseStatus;
            }
        }

        #endregion properties

        #region constructors

        /// <summary>
        /// The statement must not be null. For "A := B OR C; x", the text before the first ';' is
        /// split on ':' and '=' and trimmed into "A", "" and "B OR C", so the first piece becomes
        /// the variable and the last the expression; text without ':=' gives one piece, which is
        /// used for both.
        /// </summary>
        public Statement(string statement) {
            var arr = Split(statement);

            text = statement;
            variable = new Variable(arr.FirstOrDefault());
            expression = ExpressionFactory.Create(arr.LastOrDefault());
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// The shape check comes last, so latches, timer associations and pulses are never counted
        /// as plain associations.
        /// </summary>
        public bool IsAssociationEquation() {
            return !IsLatch() && !IsTimerAssociation() && !IsPulse() && IsAssociationEquation(expression);
        }

        public bool IsLogicOutput() {
            return variable.prefix == LogicVariablePrefix.DIGOUT;
        }

        /// <summary>
        /// Returns true when the left variable's index is at or above firstInternalIndex, e.g.
        /// index 12 with a first internal index of 10; returns false when either index is missing.
        /// </summary>
        public bool IsInternalEquation(uint? firstInternalIndex) {
            if (!firstInternalIndex.HasValue) {
                return false;
            }

            var leftIndex = variable.index;
            if (leftIndex.HasValue) {
                return firstInternalIndex <= variable.index;
            }

            return false;
        }

        public bool IsLatch() {
            var expr = expression as Latch;
            return !object.ReferenceEquals(null, expr) && IsAssociationEquation(expr.set) && IsAssociationEquation(expr.reset);
        }

        /// <summary>
        /// A pulse is a TOFF-modified expression holding exactly one RISE-modified element, which
        /// is a variable or a flat OR/AND list of variables; any other shape returns false at the
        /// first mismatch.
        /// </summary>
        public bool IsPulse() {
            if (expression.modifier.type != (LogicModifierType.TOFF)) {
                return false;
            }

            var expr = expression as Expression;
            if (object.ReferenceEquals(null, expr) || expr.expressions.Count != 1) {
                return false;
            }

            var element = expr.expressions[0];
            if (element.modifier.type != (LogicModifierType.RISE)) {
                return false;
            }

            if (element is Variable) {
                return true;
            }

            var subExpression = element as Expression;
            return !object.ReferenceEquals(null, subExpression) && subExpression.operators.All(isOrAndOperator) && subExpression.expressions.All(isVariable);
        }

        public bool IsTimerAssociation() {
            return !IsPulse() && expression.modifier.IsTimer() && IsAssociationEquation(expression);
        }

        #endregion public methods

        private static List<string> Split(string statement) {
            var seps = ":=".ToCharArray();
            statement = statement.Split(';').FirstOrDefault();
            var lst = new List<string>(statement.Split(seps));
            return lst.ConvertAll(delegate(string item) { return item.Trim(); });
        }

        private static Func<LogicOperator, bool> isOrOperator = (LogicOperator op) => {
            return op == LogicOperator.OR;
        };

        private static Func<LogicOperator, bool> isOrAndOperator = (LogicOperator op) => {
            return op == LogicOperator.OR || op == LogicOperator.AND;
        };

        private static Func<AbstractExpression, bool> isVariable = (AbstractExpression obj) => {
            return obj is Variable;
        };

        /// <summary>
        /// Accepts a lone variable, or an Expression whose operators are all OR or AND and whose
        /// operands are all variables; nested expressions fail.
        /// </summary>
        private static bool IsAssociationEquation(AbstractExpression obj) {
            if (obj is Variable) {
                return true;
            }
            var expr = obj as Expression;
            return !object.ReferenceEquals(null, expr) && expr.operators.All(isOrAndOperator) && expr.expressions.All(isVariable);
        }
    }
}
