// Namespace that ServiceInjector imports while no type lives in it. It is declared here, where it
// is imported, and not in the view model part: there, a namespace named EventArgs inside
// MU320Configurator.ViewModel would take the place of System.EventArgs for all of its code.

namespace MU320Configurator.ViewModel.EventArgs { }
