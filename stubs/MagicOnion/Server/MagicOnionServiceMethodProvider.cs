// Stand-in for MagicOnion's service binding: a Grpc.AspNetCore method provider that adds each method of a
// MagicOnion service interface as the gRPC unary method /{InterfaceName}/{MethodName}.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Grpc.AspNetCore.Server.Model;
using Grpc.Core;
using MessagePack;
using Microsoft.Extensions.DependencyInjection;

namespace MagicOnion.Server
{
    internal class MagicOnionServiceMethodProvider<TService> : IServiceMethodProvider<TService> where TService : class
    {
        private static readonly MethodInfo AddMethodDefinition = typeof(MagicOnionServiceMethodProvider<TService>)
            .GetMethod(nameof(AddMethod), BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly MagicOnionOptions options;
        private readonly IMagicOnionLogger logger;

        public MagicOnionServiceMethodProvider(MagicOnionOptions options, IServiceProvider serviceProvider)
        {
            this.options = options;
            logger = serviceProvider.GetService<IMagicOnionLogger>();
        }

        public void OnServiceMethodDiscovery(ServiceMethodProviderContext<TService> context)
        {
            Type serviceInterface = MagicOnionExtensions.GetServiceInterface(typeof(TService));
            if (serviceInterface == null)
            {
                return;
            }
            foreach (MethodInfo method in serviceInterface.GetMethods())
            {
                Type returnType = method.ReturnType;
                if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(UnaryResult<>))
                {
                    AddMethodDefinition.MakeGenericMethod(returnType.GetGenericArguments()[0])
                        .Invoke(this, new object[] { context, serviceInterface, method });
                }
            }
        }

        private void AddMethod<TResult>(ServiceMethodProviderContext<TService> context, Type serviceInterface, MethodInfo method)
        {
            MessagePackSerializerOptions serializerOptions = options.SerializerOptions ?? MessagePackSerializer.DefaultOptions;
            Type[] parameterTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();
            Method<object[], object> grpcMethod = new Method<object[], object>(
                MethodType.Unary,
                serviceInterface.Name,
                method.Name,
                MessagePackMarshallers.CreateArgumentsMarshaller(parameterTypes, serializerOptions),
                MessagePackMarshallers.CreateValueMarshaller(typeof(TResult), serializerOptions));
            string methodPath = grpcMethod.FullName;

            context.AddUnaryMethod<object[], object>(grpcMethod, new List<object>(), async (service, arguments, callContext) =>
            {
                logger?.BeginInvokeMethod(methodPath);
                Stopwatch stopwatch = Stopwatch.StartNew();
                bool isErrorOrInterrupted = false;
                try
                {
                    UnaryResult<TResult> result = (UnaryResult<TResult>)method.Invoke(service, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                    return await result;
                }
                catch (RpcException ex)
                {
                    isErrorOrInterrupted = true;
                    logger?.Error(ex, methodPath);
                    throw;
                }
                catch (Exception ex)
                {
                    isErrorOrInterrupted = true;
                    logger?.Error(ex, methodPath);
                    string detail = options.IsReturnExceptionStackTraceInErrorDetail
                        ? ex.ToString()
                        : "An exception was thrown by " + methodPath + ".";
                    throw new RpcException(new Status(StatusCode.Unknown, detail));
                }
                finally
                {
                    logger?.EndInvokeMethod(methodPath, stopwatch.Elapsed.TotalMilliseconds, isErrorOrInterrupted);
                }
            });
        }
    }
}
