/*
 * A leaf node of a parsed expression. The id has its whitespace removed and is split into a
 * trailing number, the index, and the text before it, the prefix. ParseStatus is true only when
 * the id is non-empty, the prefix is known, the index parsed and the modifier is valid. The
 * constructor must set id before calling Index and Prefix, because both read it.
 */
using Components.Base.Util;
using Components.Logic.Util;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Components.Logic.Parser
{
    public class Variable : AbstractExpression
    {
        public readonly string id;
        public readonly uint? index;
        public readonly LogicVariablePrefix prefix;

        public override bool ParseStatus
        {
            get
            {
                return
                    string.IsNullOrEmpty(id) == false &&
                    prefix != LogicVariablePrefix.UNKNOWN &&
                    modifier.ParseStatus &&
                    index != null;
            }
        }

        public Variable(string text) : this(text, text, new Modifier())
        {

        }

        public Variable(string text, string id, Modifier modifier) : base(text, modifier)
        {
            this.id = Regex.Replace(id, @"\s", string.Empty);
            index = Index();
            prefix = Prefix();
        }

        /// <summary>
        /// Drops the leading non-digits and parses the rest: "XY12" gives 12, while "X1Y2" leaves
        /// "1Y2" and gives null.
        /// </summary>
        private uint? Index()
        {
            Regex ind = new Regex(@"^\D+");
            string num = ind.Replace(id, string.Empty, 1);
            uint ret;
            if (uint.TryParse(num, out ret) == false)
                return null;
            return ret;
        }

        /// <summary>
        /// Drops the trailing digits and parses what is left as a prefix, so "XY12" is parsed as
        /// "XY", and an unrecognised prefix gives UNKNOWN.
        /// </summary>
        private LogicVariablePrefix Prefix()
        {
            Regex p = new Regex(@"[0-9]*$");
            return p.Replace(id, string.Empty, 1).ParseEnum(LogicVariablePrefix.UNKNOWN);
        }

        /// <summary>
        /// A leaf's only variable is itself.
        /// </summary>
        public override List<Variable> UniqueVariables()
        {
            return new List<Variable>() { this };
        }
    }
}
