/*
 * The first five values equal LogicModifierType's. ONESHOT (8) and RETENTIVE (9) follow PULSE, so
 * casting ONESHOT to LogicModifierType yields LATCH.
 */
namespace Components.Logic.Util
{
    public enum TimerType
    {
        NONE = (int)LogicModifierType.NONE,

        TON = (int)LogicModifierType.TON,

        TOFF = (int)LogicModifierType.TOFF,

        TONOFF = (int)LogicModifierType.TONOFF,

        PULSE = (int)LogicModifierType.PULSE,

        ONESHOT,

        RETENTIVE
    }
}
