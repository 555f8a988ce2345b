using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;

namespace MelvoZa.Services
{
    public partial class FDFSManagement : EDoc2ServiceBase, IFDFSManagement, IBaseManagement
    {
        /// <summary>
        /// Where the version's data is stored in the region: the storage of the region that holds it.
        /// Unsuccessful and null when no storage of the region holds it.
        /// </summary>
        public int GetFileStorageInfo(int fileVerId, int regionId, out EDoc2FileStorageInfo fileStorageInfo)
        {
            return FindStoredFile(fileVerId, regionId, FileAgentBase.GetStoragePath(FileStorageType.FILE_DATA, fileVerId, null), out fileStorageInfo);
        }

        /// <summary>
        /// Where the version's data is stored, in each region whose storage holds it.
        /// </summary>
        public int GetFileStorageInfo(int fileVerId, out System.Collections.Generic.IList<EDoc2FileStorageInfo> fileStorageInfos)
        {
            string storagePath = FileAgentBase.GetStoragePath(FileStorageType.FILE_DATA, fileVerId, null);
            fileStorageInfos = _instance.DataProviderManager.RegionStorageDataProvider
                .Query(s => s.RegionId > 0)
                .OrderBy(s => s.RegionId)
                .ThenBy(s => s.StorageId)
                .Where(s => File.Exists(Path.Combine(s.StoragePath, storagePath)))
                .Select(s => new EDoc2FileStorageInfo
                {
                    FileStorageType = FileStorageType.FILE_DATA,
                    FileVerId = fileVerId,
                    RegionId = s.RegionId,
                    StoragePlatform = (StoragePlatform)s.StoragePlatform,
                    StorageId = s.StorageId,
                    StoragePath = storagePath,
                    FileSize = new FileInfo(Path.Combine(s.StoragePath, storagePath)).Length,
                    FileEntityId = storagePath,
                    Finished = true
                })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Where a file made from the version (by conversion) is stored in the region.
        /// </summary>
        public int GetConversionFileStorageInfo(int fileVerId, int regionId, string convFileName, out EDoc2FileStorageInfo fileStorageInfo)
        {
            return FindStoredFile(fileVerId, regionId, FileAgentBase.GetStoragePath(FileStorageType.ConvertedFileStorage, fileVerId, convFileName), out fileStorageInfo);
        }

        /// <summary>
        /// Places a version about to be written in its storage: the path the file agent writes it to there.
        /// </summary>
        public int CreateFileStorageAndEntityInfo(ref EDoc2FileStorageInfo fileStorageInfo)
        {
            fileStorageInfo.StoragePath = FileAgentBase.GetStoragePath(fileStorageInfo.FileStorageType, fileStorageInfo.FileVerId, fileStorageInfo.FileName);
            return (int)EDocErrorCode.Success;
        }

        private int FindStoredFile(int fileVerId, int regionId, string storagePath, out EDoc2FileStorageInfo fileStorageInfo)
        {
            RegionStorageDataEntity storage = _instance.DataProviderManager.RegionStorageDataProvider
                .Query(s => s.RegionId == regionId)
                .OrderBy(s => s.StorageId)
                .FirstOrDefault(s => File.Exists(Path.Combine(s.StoragePath, storagePath)));
            if (storage == null)
            {
                fileStorageInfo = null;
                return (int)EDocErrorCode.Unsuccessful;
            }
            fileStorageInfo = new EDoc2FileStorageInfo
            {
                FileVerId = fileVerId,
                RegionId = regionId,
                StoragePlatform = (StoragePlatform)storage.StoragePlatform,
                StorageId = storage.StorageId,
                StoragePath = storagePath,
                FileSize = new FileInfo(Path.Combine(storage.StoragePath, storagePath)).Length,
                FileEntityId = storagePath,
                Finished = true
            };
            return (int)EDocErrorCode.Success;
        }
    }
}
