// Namespaces that files of this part import while no type of this part lives in them yet.

namespace Components.Logic.Commands { }

namespace Components.Logic.ViewModel.Controller { }
