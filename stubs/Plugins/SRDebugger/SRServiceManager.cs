// Replacement of SRF's SRServiceManager: a registry of service objects by interface type.
using System;
using System.Collections.Generic;

namespace SRF.Service
{
    /// <summary>Services register themselves (see StandardConsoleService); nothing is made on demand,
    /// so GetService of a service nobody registered returns null.</summary>
    public static class SRServiceManager
    {
        private static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();

        public static T GetService<T>() where T : class =>
            s_Services.TryGetValue(typeof(T), out var service) ? (T)service : null;

        public static bool HasService<T>() where T : class => s_Services.ContainsKey(typeof(T));

        public static void RegisterService<T>(object service) where T : class => s_Services[typeof(T)] = (T)service;
    }
}
