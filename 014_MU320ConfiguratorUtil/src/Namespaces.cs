// The namespaces below are imported by files of the first commit that read nothing from them;
// each holds a marker so that the using lines resolve.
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
