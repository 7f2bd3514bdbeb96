// Imported by Components.Logic's Utility.cs and LogicInputSelectionViewModel.cs and the program's
// StatusComponent.xaml.cs, which take no type from it; it holds a marker so that the using line
// resolves.
namespace Components.LanguageResources
{
    internal static class NamespaceMarker { }
}
