/*
 * Parses logic-expression text into a tree of AbstractExpression nodes. Create reads a leading
 * modifier, tries the whole text as one Variable, and if that fails strips the modifier, splits on
 * top-level AND/OR words, builds each operand recursively and records the operators in order.
 * LATCH text is split at its first comma into reset and set parts, each built recursively.
 * Recursion stops at depth maxDeep, where empty nodes are returned. An operator counts only as a
 * whitespace-separated word with every parenthesis before it closed.
 */
using Components.Base.Util;
using Components.Logic.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static Components.Logic.Util.LogicModifierType;

namespace Components.Logic.Parser
{
    public static class ExpressionFactory
    {
        /// <summary>
        /// At this depth Create and CreateLatch return empty nodes instead of parsing further,
        /// which bounds recursion on deeply nested text.
        /// </summary>
        private static uint maxDeep = 5;
        /// <summary>
        /// RemoveModifier strips the first entry in this list whose prefix pattern matches, so list
        /// order can decide what is removed.
        /// </summary>
        private static List<LogicModifierType> modifiers = EnumUtil.Enumerators<LogicModifierType>();

        /// <summary>
        /// Mirrors AND and OR with the same numeric values under names that plain text is unlikely
        /// to contain, so top-level operators can be marked and then found by regex; casting back
        /// yields the LogicOperator.
        /// </summary>
        private enum PrivateLogicOperators
        {
            UNKNOWN = (int)LogicOperator.UNKNOWN,
            _a_n_d_ = (int)LogicOperator.AND,
            _o_r_ = (int)LogicOperator.OR
        }

        /// <summary>
        /// Only these operators split expressions; a word that parses to any other LogicOperator
        /// stays part of the operand text.
        /// </summary>
        private static List<LogicOperator> logicalOperators = new List<LogicOperator>()
        {
            LogicOperator.AND,
            LogicOperator.OR
        };

        public static AbstractExpression Create(string text)
        {
            return Create(text, deep: 0);
        }

        private static AbstractExpression Create(string text, uint deep)
        {
            // Depth guard: a fifth nested level is not parsed and yields an empty Expression.
            if (deep == maxDeep)
            {
                return new Expression();
            }

            Modifier modifier = ParseModifier(text);
            switch (modifier.type)
            {
                // LATCH skips the single-variable attempt because its two arguments are parsed
                // separately.
                case LogicModifierType.LATCH: return CreateLatch(text, deep);
                case LogicModifierType.NONE:
                case LogicModifierType.NOT:
                case LogicModifierType.RISE:
                case LogicModifierType.FALL:
                case LogicModifierType.TON:
                case LogicModifierType.TOFF:
                case LogicModifierType.TONOFF:
                    {
                        // Example: "a1 AND b2" gets the modifier from ParseModifier, becomes id
                        // "a1ANDb2", has no numeric index, fails ParseStatus and falls through to
                        // composite parsing.
                        Variable variable = CreateVariable(text, modifier);
                        if (variable.ParseStatus) return variable;
                    }
                    break;
            }

            // Unwraps a modifier around a group, so NOT(a AND b) is split as "a AND b".
            string expression = RemoveModifier(text, modifier).Trim();
            List<AbstractExpression> variables = new List<AbstractExpression>();
            // Each operand is parsed one level deeper, so nested groups recurse until maxDeep.
            foreach (string variableText in SplitExpressions(expression))
            {
                AbstractExpression variable = Create(variableText.Trim(), deep + 1);
                variables.Add(variable);
            }

            // Operators come back left to right, in the same order as the operands they separate.
            List<LogicOperator> operators = ParseLogicOperators(expression);
            return new Expression(text, modifier, variables, operators);
        }

        /// <summary>
        /// Split with a count of 2 cuts at the first comma only, so further commas stay in the set
        /// text, and with no comma the set text is empty.
        /// </summary>
        private static Latch CreateLatch(string text, uint deep)
        {
            if (deep == maxDeep)
            {
                return new Latch();
            }

            // Latch(R,  S)
            string expression = RemoveModifier(text, Latch.defaultModifier);

            // R, S
            List<string> expressions = expression.Split(new char[] { ',' }, 2).ToList();

            // R
            string reset     = expressions.FirstOrDefault().Trim();
            // S
            string set       = expressions.Count == 2 ? expressions.LastOrDefault().Trim() : string.Empty;

            // Latch(R, S)
            return new Latch(text, Create(reset, deep + 1), Create(set, deep + 1));
        }

        /// <summary>
        /// The Variable keeps the full original text and uses the unwrapped text as its id.
        /// </summary>
        private static Variable CreateVariable(string text, Modifier modifier)
        {
            // NOT(a1.Val["0"]) -> a1.Val["0"],
            string expression = RemoveModifier(text, modifier);

            // a1 -> new Variable();
            return new Variable(text, expression, modifier);
        }

