using System.IO;
using MelvoZa.Document;
using MelvoZa.Region;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public partial class StorageManagement : IEDoc2StorageDirectoryManagement
    {
        /// <summary>
        /// The storage server (null when there is none).
        /// </summary>
        public IEDoc2StorageServer GetStorageServer(int serverId)
        {
            GetStorageServer(null, serverId, out IEDoc2StorageServer storageServer);
            return storageServer;
        }

        /// <summary>
        /// The path of the version's stored file in this region's documents directory.
        /// </summary>
        public string GetAbsolutePathInternal(IEDoc2FileVer fileVer)
        {
            return GetAbsolutePathInternal(Path.GetExtension(fileVer.File_VerName), RegionConfig.CurrentRegionId, fileVer.FilePhyStorageName);
        }
    }
}
