namespace Components.Base.Util
{
    /// <summary>
    /// Form of a binary output: contact form A, B or C, or how a logic output drives it.
    /// </summary>
    public enum FormType
    {
        A,
        B,
        C,
        Latched,
        PulseOnToggle
    }
}
