using System;
using System.Net.Http;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// The HTTP clients that fetch watermark pictures.
    /// </summary>
    public static class WaterHttpClientExtensions
    {
        public static IHttpClientFactory HttpClientFactory
        {
            get { throw new NotImplementedException(); }
        }
    }
}
