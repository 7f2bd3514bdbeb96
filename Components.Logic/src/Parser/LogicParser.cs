/*
 * Turns the text of a logic program into equation models. The statement lines between the last
 * END_VAR and END_PROGRAM are parsed into Statement objects. Statements are dropped if they failed
 * to parse, are internal equations, target an OUT-prefixed variable, or use a variable with no
 * model object. The rest are converted by the nested ParserToModelConverter, which looks up model
 * objects in a de-duplicated dictionary keyed by LogicVariable. It picks a latch, pulse, timer or
 * association equation by statement kind, and wraps outputs in a LogicOutput.
 */
using Components.Logic.Model;
using Components.Logic.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Components.Logic.Parser
{
    public class LogicParser
    {
        /// <summary>
        /// This is the converter's own dictionary, so the filter in Parse and the later lookups use
        /// the same mapping.
        /// </summary>
        private Dictionary<string, LogicBase> DaMap { get { return parserToModel.daMap; } }
        private ParserToModelConverter parserToModel;

        public LogicParser(List<LogicBase> dataAttributes)
        {
            parserToModel = new ParserToModelConverter(dataAttributes);
        }

        /// <summary>
        /// The filter checks that the target and every unique variable in the expression are keys
        /// in DaMap. Because of this, the unchecked daMap indexers in the converter do not throw
        /// for the statements that remain. Statements keep their source order.
        /// </summary>
        public List<LogicEquation> Parse(string text, uint? firstInternalIndex)
        {
            List<Statement> statements = ExtractStatements(text);
            statements.RemoveAll(statement =>
            {
                Func<Variable, bool> isVariableMapped = variable => DaMap.ContainsKey(variable.id);
                return !statement.ParseStatus
                    || statement.IsInternalEquation(firstInternalIndex)
                    || statement.variable.prefix == LogicVariablePrefix.OUT
                    || !DaMap.ContainsKey(statement.variable.id)
                    || !statement.expression.UniqueVariables().All(isVariableMapped);
            });
            return statements.ConvertAll<LogicEquation>(parserToModel.ToLogicEquation);
        }

        public List<LogicEquation> Parse(string text)
        {
            return Parse(text, null);
        }

        /// <summary>
        /// Example: "VAR x END_VAR\n a := b;\nEND_PROGRAM" splits on END_VAR plus any following
        /// whitespace, leaving "a := b;\nEND_PROGRAM". Splitting that on END_PROGRAM leaves "a :=
        /// b;\n". If either keyword is missing, Split returns the whole text as one piece, so it is
        /// kept.
        /// </summary>
        private List<Statement> ExtractStatements(string text)
        {
            string[] newLine = { "\n" };
            string keyWords = String.Format("{0}\\s*", "END_VAR");
            text = Regex.Split(text, keyWords).LastOrDefault();
            text = Regex.Split(text, "END_PROGRAM").FirstOrDefault();
            // Removing carriage returns turns CRLF line endings into plain newlines. Tabs are
            // deleted outright rather than replaced by spaces.
            text = Regex.Replace(text, @"[\f\r\t\v]", String.Empty);
            // The "." does not match a newline, so each match stops at the end of its line. A
            // comment on the last line with no trailing newline is not removed.
            text = Regex.Replace(text, @"//.+\n", "\n");
            // Blank lines are discarded and each remaining line becomes one Statement, so a
            // statement cannot span several lines.
            List<string> lines = new List<string>(text.Split(newLine, StringSplitOptions.RemoveEmptyEntries).ToList());
            return lines.ConvertAll<Statement>(line => new Statement(line));
        }

        /// <summary>
        /// Treats two model objects as equal when their LogicVariable strings are equal. This is
        /// used to remove duplicates before building the dictionary.
        /// </summary>
        private class LogicBaseEqualityComparer : IEqualityComparer<LogicBase>
        {
            #region IEqualityComparer Members

            public bool Equals(LogicBase x, LogicBase y)
            {
                return x.LogicVariable == y.LogicVariable;
            }

            public int GetHashCode(LogicBase obj)
            {
                return obj.LogicVariable.GetHashCode();
            }
            #endregion
        }

        private class ParserToModelConverter
        {
            public readonly Dictionary<string, LogicBase> daMap;

            public ParserToModelConverter(List<LogicBase> dataAttributes)
            {
                LogicBaseEqualityComparer comparer = new LogicBaseEqualityComparer();
                // Distinct keeps the first object for each LogicVariable. Without this step,
                // ToDictionary would throw on a duplicate key.
                dataAttributes = dataAttributes.Distinct(comparer).ToList();
                daMap = dataAttributes.ToDictionary(logicBase => logicBase.LogicVariable);
            }

            /// <summary>
            /// Unlike the other builders, this one passes the whole LogicBase rather than its
            /// dataAttribute. A null operator list keeps the equation's default operators.
            /// </summary>
            private AssociationLogicEquation CreateAssociationLogicEquation(Statement statement)
            {
                var inputAtt = daMap[statement.variable.id];
                AssociationLogicEquation associationLogicEquation = new AssociationLogicEquation(inputAtt);
                associationLogicEquation.LogicElements.AddRange(CreateLogicElements(statement.expression));
                associationLogicEquation.LogicOperators = GetOperators(statement) ?? associationLogicEquation.LogicOperators;
                return associationLogicEquation;
            }

            /// <summary>
            /// The expression is assumed to be a Latch. Set and reset get separate element lists,
            /// but operators are taken only from the set side.
            /// </summary>
            private LatchLogicEquation CreateLatchEquation(Statement statement)
            {
                var inputAtt = daMap[statement.variable.id].dataAttribute;
                LatchLogicEquation latchEquation = new LatchLogicEquation(inputAtt, statement.variable.prefix);
                latchEquation.isLatchEnabled = true;
                Latch latch = statement.expression as Latch;
                latchEquation.SetLatchReset(CreateLogicElements(latch.reset));
                latchEquation.SetLatchSet(CreateLogicElements(latch.set));
                latchEquation.SetLatchSetOperators(GetOperators(statement) ?? latchEquation.LogicOperators);
                return latchEquation;
            }

            /// <summary>
            /// The drop-off time comes from the first modifier argument. Elements and operators
            /// come from the first sub-expression, which is the expression the pulse wraps.
            /// </summary>
            private TimerAssociationLogicEquation CreatePulseLogicEquation(Statement statement)
            {
                var inputAtt = daMap[statement.variable.id].dataAttribute;
                Modifier modifier = statement.expression.modifier;
                TimerAssociationLogicEquation timerEquation = new TimerAssociationLogicEquation(inputAtt, statement.variable.prefix);
                timerEquation.timer.Type = TimerType.PULSE;
                timerEquation.timer.DropOffTimer = modifier.args[0];
                Expression expression = statement.expression as Expression;
                AbstractExpression abstractExpression = expression.expressions[0];
                timerEquation.LogicElements.AddRange(CreateLogicElements(abstractExpression));
                timerEquation.LogicOperators = GetOperators(statement) ?? timerEquation.LogicOperators;
                return timerEquation;
            }

            /// <summary>
            /// modifier.type is cast straight to TimerType. TOFF uses args[0] as drop-off and TON
            /// uses it as pick-up. TONOFF uses args[0] as pick-up and args[1] as drop-off. The
            /// remaining types set no times.
            /// </summary>
            private TimerAssociationLogicEquation CreateTimerAssociationLogicEquation(Statement statement)
            {
                var inputAtt = daMap[statement.variable.id].dataAttribute;
                Modifier modifier = statement.expression.modifier;
                TimerAssociationLogicEquation timerEquation = new TimerAssociationLogicEquation(inputAtt, statement.variable.prefix);
                timerEquation.timer.Type = (TimerType)modifier.type;
                switch (timerEquation.timer.Type)
                {
                    case TimerType.TOFF: timerEquation.timer.DropOffTimer = modifier.args[0]; break;
                    case TimerType.TON: timerEquation.timer.PickUpTimer = modifier.args[0]; break;
                    case TimerType.TONOFF: timerEquation.timer.PickUpTimer = modifier.args[0];
                        timerEquation.timer.DropOffTimer = modifier.args[1]; break;
                    case TimerType.NONE: break;
                    case TimerType.ONESHOT: break;
                    case TimerType.PULSE: break;
                    case TimerType.RETENTIVE: break;
                };
                timerEquation.LogicElements.AddRange(CreateLogicElements(statement.expression));
                timerEquation.LogicOperators = GetOperators(statement) ?? timerEquation.LogicOperators;
                return timerEquation;
            }

            private LogicElement CreateLogicElement(Variable variable)
            {
                var inputAtt = daMap[variable.id];
                // A NOT modifier on the variable makes the element negated.
                return new LogicElement(inputAtt, variable.modifier.type == LogicModifierType.NOT);
            }

            private static Func<AbstractExpression, Boolean> isVariable = obj => obj is Variable;

            /// <summary>
            /// Only direct Variable children of an Expression become elements, so nested
            /// sub-expressions add nothing. Any other expression type yields an empty list.
            /// </summary>
            private List<LogicElement> CreateLogicElements(AbstractExpression obj)
            {
                List<LogicElement> logicElements = new List<LogicElement>();
                if (obj is Variable)
                {
                    LogicElement logicElement = CreateLogicElement(obj as Variable);
                    logicElements.Add(logicElement);
                }
                else if (obj is Expression)
                {
                    var expression = obj as Expression;
                    var variables = expression.expressions.Where(isVariable).Cast<Variable>().ToList();
                    foreach (Variable variable in variables)
                    {
                        logicElements.Add(CreateLogicElement(variable));
                    }
                }
                return logicElements;
            }

            /// <summary>
            /// Checks run in a fixed order: latch, then pulse, then timer, then association. A
            /// statement matching none of them gets a bare equation with no elements.
            /// </summary>
            private LogicEquation CreateLogicEquation(Statement statement)
            {
                if (statement.IsLatch())
                {
                    return CreateLatchEquation(statement);
                }
                else if (statement.IsPulse())
                {
                    return CreatePulseLogicEquation(statement);
                }
                else if (statement.IsTimerAssociation())
                {
                    return CreateTimerAssociationLogicEquation(statement);
                }
                else if (statement.IsAssociationEquation())
                {
                    return CreateAssociationLogicEquation(statement);
                }
                var attribute = daMap[statement.variable.id].dataAttribute;
                return new LogicEquation(attribute);
            }

            /// <summary>
            /// The output and the equation it holds are both built from the same target data
            /// attribute.
            /// </summary>
            private LogicOutput CreateLogicOutput(Statement statement)
            {
                var attribute = daMap[statement.variable.id].dataAttribute;
                LogicOutput logicOutput = new LogicOutput(attribute);
                logicOutput.SetLogicEquation(CreateLogicEquation(statement));
                return logicOutput;
            }

            /// <summary>
            /// Returns null when no operator list applies, such as a latch whose set side is a
            /// single variable. Callers then use ?? to keep the equation's defaults.
            /// </summary>
            private List<LogicOperator> GetOperators(Statement statement)
            {
                if (statement.IsLatch())
                {
                    Latch expression = statement.expression as Latch;
                    Expression expressionSet = expression.set as Expression;
                    if (expressionSet != null)
                    {
                        return expressionSet.operators;
                    }
                }
                else
                {
                    Expression expression = statement.expression as Expression;
                    if (expression != null)
                    {
                        if (statement.IsPulse())
                        {
                            Expression expressioninner = expression.expressions[0] as Expression;
                            if (expressioninner != null)
                            {
                                return expressioninner.operators;
                            }
                        }
                        else if (statement.IsTimerAssociation() || statement.IsAssociationEquation())
                        {
                            return expression.operators;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// This is the method passed to ConvertAll in Parse, so each filtered statement goes
            /// through it exactly once.
            /// </summary>
            public LogicEquation ToLogicEquation(Statement statement)
            {
                if (statement.IsLogicOutput())
                {
                    return CreateLogicOutput(statement);
                }
                return CreateLogicEquation(statement);
            }
        }
    }

}
