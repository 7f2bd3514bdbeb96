namespace Components.Binary.HMI
{
    /// <summary>
    /// Documents the namespace of the binary monitoring (HMI) code that MU320Configurator.Model
    /// imports; no type of that code lives in this project yet.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
