/*
 * Represents a latch built from a set expression and a reset expression. Its validity and
 * variables combine those of both branches, and every latch carries one shared LATCH modifier.
 */
using System.Collections.Generic;
using System.Linq;

using Components.Logic.Util;

namespace Components.Logic.Parser
{
    public class Latch : AbstractExpression
    {
        public readonly AbstractExpression set;
        public readonly AbstractExpression reset;
        /// <summary>
        /// The base constructor stores this reference, so all latches share one Modifier instance,
        /// and a change to it affects every latch.
        /// </summary>
        public static Modifier defaultModifier;

        static Latch()
        {
            defaultModifier = new Modifier();
            defaultModifier.type = LogicModifierType.LATCH;
        }

        public override bool ParseStatus
        {
            get
            {
                return set.ParseStatus && reset.ParseStatus;
            }
        }

        /// <summary>
        /// Both branches are empty Expressions, so a default Latch reports ParseStatus false until
        /// real branches are supplied.
        /// </summary>
        public Latch() : this(string.Empty, new Expression(), new Expression())
        {
            
        }

        /// <summary>
        /// The argument order is reset first, then set, which is the reverse of the field order.
        /// </summary>
        public Latch(string text, AbstractExpression reset, AbstractExpression set) : base(text, defaultModifier)
        {
            this.set = set;
            this.reset = reset;
        }

        public override List<Variable> UniqueVariables()
        {
            VariableComparer varCom = new VariableComparer();
            // Set variables come first, so on duplicates the entry from the set branch is kept.
            List<Variable> variables = set.UniqueVariables();

            variables.AddRange(reset.UniqueVariables());

            return variables.Distinct(varCom).ToList();
        }
    }
}
