using System.Collections.Generic;

using Components.Logic.Util;

namespace Components.Logic.Parser
{
    /// <summary>
    /// Class that is a base class for all possible expressions
    /// </summary>
    public abstract class AbstractExpression
    {
        public readonly string text;
        /// <summary>
        /// Defaults to a fresh Modifier; the two-argument constructor replaces it with the one
        /// passed in.
        /// </summary>
        public readonly Modifier modifier = new Modifier();

        public abstract bool ParseStatus { get; }

        public AbstractExpression(string text)
        {
            this.text = text;
        }

        public AbstractExpression(string text, Modifier modifier) : this(text)
        {
            this.modifier = modifier;
        }

        /// <summary>
        /// A list of all unique variables in this expression
        /// </summary>
        /// <returns></returns>
        public virtual List<Variable> UniqueVariables()
        {
            // Expressions without variables add nothing to a parent's combined list.
            return new List<Variable>();
        }
    }
}
