using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Linq;

namespace MelvoZa.Swagger.Extensions
{
    /// <summary>
    /// Orders the document's paths and tags by name.
    /// </summary>
    public class OrderDocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            var paths = swaggerDoc.Paths.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase).ToList();
            swaggerDoc.Paths.Clear();
            foreach (var path in paths)
            {
                swaggerDoc.Paths.Add(path.Key, path.Value);
            }
            if (swaggerDoc.Tags != null)
            {
                swaggerDoc.Tags = swaggerDoc.Tags.OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToList();
            }
        }
    }
}
