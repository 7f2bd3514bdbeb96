namespace Components.IEC61850.Base.Types
{
    /// <summary>
    /// Values of a double position (Dbpos) stVal. intermediate and bad are the names the logic
    /// uses; the full names are declared first, so a value's name is the one of the internal event
    /// table, e.g. "[intermediate_state]".
    /// </summary>
    public enum DbPosEnum
    {
        intermediate_state = 0,
        off = 1,
        on = 2,
        bad_state = 3,
        intermediate = intermediate_state,
        bad = bad_state
    }
}
