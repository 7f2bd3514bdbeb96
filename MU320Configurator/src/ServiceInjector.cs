using MU320Configurator.ViewModel.EventArgs;
using Services;

namespace MU320Configurator.View
{
    /// <summary>
    /// Class used to inject services (MessageBoxService, etc)
    /// </summary>
    public static class ServiceInjector
    {
        /// <summary>
        /// Injects all services
        /// </summary>
        public static void InjectServices()
        {
            // Registers the dialog service that views fetch through ServiceContainer. If this is
            // not called first, their GetService lookups find nothing.
            ServiceContainer.Instance.AddService<IMessageBoxService>(new MessageBoxService());
        }
    }
}
