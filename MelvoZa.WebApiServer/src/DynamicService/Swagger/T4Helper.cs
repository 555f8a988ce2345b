using System.IO;
using RazorLight;

namespace MelvoZa.DynamicService.Swagger
{
    /// <summary>
    /// Renders a Razor template file (.cshtml) with its model into text (RazorLight).
    /// </summary>
    public static class T4Helper
    {
        /// <summary>
        /// The HTML of the interface document that the template at templatePath makes of the model.
        /// </summary>
        public static string GeneritorSwaggerHtml(string templatePath, object model)
        {
            var engine = new RazorLightEngineBuilder()
                .UseFileSystemProject(Path.GetDirectoryName(templatePath))
                .SetOperatingAssembly(typeof(T4Helper).Assembly)
                .UseMemoryCachingProvider()
                .Build();
            return engine.CompileRenderAsync(Path.GetFileName(templatePath), model).GetAwaiter().GetResult();
        }
    }
}
