// Namespace that FirmwareUpdateViewModel imports while no type lives in it. It is only used inside
// this project, so the declaration alone lets the using line resolve.
//
// MU320Configurator.ViewModel.EventArgs, which the view's ServiceInjector imports, is declared in
// the view project (MU320Configurator) instead: a namespace of that name here would make every
// "EventArgs" written inside MU320Configurator.ViewModel bind to it in place of System.EventArgs.

namespace MU320Configurator.ViewModel.Connections { }
