using Microsoft.AspNetCore.Builder;

namespace MelvoZa.UploadTempFileMiddleware
{
    /// <summary>
    /// Startup's hook of the temp-file upload.
    /// </summary>
    public static class TempFileUploadExtensions
    {
        public static IApplicationBuilder UseTempFileUpload(this IApplicationBuilder app)
        {
            return app.UseMiddleware<TempFileUploadMiddleware>();
        }
    }
}
