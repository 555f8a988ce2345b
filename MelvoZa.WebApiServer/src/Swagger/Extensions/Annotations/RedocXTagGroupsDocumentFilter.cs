using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;

namespace MelvoZa.Swagger.Extensions.Annotations
{
    /// <summary>
    /// Groups the document's tags for ReDoc ("x-tagGroups"): one group for each area, the controllers outside areas under "Default".
    /// </summary>
    public class RedocXTagGroupsDocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            var groups = context.ApiDescriptions
                .Select(d => new
                {
                    Area = d.ActionDescriptor.RouteValues.TryGetValue("area", out string area) && !string.IsNullOrEmpty(area) ? area : "Default",
                    Tag = d.ActionDescriptor.RouteValues.TryGetValue("controller", out string controller) ? controller : null
                })
                .Where(g => !string.IsNullOrEmpty(g.Tag))
                .GroupBy(g => g.Area)
                .OrderBy(g => g.Key);
            var tagGroups = new OpenApiArray();
            foreach (var group in groups)
            {
                var tags = new OpenApiArray();
                foreach (var tag in group.Select(g => g.Tag).Distinct().OrderBy(t => t))
                {
                    tags.Add(new OpenApiString(tag));
                }
                tagGroups.Add(new OpenApiObject
                {
                    ["name"] = new OpenApiString(group.Key),
                    ["tags"] = tags
                });
            }
            swaggerDoc.Extensions["x-tagGroups"] = tagGroups;
        }
    }
}