        /// <summary>
        /// Text with a top-level operator gets a plain Modifier with no arguments. Otherwise
        /// whitespace is removed, the type is matched, and numeric suffixes become the arguments:
        /// "TON_12_1011(x)" matches "TON_12_1011(", splits to ["TON","12","1011"] and gives up 12,
        /// down 1011.
        /// </summary>
        private static Modifier ParseModifier(string expression)
        {
            if (SplitExpressions(expression).Count > 1)
            {
                return new Modifier();
            }

            expression = Regex.Replace(expression, @"\s", string.Empty);

            // TON(T_ON_Q2_OFF_MT, 12, 1011) -> TON
            LogicModifierType type = modifiers.FirstOrDefault(item =>
            {
                string pattern = string.Format(@"^{0}(_\d+)?(_\d+)?\(.*\)$", ToString(item));
                return Regex.IsMatch(expression, pattern);
            });

            uint? _up = null, _down = null;
            // Without the trailing ".*\)$" this captures only the name, suffixes and opening
            // parenthesis, which are then split on underscores.
            string pattern2 = string.Format(@"^{0}(_\d+)?(_\d+)?\(", ToString(type));
            Match match = Regex.Match(expression, pattern2);
            string arguments = Regex.Replace(match.Value, @"[\s\(]", string.Empty);
            List<string> times = Regex.Split(arguments, "_").ToList();

            // Index 0 holds the modifier name; a missing or non-numeric piece gives null.
            Func<int, uint?> toUint = (index) =>
            {
                if (times.Count <= index)
                {
                    return null;
                }
                uint value = 0;
                if (uint.TryParse(times[index], out value) == false) return null;
                return value;
            };

            _up = toUint(1);
            _down = toUint(2);
            return new Modifier() { args = new uint?[] { _up, _down }, type = type };
        }

        /// <summary>
        /// Marks only top-level operators with private names, then collects their matches in order.
        /// For "a AND (b OR c)" the text becomes "a _a_n_d_ (b OR c)", so the result is [AND] and
        /// the nested OR is left for the recursive parse of its group.
        /// </summary>
        private static List<LogicOperator> ParseLogicOperators(string expression)
        {
            expression = ReplaceLogicOperators(expression, ToPrivate);

            List<string> keywords = logicalOperators.ConvertAll(op => ToPrivate(op));
            string operatorPattern = string.Format(@"({0})", string.Join("|", keywords));

            List<LogicOperator> ret = new List<LogicOperator>();
            foreach (Match match in Regex.Matches(expression, operatorPattern))
            {
                string value = match.ToString().Trim();
                PrivateLogicOperators op = value.ParseEnum(PrivateLogicOperators.UNKNOWN);
                ret.Add((LogicOperator)op);
            }
            return ret;
        }

        private static string ReplaceLogicOperators(string expression, Func<LogicOperator, string> converter)
        {
            // Splits on whitespace, so operators count only when separated by spaces; parentheses
            // are counted wherever they appear within a word.
            List<string> words = Regex.Split(expression, @"\s+").ToList();

            int count = 0;

            // The depth count is shared across words and updated before the word is tested, so a
            // word is an operator only when every parenthesis opened so far has closed. A surplus
            // ')' is ignored, so the count never goes below zero.
            string HandleWord(string word)
            {
                foreach (char c in word)
                {
                    if (c == '(')
                    {
                        count++;
                    }
                    else if (c == ')')
                    {
                        if(count > 0)
                        {
                            count--;
                        }
                    }
                }

                LogicOperator op = count == 0 ? word.ParseEnum(LogicOperator.UNKNOWN) : LogicOperator.UNKNOWN;
                if (logicalOperators.Contains(op) == false) return word;
                return converter(op);
            }

            words = words.ConvertAll(word => HandleWord(word));
            // Words are rejoined with single spaces, so runs of whitespace in the input collapse.
            return string.Join(" ", words);
        }

        /// <summary>
        /// NONE returns the text unchanged; otherwise Any stops at the first prefix pattern that
        /// shortens the text, and only then is one trailing ')' removed.
        /// </summary>
        private static string RemoveModifier(string expression, Modifier info)
        {
            if (info.type == LogicModifierType.NONE)
            {
                return expression;
            }

            modifiers.Any(type =>
            {
                int len = expression.Count();
                // The \w* lets suffixed forms such as "TON_12_1011(" be removed in one step.
                string p = string.Format(@"^\s*{0}\w*\s*\(", ToString(type));
                expression = Regex.Replace(expression, p, string.Empty);

                if (expression.Count() == len)
                {
                    // no match found
                    return false;
                }

                expression = Regex.Replace(expression, @"\)\s*$", string.Empty);
                return true;
            });

            return expression;
        }

        /// <summary>
        /// Replaces each top-level operator with a marker and splits on it; the pieces keep their
        /// surrounding spaces, so callers trim them. "a AND (b OR c)" gives "a " and " (b OR c)". A
        /// count above one therefore means the text has a top-level operator.
        /// </summary>
        private static List<string> SplitExpressions(string expression)
        {
            string keyword = "_þ_";
            Func<LogicOperator, string> converter = (op) => { return keyword; };
            expression = ReplaceLogicOperators(expression, converter);
            return Regex.Split(expression, keyword).ToList();
        }

        private static string ToPrivate(LogicOperator op)
        {
            // The cast works only because the two enums share numeric values.
            PrivateLogicOperators po = (PrivateLogicOperators)op;
            return po.ToString();
        }

        private static string ToString(LogicModifierType type)
        {
            // An empty name makes the modifier patterns match bare text with no modifier name.
            if (type == LogicModifierType.NONE)
            {
                return string.Empty;
            }
            return type.ToString();
        }
    }
}
