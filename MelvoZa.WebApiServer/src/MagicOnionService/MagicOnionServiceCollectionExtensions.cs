using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MagicOnion.Server;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace MelvoZa.MagicOnionService
{
    /// <summary>
    /// Registers, scoped, the MagicOnion service implementations (classes deriving from ServiceBase&lt;T&gt;)
    /// of the MelvoZa assemblies: the organisation ones (namespace containing ".Organization") and the others.
    /// </summary>
    public static class MagicOnionServiceCollectionExtensions
    {
        private const string OrganizationNamespacePart = ".Organization";

        public static IServiceCollection AddMagicOnionImpService(this IServiceCollection services)
        {
            foreach (Type type in FindServiceTypes().Where(t => !IsOrganizationService(t)))
            {
                services.TryAddScoped(type);
            }
            return services;
        }

        public static IServiceCollection AddMagicOnionOrganizationGrpcService(this IServiceCollection services)
        {
            foreach (Type type in FindServiceTypes().Where(IsOrganizationService))
            {
                services.TryAddScoped(type);
            }
            return services;
        }

        private static bool IsOrganizationService(Type type)
        {
            return type.Namespace != null && type.Namespace.Contains(OrganizationNamespacePart);
        }

        private static bool IsMelvoZaAssembly(AssemblyName name)
        {
            return name.Name != null && name.Name.StartsWith("MelvoZa", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsServiceType(Type type)
        {
            if (type == null || !type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition)
            {
                return false;
            }
            for (Type current = type.BaseType; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(ServiceBase<>))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The service classes of the loaded MelvoZa assemblies and of the MelvoZa assemblies they reference.
        /// </summary>
        private static List<Type> FindServiceTypes()
        {
            Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
            Queue<Assembly> pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && IsMelvoZaAssembly(a.GetName())));
            while (pending.Count > 0)
            {
                Assembly assembly = pending.Dequeue();
                if (!assemblies.TryAdd(assembly.GetName().Name, assembly))
                {
                    continue;
                }
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies().Where(IsMelvoZaAssembly))
                {
                    if (assemblies.ContainsKey(reference.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(Assembly.Load(reference));
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
            }

            List<Type> serviceTypes = new List<Type>();
            foreach (Assembly assembly in assemblies.Values)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                serviceTypes.AddRange(types.Where(IsServiceType));
            }
            return serviceTypes;
        }
    }
}
