using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Swagger.Extensions
{
    /// <summary>
    /// Lists in the document one tag for each controller that has actions in it, by name.
    /// </summary>
    public class BasicDocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            if (swaggerDoc.Tags == null)
            {
                swaggerDoc.Tags = new List<OpenApiTag>();
            }
            var names = context.ApiDescriptions
                .Select(d => d.ActionDescriptor.RouteValues.TryGetValue("controller", out string name) ? name : null)
                .Where(n => !string.IsNullOrEmpty(n))
                .Distinct()
                .OrderBy(n => n);
            foreach (var name in names)
            {
                if (!swaggerDoc.Tags.Any(t => t.Name == name))
                {
                    swaggerDoc.Tags.Add(new OpenApiTag { Name = name });
                }
            }
        }
    }
}
