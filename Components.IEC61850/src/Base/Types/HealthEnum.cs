namespace Components.IEC61850.Base.Types
{
    /// <summary>
    /// Values of a Health stVal. Invalid is the name the logic uses for Alarm; Alarm is declared
    /// first, so the value's name (as in the internal event table, "[Alarm]") is "Alarm".
    /// </summary>
    public enum HealthEnum
    {
        Ok = 1,
        Warning = 2,
        Alarm = 3,
        Invalid = Alarm
    }
}
