using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.Downloader.Model
{
    /// <summary>
    /// A file version to download and where it is stored.
    /// </summary>
    public class DownloadDocInfo
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        /// <summary>
        /// The file an attachment belongs to (0 for a plain file).
        /// </summary>
        public int MasterFileId { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string ContentType { get; set; }

        /// <summary>
        /// The folder path of the file inside the zip.
        /// </summary>
        public string Path { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public int StorageId { get; set; }

        public string StoragePath { get; set; }

        public bool isNeedEncryped { get; set; }

        public long EncryptFileSize { get; set; }

        /// <summary>
        /// The file's folder has a watermark.
        /// </summary>
        public bool WM { get; set; }

        /// <summary>
        /// The request's query values, for the watermark outside the request.
        /// </summary>
        public Dictionary<string, string> Queries { get; set; }
    }
}
