using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace MelvoZa.Core.SignalrService
{
    /// <summary>
    /// Startup's hooks of the SignalR debug log: the hub filter that writes it and the endpoints that switch it.
    /// </summary>
    public static class SignalrDebugExtensions
    {
        /// <summary>
        /// Adds the hub filter that logs hub calls while the debug log is on.
        /// </summary>
        public static IServiceCollection AddSignalrDebug(this IServiceCollection services)
        {
            services.Configure<HubOptions>(options => options.AddFilter<SignalrDebugFilter>());
            return services;
        }

        /// <summary>
        /// Answers the open and close paths of the options by switching the debug log on or off.
        /// </summary>
        public static IApplicationBuilder UseSignalrDebug(this IApplicationBuilder app, Action<SignalrDebugOptions> configure)
        {
            var options = new SignalrDebugOptions();
            configure(options);
            app.Use((context, next) =>
            {
                string path = context.Request.Path.Value;
                if (!string.IsNullOrEmpty(options.OpenEndpoint) && string.Equals(path, options.OpenEndpoint, StringComparison.OrdinalIgnoreCase))
                {
                    SignalrDebug.Enabled = true;
                    return context.Response.WriteAsync("signalr debug on");
                }
                if (!string.IsNullOrEmpty(options.CloseEndpoint) && string.Equals(path, options.CloseEndpoint, StringComparison.OrdinalIgnoreCase))
                {
                    SignalrDebug.Enabled = false;
                    return context.Response.WriteAsync("signalr debug off");
                }
                return next();
            });
            return app;
        }
    }
}
