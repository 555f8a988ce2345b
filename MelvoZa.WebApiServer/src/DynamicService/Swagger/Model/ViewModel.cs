using System.Collections.Generic;
using Microsoft.OpenApi.Models;

namespace MelvoZa.DynamicService.Swagger.Model
{
    /// <summary>
    /// The interface document page: the Swagger document and the version of each interface (by its url).
    /// </summary>
    public class ViewModel
    {
        public ViewModel(OpenApiDocument swagger, Dictionary<string, string> verInfos)
        {
            Swagger = swagger;
            VerInfos = verInfos;
        }

        public OpenApiDocument Swagger { get; }

        public Dictionary<string, string> VerInfos { get; }
    }
}
