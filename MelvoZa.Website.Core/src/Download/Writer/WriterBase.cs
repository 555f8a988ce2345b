using System.IO;
using MelvoZa.Downloader.Model;
using MelvoZa.Encryption;
using MelvoZa.Website.Download.Downloader;

namespace MelvoZa.Website.Download.Writer
{
    /// <summary>
    /// Writes one downloaded file into the output (the response or a zip entry).
    /// </summary>
    public abstract class WriterBase
    {
        /// <summary>
        /// The download the file belongs to.
        /// </summary>
        public DownloaderBase Downloader { get; set; }

        /// <summary>
        /// Writes the file's data; true when the file was sent.
        /// </summary>
        public abstract bool WriteData(Stream stream, Stream outputStream, string fileName, string contentType, DownloadDocInfo downloadDocInfo, EncryptedEngine encryptedEngine);
    }
}
