using Microsoft.AspNetCore.StaticFiles;

namespace MelvoZa.Website.Core.Utils
{
    /// <summary>
    /// The content types of file extensions.
    /// </summary>
    public static class MimeTypeMap
    {
        private static readonly FileExtensionContentTypeProvider provider = new FileExtensionContentTypeProvider();

        /// <summary>
        /// The content type of the extension (such as ".pdf"); "application/octet-stream" when it is unknown.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            string contentType;
            if (!provider.TryGetContentType("file" + extension, out contentType))
            {
                contentType = "application/octet-stream";
            }
            return contentType;
        }
    }
}
