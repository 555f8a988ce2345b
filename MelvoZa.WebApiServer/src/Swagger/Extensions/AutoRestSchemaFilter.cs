using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace MelvoZa.Swagger.Extensions
{
    /// <summary>
    /// Marks enum schemas with the AutoRest extension "x-ms-enum" (the enum's name, values as numbers).
    /// </summary>
    public class AutoRestSchemaFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            if (context.Type != null && context.Type.IsEnum)
            {
                schema.Extensions["x-ms-enum"] = new OpenApiObject
                {
                    ["name"] = new OpenApiString(context.Type.Name),
                    ["modelAsString"] = new OpenApiBoolean(false)
                };
            }
        }
    }
}
