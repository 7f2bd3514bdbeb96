// Namespaces that the code imports with "using" but takes no type from. A namespace exists in C#
// only when it holds a type, so each gets one internal marker type.

namespace OpenSCL.TypeDefinitions
{
    internal static class NamespaceMarker
    {
    }
}

namespace IEC61850.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace IEC61850.TissueEngine.Model
{
    internal static class NamespaceMarker
    {
    }
}
