// Namespaces that the code imports with "using" but takes no type from. A namespace exists in C#
// only when it holds a type, so each gets one internal marker type.

namespace Components.IEC61850
{
    internal static class NamespaceMarker
    {
    }
}

namespace Components.IEC61850.HMI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Components.IEC61850.Objects
{
    internal static class NamespaceMarker
    {
    }
}

namespace Components.IEC61850.Containers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Components.IEC61850.Base.Dataset
{
    internal static class NamespaceMarker
    {
    }
}
