using System.IO;
using System.Threading.Tasks;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Region;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// The file agent on the local disk: a storage is a folder (the storage row's path); a file version's data
    /// is "files/&lt;fileVerId&gt;" in it and a file made from a version is "conversions/&lt;fileVerId&gt;/&lt;name&gt;".
    /// </summary>
    public class FileAgentBase : IFileAgent
    {
        /// <summary>
        /// Storage 0 is the shared folder ("shared" under the storage root) that the servers of a region share.
        /// </summary>
        private const int SharedStorageId = 0;

        private readonly FA fa;
        private readonly IEDoc2Instance instance;

        protected FileAgentBase(FA fa, IEDoc2Instance instance)
        {
            this.fa = fa;
            this.instance = instance;
        }

        public static IFileAgent Create(FA fa, IEDoc2Instance instance)
        {
            return new FileAgentBase(fa, instance);
        }

        public Task<Stream> OpenReadAsync(int storageId, string storagePath)
        {
            string path = GetFullPath(storageId, storagePath);
            Stream stream = File.Exists(path) ? File.OpenRead(path) : null;
            return Task.FromResult(stream);
        }

        public Task<Stream> OpenReadAsync(FAInput input)
        {
            Stream stream = new FAStream(File.OpenRead(GetFullPath(input)), input.RuleStorageResult.StorageId);
            return Task.FromResult(stream);
        }

        public Task<Stream> OpenWriteAsync(FAInput input)
        {
            string path = GetFullPath(input);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Stream stream = new FAStream(File.Create(path), input.RuleStorageResult.StorageId);
            return Task.FromResult(stream);
        }

        public Task<Stream> OpenWriteAsync(int storageId, string storagePath, long length)
        {
            string path = GetFullPath(storageId, storagePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Stream stream = File.Create(path);
            stream.SetLength(length);
            return Task.FromResult(stream);
        }

        public Task<bool> ExistsFileAsync(int storageId, string storagePath)
        {
            return Task.FromResult(File.Exists(GetFullPath(storageId, storagePath)));
        }

        public Task<bool> DeleteFileAsync(int storageId, string storagePath)
        {
            string path = GetFullPath(storageId, storagePath);
            bool exists = File.Exists(path);
            if (exists)
            {
                File.Delete(path);
            }
            return Task.FromResult(exists);
        }

        public async Task<FADownloadResult> DownloadFileAsync(string token, int regionId, FAInput input, Stream outputStream)
        {
            string path = GetFullPath(input);
            if (!File.Exists(path))
            {
                return new FADownloadResult { IsSuccess = false, Reason = "file not found: " + input.FileVerId, EDoc2ErrorCode = 601 };
            }
            using (Stream stream = File.OpenRead(path))
            {
                await stream.CopyToAsync(outputStream);
            }
            return new FADownloadResult { IsSuccess = true, Reason = string.Empty, EDoc2ErrorCode = 0 };
        }

        public async Task<FADownloadResult> GetMd5CodeAsync(FAInput input)
        {
            string path = GetFullPath(input);
            if (!File.Exists(path))
            {
                return new FADownloadResult { IsSuccess = false, Reason = "file not found: " + input.FileVerId, EDoc2ErrorCode = 601 };
            }
            using (Stream stream = File.OpenRead(path))
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = await md5.ComputeHashAsync(stream);
                return new FADownloadResult { IsSuccess = true, Reason = string.Empty, MD5Code = System.Convert.ToHexString(hash).ToLowerInvariant() };
            }
        }

        public async Task<FADownloadResult> WriteFileAsync(string token, int regionId, FAInput input, Stream inputStream)
        {
            using (Stream stream = await OpenWriteAsync(input))
            {
                await inputStream.CopyToAsync(stream);
            }
            return new FADownloadResult { IsSuccess = true, Reason = string.Empty, EDoc2ErrorCode = 0 };
        }

        public Task<FileAgentResult> GetRealFileInfoAsync(FAInput input)
        {
            var file = new FileInfo(GetFullPath(input));
            return Task.FromResult(new FileAgentResult { RealFileInfo = file.Exists ? new RealFileInfo { FileSize = file.Length } : null });
        }

        public Task<RegionStorageInfo> GetStorageInfo(int storageId)
        {
            instance.RegionStorageManagement.GetRegionStorageById(storageId, out var storage);
            instance.RegionStorageManagement.UpdateStorageSpaceCache(storage);
            return Task.FromResult(new RegionStorageInfo { StorageId = storageId, TotalSpace = storage.TotalSpace, UsedSpace = storage.UsedSpace, FreeSpace = storage.FreeSpace });
        }

        public async Task<FADownloadResult> CopyFileAsync(FAInput input)
        {
            var copy = (FACopyFileInput)input;
            using (Stream content = await OpenReadAsync(input))
            {
                return await WriteFileAsync(null, 0, new FAInput(copy.TargetFileVerId, input.FileStorageType, input.RuleStorageResult, input.FileName), content);
            }
        }

        /// <summary>
        /// The path of a file inside a storage, on this disk.
        /// </summary>
        protected string GetFullPath(int storageId, string storagePath)
        {
            string root;
            if (storageId == SharedStorageId)
            {
                root = Path.Combine(RegionConfig.GetLocalRootPath(), "shared");
            }
            else
            {
                RegionStorageDataEntity storage = instance.DataProviderManager.RegionStorageDataProvider.SelectByPrimaryKeys(storageId);
                root = storage.StoragePath;
            }
            return Path.Combine(root, storagePath.TrimStart('/', '\\'));
        }

        /// <summary>
        /// The path of the stored file an input names: the path the rule gave, or the one made from the version.
        /// </summary>
        protected string GetFullPath(FAInput input)
        {
            string storagePath = input.RuleStorageResult.StoragePath;
            if (string.IsNullOrEmpty(storagePath))
            {
                storagePath = GetStoragePath(input.FileStorageType, input.FileVerId, input.FileName);
            }
            return GetFullPath(input.RuleStorageResult.StorageId, storagePath);
        }

        /// <summary>
        /// The path inside a storage of a file version's data, or of a file made from the version.
        /// </summary>
        internal static string GetStoragePath(FileStorageType fileStorageType, int fileVerId, string fileName)
        {
            return fileStorageType == FileStorageType.FILE_DATA
                ? Path.Combine("files", fileVerId.ToString())
                : Path.Combine("conversions", fileVerId.ToString(), fileName);
        }
    }
}
