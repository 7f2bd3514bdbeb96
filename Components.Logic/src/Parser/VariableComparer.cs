/*
 * Treats two Variable instances as equal when their text fields match, and hashes on that same
 * text so hash-based collections agree with Equals.
 */
using Components.Logic.Parser;
using System.Collections.Generic;

namespace Components.Logic.Parser
{
    public class VariableComparer : IEqualityComparer<Variable>
    {
        public bool Equals(Variable x, Variable y)
        {
            return x.text == y.text;
        }

        public int GetHashCode(Variable obj)
        {
            return obj.text.GetHashCode();
        }
    }
}
