// Namespace that MessageBoxService imports while reading nothing from it; it holds a marker so
// that the using line resolves.
namespace ResourcesLanguage
{
    internal static class NamespaceMarker { }
}
