using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// Gives the program's HTTP callers their HttpClient from the app's IHttpClientFactory once Startup has handed over the services.
    /// </summary>
    public static class HttpClientLocator
    {
        /// <summary>
        /// The app's services (set by UseHttpClientLocator).
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// A client from the app's factory; a plain HttpClient before the services are handed over.
        /// </summary>
        public static HttpClient CreateClient()
        {
            var factory = ServiceProvider == null ? null : ServiceProvider.GetService<IHttpClientFactory>();
            return factory == null ? new HttpClient() : factory.CreateClient();
        }
    }
}
