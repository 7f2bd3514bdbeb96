/*
 * Holds an optional modifier type and up to two numeric arguments, and checks that the argument
 * count matches the type.
 */
using Components.Logic.Util;

namespace Components.Logic.Parser
{
    public class Modifier
    {
        public LogicModifierType type;
        public uint?[] args = new uint?[] { null, null };

        public bool ParseStatus
        {
            get
            {
                // TON and TOFF take exactly the first argument, and TONOFF takes both. Any other
                // type, including LATCH, is valid only when neither argument is given.
                switch (type)
                {
                    case LogicModifierType.TON:
                    case LogicModifierType.TOFF:
                        return args[0] != null && args[1] == null;
                    case LogicModifierType.TONOFF:
                        return args[0] != null && args[1] != null;
                    case LogicModifierType.NONE:
                    default:
                        return args[0] == null && args[1] == null;
                }
            }
        }

        public bool IsTimer() {
            return (type == LogicModifierType.TOFF) || (type == LogicModifierType.TON) || (type == LogicModifierType.TONOFF);
        }
    }
}
