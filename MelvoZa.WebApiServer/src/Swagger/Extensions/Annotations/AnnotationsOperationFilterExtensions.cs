using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Annotations;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace MelvoZa.Swagger.Extensions.Annotations
{
    /// <summary>
    /// Applies the actions' [SwaggerOperation] and [SwaggerResponse] annotations to the operations (hands on to Swashbuckle's AnnotationsOperationFilter).
    /// </summary>
    public class AnnotationsOperationFilterExtensions : IOperationFilter
    {
        private readonly AnnotationsOperationFilter _filter = new AnnotationsOperationFilter();

        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            _filter.Apply(operation, context);
        }
    }
}
