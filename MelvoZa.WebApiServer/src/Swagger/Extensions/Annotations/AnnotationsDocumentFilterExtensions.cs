using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Annotations;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace MelvoZa.Swagger.Extensions.Annotations
{
    /// <summary>
    /// Applies the controllers' [SwaggerTag] descriptions to the document (hands on to Swashbuckle's AnnotationsDocumentFilter).
    /// </summary>
    public class AnnotationsDocumentFilterExtensions : IDocumentFilter
    {
        private readonly AnnotationsDocumentFilter _filter = new AnnotationsDocumentFilter();

        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            _filter.Apply(swaggerDoc, context);
        }
    }
}
