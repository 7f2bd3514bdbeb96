namespace Components.Logic.Util
{
    /// <summary>
    /// Order sets the integer values that TimerType and BinaryOutputType copy; reordering changes
    /// them.
    /// </summary>
    public enum LogicModifierType
    {
        // These logic modifiers (NONE, NOT, RISE, FALL) are expected to wrap the individual LogicElements
        NONE,

        NOT,

        RISE,

        FALL,

        // These logic modifiers (TON, TOFF, TONOFF, PULSE, and LATCH) are expected to wrap the equations as
        // defined by the user
        TON,

        TOFF,

        TONOFF,

        PULSE,

        LATCH
    }
}
