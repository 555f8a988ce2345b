using System.Linq;
using MelvoZa.Services;

namespace MelvoZa.FileContent
{
    /// <summary>
    /// Which files have their text content indexed.
    /// </summary>
    public static class FileContentUtil
    {
        /// <summary>
        /// Whether a file of the extension and size (bytes) has text the search index reads: a text type, not empty.
        /// </summary>
        public static bool CheckFileType(string extName, long size)
        {
            return size > 0 && SearchManagement.TextExtensions.Contains((extName ?? string.Empty).ToLowerInvariant());
        }
    }
}
