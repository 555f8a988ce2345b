using System.Net.Http;
using MelvoZa.Common.HttpRequest;
using Microsoft.Extensions.DependencyInjection;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// The HTTP clients that fetch watermark pictures: the app's client factory, once Startup has handed over its
    /// services.
    /// </summary>
    public static class WaterHttpClientExtensions
    {
        public static IHttpClientFactory HttpClientFactory
        {
            get { return HttpClientLocator.ServiceProvider?.GetService<IHttpClientFactory>(); }
        }
    }
}
