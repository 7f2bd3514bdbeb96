// Imported by files of the first commit (003 Utility.cs, LogicInputSelectionViewModel.cs, 018
// StatusComponent.xaml.cs) that read nothing from it; it holds a marker so that the using line
// resolves.
namespace Components.LanguageResources
{
    internal static class NamespaceMarker { }
}
