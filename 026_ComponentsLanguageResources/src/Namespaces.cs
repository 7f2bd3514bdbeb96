// Imported by 003 Utility.cs, LogicInputSelectionViewModel.cs and 018 StatusComponent.xaml.cs,
// which take no type from it; it holds a marker so that the using line resolves.
namespace Components.LanguageResources
{
    internal static class NamespaceMarker { }
}
