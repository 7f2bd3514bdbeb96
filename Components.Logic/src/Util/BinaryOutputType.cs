/*
 * Output kinds whose integer values equal the matching LogicModifierType members, so either enum
 * can be cast to the other.
 */
namespace Components.Logic.Util
{
    public enum BinaryOutputType
    {
        NONE = (int)LogicModifierType.NONE,
        TON = (int)LogicModifierType.TON,
        TOFF = (int)LogicModifierType.TOFF,
        TONOFF = (int)LogicModifierType.TONOFF,
        PULSE = (int)LogicModifierType.PULSE,
        LATCH = (int)LogicModifierType.LATCH
    }
}
