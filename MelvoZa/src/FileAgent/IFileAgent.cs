using System.IO;
using System.Threading.Tasks;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Reads and writes stored files.
    /// </summary>
    public interface IFileAgent
    {
        /// <summary>
        /// Opens a file of a storage by its path inside the storage; null when it is missing.
        /// </summary>
        Task<Stream> OpenReadAsync(int storageId, string storagePath);

        /// <summary>
        /// Opens the stored file an input names.
        /// </summary>
        Task<Stream> OpenReadAsync(FAInput input);

        /// <summary>
        /// Creates (or replaces) the stored file an input names; disposing the stream ends the write.
        /// </summary>
        Task<Stream> OpenWriteAsync(FAInput input);

        /// <summary>
        /// Creates (or replaces) a file of a storage by its path inside the storage, of the given length.
        /// </summary>
        Task<Stream> OpenWriteAsync(int storageId, string storagePath, long length);

        Task<bool> ExistsFileAsync(int storageId, string storagePath);

        Task<bool> DeleteFileAsync(int storageId, string storagePath);

        /// <summary>
        /// Copies the stream into the stored file an input names.
        /// </summary>
        Task<FADownloadResult> WriteFileAsync(string token, int regionId, FAInput input, Stream inputStream);

        /// <summary>
        /// Copies the stored file an input names into the given stream.
        /// </summary>
        Task<FADownloadResult> DownloadFileAsync(string token, int regionId, FAInput input, Stream outputStream);

        /// <summary>
        /// The stored file an input names, as it is on the storage.
        /// </summary>
        Task<FileAgentResult> GetRealFileInfoAsync(FAInput input);

        /// <summary>
        /// Measures the space of a storage.
        /// </summary>
        Task<RegionStorageInfo> GetStorageInfo(int storageId);

        /// <summary>
        /// Copies the content of a version to the target version of a FACopyFileInput.
        /// </summary>
        Task<FADownloadResult> CopyFileAsync(FAInput input);

        /// <summary>
        /// The MD5 of the stored file an input names.
        /// </summary>
        Task<FADownloadResult> GetMd5CodeAsync(FAInput input);
    }
}
