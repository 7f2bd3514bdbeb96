// Namespaces that files of this project import while no type of this project lives in them yet.

namespace Components.Logic.Commands { }

namespace Components.Logic.ViewModel.Controller { }
