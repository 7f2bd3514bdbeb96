namespace Connections.Base
{
    /// <summary>
    /// The transport a command ran over.
    /// </summary>
    public enum ProtocolType
    {
        SSH,
        Telnet,
        Kermit
    }
}
