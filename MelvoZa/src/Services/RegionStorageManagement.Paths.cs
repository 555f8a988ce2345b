using System.IO;
using System.Linq;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    public partial class RegionStorageManagement
    {
        /// <summary>
        /// The path of a stored file (its storage name and extension) in the storage.
        /// </summary>
        public string BuildAbsolutePath(string extension, int storageId, string storageName)
        {
            GetRegionStorageById(storageId, out EDoc2RegionStorage storage);
            return Path.Combine(storage.StoragePath, storageName + extension);
        }

        /// <summary>
        /// The region's shared folder (the source of history imports).
        /// </summary>
        public int GetShareRegionStorage(int regionId, out EDoc2RegionStorage regionStorage)
        {
            return FirstStorage(regionId, RegionStorageType.SharedFolder, out regionStorage);
        }

        /// <summary>
        /// The region's disk storage that imports from its shared folder are written to.
        /// </summary>
        public int GetImportSyncRegionStorage(int regionId, out EDoc2RegionStorage regionStorage)
        {
            return FirstStorage(regionId, RegionStorageType.Disk, out regionStorage);
        }

        private int FirstStorage(int regionId, RegionStorageType storageType, out EDoc2RegionStorage regionStorage)
        {
            GetRegionStorageByRegionId(regionId, out var storages);
            regionStorage = storages.FirstOrDefault(s => s.StorageType == storageType);
            return regionStorage == null ? StorageNotFound : 0;
        }
    }
}
