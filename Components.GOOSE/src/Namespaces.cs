// Namespace that the code imports with "using" but takes no type from. A namespace exists in C#
// only when it holds a type, so it gets one internal marker type.

namespace Components.GOOSE
{
    internal static class NamespaceMarker
    {
    }
}
