using Microsoft.AspNetCore.Hosting;

namespace MelvoZa.DynamicService.Swagger
{
    /// <summary>
    /// Turns the Swagger pages of the API into documents, with files under the web root.
    /// </summary>
    public class SpireDocHelper
    {
        private readonly IWebHostEnvironment _hostingEnvironment;

        public SpireDocHelper(IWebHostEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }
    }
}
