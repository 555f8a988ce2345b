// Stand-in for MagicOnion's AddMagicOnion and MapMagicOnionService: registers the MagicOnion options and
// method provider with Grpc.AspNetCore, and maps every MagicOnion service class (a class deriving from
// ServiceBase<T>, which includes those registered in DI) of the loaded assemblies as a gRPC service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grpc.AspNetCore.Server.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace MagicOnion.Server
{
    public static class MagicOnionExtensions
    {
        public static IServiceCollection AddMagicOnion(this IServiceCollection services, Action<MagicOnionOptions> configureOptions)
        {
            MagicOnionOptions options = new MagicOnionOptions();
            configureOptions?.Invoke(options);
            services.AddSingleton(options);
            services.AddGrpc();
            services.TryAddEnumerable(ServiceDescriptor.Singleton(typeof(IServiceMethodProvider<>), typeof(MagicOnionServiceMethodProvider<>)));
            return services;
        }

        public static void MapMagicOnionService(this IEndpointRouteBuilder endpoints)
        {
            MethodInfo mapGrpcService = typeof(GrpcEndpointRouteBuilderExtensions)
                .GetMethod(nameof(GrpcEndpointRouteBuilderExtensions.MapGrpcService));
            foreach (Type serviceType in FindServiceTypes())
            {
                mapGrpcService.MakeGenericMethod(serviceType).Invoke(null, new object[] { endpoints });
            }
        }

        /// <summary>The T of the ServiceBase&lt;T&gt; that the type derives from, or null.</summary>
        internal static Type GetServiceInterface(Type type)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(ServiceBase<>))
                {
                    return current.GetGenericArguments()[0];
                }
            }
            return null;
        }

        private static List<Type> FindServiceTypes()
        {
            Assembly self = typeof(ServiceBase<>).Assembly;
            string selfName = self.GetName().Name;
            List<Type> serviceTypes = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || (assembly != self && !assembly.GetReferencedAssemblies().Any(n => n.Name == selfName)))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && GetServiceInterface(type) != null)
                    {
                        serviceTypes.Add(type);
                    }
                }
            }
            return serviceTypes;
        }
    }
}
