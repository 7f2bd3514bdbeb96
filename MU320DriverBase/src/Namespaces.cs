// Imported by MU320Configurator.Model's VTFuseFailure.cs, which takes no type from it; it holds a
// marker so that the using line resolves.
namespace MU320DriverBase.Params
{
    internal static class NamespaceMarker { }
}
