using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;
using System.Reflection;

namespace MelvoZa.Swagger.Extensions
{
    /// <summary>
    /// Removes from the document the paths of actions marked [HiddenApi] (on the action or its controller).
    /// </summary>
    public class HiddenApiFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            foreach (var apiDescription in context.ApiDescriptions)
            {
                var descriptor = apiDescription.ActionDescriptor as ControllerActionDescriptor;
                if (descriptor == null)
                {
                    continue;
                }
                bool hidden = descriptor.MethodInfo.GetCustomAttribute<HiddenApiAttribute>() != null
                    || descriptor.ControllerTypeInfo.GetCustomAttribute<HiddenApiAttribute>() != null;
                if (!hidden)
                {
                    continue;
                }
                string key = "/" + apiDescription.RelativePath.Split('?')[0].TrimEnd('/');
                var pathKey = swaggerDoc.Paths.Keys.FirstOrDefault(p => string.Equals(p, key, System.StringComparison.OrdinalIgnoreCase));
                if (pathKey != null)
                {
                    swaggerDoc.Paths.Remove(pathKey);
                }
            }
        }
    }
}
