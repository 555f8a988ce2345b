using System;
using System.Collections.Concurrent;

namespace MelvoZa.Form.Core.Helper
{
    /// <summary>
    /// Hands out the form services, one shared object per service class.
    /// </summary>
    public static class ServiceHelper
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public static T Service<T>() where T : class, new()
        {
            return (T)services.GetOrAdd(typeof(T), type => new T());
        }
    }
}
