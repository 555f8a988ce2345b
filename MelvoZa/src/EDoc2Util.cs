using Microsoft.AspNetCore.StaticFiles;

namespace MelvoZa
{
    /// <summary>
    /// Helpers of the document store's files.
    /// </summary>
    public static class EDoc2Util
    {
        private static readonly FileExtensionContentTypeProvider contentTypes = new FileExtensionContentTypeProvider();

        /// <summary>
        /// The content type of a file extension (".pdf" gives "application/pdf"); "application/octet-stream" when unknown.
        /// </summary>
        public static string GetContentType(string fileExtName)
        {
            return contentTypes.TryGetContentType("x" + fileExtName, out string contentType) ? contentType : "application/octet-stream";
        }
    }
}
