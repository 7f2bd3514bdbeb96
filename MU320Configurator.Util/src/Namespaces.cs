// Namespaces that the code imports with "using" but takes no type from; each holds a marker so
// that the using lines resolve.
namespace MU320Configurator.Util.Language
{
    internal static class NamespaceMarker { }
}

namespace MU320Configurator.Util.Extensions
{
    internal static class NamespaceMarker { }
}

namespace MU320Configurator.Util.Comparers
{
    internal static class NamespaceMarker { }
}

namespace MU320Configurator.Util.StaticClasses
{
    internal static class NamespaceMarker { }
}
