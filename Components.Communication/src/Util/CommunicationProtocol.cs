namespace Components.Communication.Util
{
    /// <summary>
    /// How the program reaches the device: over the network (SSH) or over a serial line (Kermit).
    /// TCP is the name the code uses for the network link, the same value as SSH.
    /// </summary>
    public enum CommunicationProtocol
    {
        SSH = 0,
        SERIE = 1,
        TCP = SSH
    }
}
