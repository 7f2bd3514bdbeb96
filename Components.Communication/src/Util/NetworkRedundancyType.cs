namespace Components.Communication.Util
{
    /// <summary>
    /// Network redundancy of the Ethernet ports, stored as its number in the private parameters.
    /// Single is the name the driver uses for no redundancy, the same value as NONE.
    /// </summary>
    public enum NetworkRedundancyType
    {
        NONE = 0,
        PRP = 1,
        Single = NONE
    }
}
