using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;

namespace MelvoZa.Services
{
    public partial class FDFSManagement
    {
        /// <summary>
        /// Takes note of a file the file agent wrote: successful when the region's storage holds it (its path, its
        /// file entity or the version's own path).
        /// </summary>
        public int CreateFileStorageInfo(EDoc2FileStorageInfo fileStorageInfo)
        {
            string storagePath = fileStorageInfo.StoragePath ?? fileStorageInfo.FileEntityId
                ?? FileAgentBase.GetStoragePath(fileStorageInfo.FileStorageType, fileStorageInfo.FileVerId, fileStorageInfo.FileName);
            return FindStoredFile(fileStorageInfo.FileVerId, fileStorageInfo.RegionId, storagePath, out _);
        }

        public int CreateFileStorageInfo(IList<EDoc2FileStorageInfo> fileStorageInfos)
        {
            return fileStorageInfos.Sum(CreateFileStorageInfo);
        }

        /// <summary>
        /// Deletes the version's data from the region's storage.
        /// </summary>
        public int DeleteFileStorageInfo(int fileVerId, int regionId)
        {
            int result = GetFileStorageInfo(fileVerId, regionId, out EDoc2FileStorageInfo info);
            if (result == (int)EDocErrorCode.Success)
            {
                File.Delete(EntityPath(StorageOf(info.StorageId), info.StoragePath));
            }
            return result;
        }

        /// <summary>
        /// Moves the version's data from the storage of one region to the first storage of another.
        /// </summary>
        public int UpdateFileStorageRegionId(int fileVerId, int oldRegionId, int newRegionId)
        {
            RegionStorageDataEntity target = _instance.DataProviderManager.RegionStorageDataProvider
                .Query(s => s.RegionId == newRegionId).OrderBy(s => s.StorageId).FirstOrDefault();
            int result = GetFileStorageInfo(fileVerId, oldRegionId, out EDoc2FileStorageInfo info);
            if (result != (int)EDocErrorCode.Success || target == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            MoveEntity(EntityPath(StorageOf(info.StorageId), info.StoragePath), EntityPath(target, info.StoragePath));
            return result;
        }

        /// <summary>
        /// Moves the stored file to another path in each storage that holds it.
        /// </summary>
        public int UpdateFileEntityStoragePath(string fileEntityId, string storagePath)
        {
            List<RegionStorageDataEntity> storages = StoragesHolding(fileEntityId);
            foreach (RegionStorageDataEntity storage in storages)
            {
                MoveEntity(EntityPath(storage, fileEntityId), EntityPath(storage, storagePath));
            }
            return storages.Count == 0 ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The stored file in the first storage that holds it; null when none does.
        /// </summary>
        public int GetFileEntityInfo(string fileEntityId, out EDoc2FileEntityInfo fileEntityInfo)
        {
            RegionStorageDataEntity storage = StoragesHolding(fileEntityId).FirstOrDefault();
            fileEntityInfo = storage == null ? null : new EDoc2FileEntityInfo
            {
                FileEntityId = fileEntityId,
                StorageId = storage.StorageId,
                FileSize = new FileInfo(EntityPath(storage, fileEntityId)).Length
            };
            return storage == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the stored files from every storage that holds them.
        /// </summary>
        public int DeleteFileEntityInfoAndEntity(string token, List<string> fileEntityIds)
        {
            foreach (string fileEntityId in fileEntityIds)
            {
                foreach (RegionStorageDataEntity storage in StoragesHolding(fileEntityId))
                {
                    File.Delete(EntityPath(storage, fileEntityId));
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Where the file agent reads the version's file (the storage of the region that holds it) or writes it (the
        /// storage the region's storage rule picks for its size).
        /// </summary>
        public FileAgentAuthData GetFileAgentOperateData(FileAgentOperateParameter parameter)
        {
            EDoc2FileStorageInfo info;
            if (parameter.IsWrite)
            {
                _instance.RuleStorageManagement.GetRegionStorageRuleResult(parameter.RegionId, parameter.FileSize, parameter.FileStorageType, out var rule);
                info = new EDoc2FileStorageInfo
                {
                    FileVerId = parameter.FileVerId,
                    RegionId = parameter.RegionId,
                    StorageId = rule.StorageId,
                    StoragePlatform = rule.StoragePlatform,
                    FileStorageType = parameter.FileStorageType,
                    FileSize = parameter.FileSize
                };
                CreateFileStorageAndEntityInfo(ref info);
            }
            else
            {
                GetFileStorageInfo(parameter.FileVerId, parameter.RegionId, out info);
            }
            return new FileAgentAuthData { FileStorageInfo = info };
        }

        /// <summary>
        /// The same for a file agent of a NAS storage.
        /// </summary>
        public FileAgentAuthData GetFileAgentOperateData_FA(FileAgentOperateParameter parameter)
        {
            return GetFileAgentOperateData(parameter);
        }

        private RegionStorageDataEntity StorageOf(int storageId)
        {
            return _instance.DataProviderManager.RegionStorageDataProvider.SelectByPrimaryKeys(storageId);
        }

        private List<RegionStorageDataEntity> StoragesHolding(string fileEntityId)
        {
            return _instance.DataProviderManager.RegionStorageDataProvider.Query(s => s.RegionId != 0)
                .OrderBy(s => s.StorageId).Where(s => File.Exists(EntityPath(s, fileEntityId))).ToList();
        }

        /// <summary>
        /// The full path of a stored file in a storage; null for a path that leads out of the storage.
        /// </summary>
        private static string EntityPath(RegionStorageDataEntity storage, string fileEntityId)
        {
            string root = Path.GetFullPath(storage.StoragePath);
            string path = Path.GetFullPath(Path.Combine(root, fileEntityId.TrimStart('/', '\\')));
            return path.StartsWith(root + Path.DirectorySeparatorChar) ? path : null;
        }

        private static void MoveEntity(string from, string to)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Move(from, to, true);
        }
    }
}
