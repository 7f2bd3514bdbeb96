using System;
using System.Collections.Generic;

namespace Services
{
    /// <summary>
    /// Holds the services the program registers at its start (ServiceInjector) and hands them to
    /// the view models and views that ask for them by type.
    /// </summary>
    public class ServiceContainer
    {
        private static readonly ServiceContainer instance = new ServiceContainer();

        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// The container of the program.
        /// </summary>
        public static ServiceContainer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Registers the service for T, replacing the one registered before.
        /// </summary>
        public void AddService<T>(T service)
        {
            lock (services)
                services[typeof(T)] = service;
        }

        /// <summary>
        /// The service registered for T, or null.
        /// </summary>
        public T GetService<T>() where T : class
        {
            object service;
            lock (services)
                services.TryGetValue(typeof(T), out service);
            return service as T;
        }
    }
}
