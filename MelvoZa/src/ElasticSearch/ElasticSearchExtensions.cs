using Elasticsearch.Net;
using MelvoZa.Package.ElasticSearch;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace MelvoZa.ElasticSearch
{
    /// <summary>
    /// Startup's hooks that let the Elasticsearch clients share one HTTP connection.
    /// </summary>
    public static class ElasticSearchExtensions
    {
        /// <summary>
        /// Registers one NEST HTTP connection for all Elasticsearch clients.
        /// </summary>
        public static IServiceCollection AddEsHttpConnection(this IServiceCollection services)
        {
            services.AddSingleton<IConnection, HttpConnection>();
            return services;
        }

        /// <summary>
        /// Hands the app's services to ESClientProvider so its clients use the registered connection.
        /// </summary>
        public static IApplicationBuilder UseEsLocator(this IApplicationBuilder app)
        {
            ESClientProvider.ServiceProvider = app.ApplicationServices;
            return app;
        }
    }
}
