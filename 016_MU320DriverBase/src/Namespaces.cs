// Imported by a file of the first commit (011 VTFuseFailure.cs) that reads nothing from it; it
// holds a marker so that the using line resolves.
namespace MU320DriverBase.Params
{
    internal static class NamespaceMarker { }
}
