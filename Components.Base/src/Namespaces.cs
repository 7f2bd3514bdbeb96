// Namespaces that the code imports while taking no type from them (Components.Logic's
// LogicOutput.cs, LogicLatchViewModel.cs, BinaryBoardComponent.xaml.cs, BlockOutputComponent.xaml.cs,
// the program's FirmwareUpdateUserControl.xaml.cs); each holds a marker so that the using lines resolve.
namespace Components.Base
{
    internal static class NamespaceMarker { }
}

namespace Components.Base.Commands
{
    internal static class NamespaceMarker { }
}

namespace Components.Base.Commands.Extensions
{
    internal static class NamespaceMarker { }
}

namespace Components.Base.Model
{
    internal static class NamespaceMarker { }
}

namespace Components.Base.Util.Extensions
{
    internal static class NamespaceMarker { }
}
