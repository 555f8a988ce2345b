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
        /// file entity or the version's own path). A version given the stored file of another (a file made from a
        /// template) gets a copy of it at its own path, as versions share none.
        /// </summary>
        public int CreateFileStorageInfo(EDoc2FileStorageInfo fileStorageInfo)
        {
            string ownPath = FileAgentBase.GetStoragePath(fileStorageInfo.FileStorageType, fileStorageInfo.FileVerId, fileStorageInfo.FileName);
            string storagePath = fileStorageInfo.StoragePath ?? fileStorageInfo.FileEntityId ?? ownPath;
            int result = FindStoredFile(fileStorageInfo.FileVerId, fileStorageInfo.RegionId, storagePath, out EDoc2FileStorageInfo stored);
            if (result == (int)EDocErrorCode.Success && storagePath != ownPath)
            {
                RegionStorageDataEntity storage = StorageOf(stored.StorageId);
                Directory.CreateDirectory(Path.GetDirectoryName(EntityPath(storage, ownPath)));
                File.Copy(EntityPath(storage, storagePath), EntityPath(storage, ownPath), true);
            }
            return result;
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

        /// <summary>
        /// A page (from 1) of the versions after the given one that the source region stores and the target region
        /// does not, where the source region stores them.
        /// </summary>
        public int GetFileStorageByRegionId(int planId, int sourceRegionId, int targetRegionId, int pageSize, int pageNumber, int beginFileVerId, out bool isLast, out List<EDoc2FileStorageInfo> fileList)
        {
            List<int> missing = _instance.DataProviderManager.RegionStorageDataProvider.Query(s => s.RegionId == sourceRegionId)
                .Select(s => Path.Combine(s.StoragePath, "files")).Where(Directory.Exists)
                .SelectMany(Directory.GetFiles).Select(f => int.TryParse(Path.GetFileName(f), out int id) ? id : 0)
                .Where(id => id > beginFileVerId).Distinct().OrderBy(id => id)
                .Where(id => GetFileStorageInfo(id, targetRegionId, out _) != (int)EDocErrorCode.Success).ToList();
            fileList = missing.Skip((pageNumber - 1) * pageSize).Take(pageSize)
                .Select(id => { GetFileStorageInfo(id, sourceRegionId, out EDoc2FileStorageInfo info); return info; }).ToList();
            isLast = (long)pageNumber * pageSize >= missing.Count;
            return (int)EDocErrorCode.Success;
        }

        public int GetFileStorageByRegionId_new(int planId, int sourceRegionId, int targetRegionId, int pageSize, int pageNumber, int beginFileVerId, out bool isLast, out List<EDoc2FileStorageInfo> fileList)
        {
            return GetFileStorageByRegionId(planId, sourceRegionId, targetRegionId, pageSize, pageNumber, beginFileVerId, out isLast, out fileList);
        }

        /// <summary>
        /// The stored files of the region that a version with data of the given MD5 could share: none, as each
        /// version's data is a stored file of its own (no single-instance storage).
        /// </summary>
        public int GetFileEntityInfoByFileMd5AndAreaId(string fileMd5, int regionId, out List<EDoc2FileEntityInfo> fileEntityInfos)
        {
            fileEntityInfos = new List<EDoc2FileEntityInfo>();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Gives the version in the region the data of the stored file.
        /// </summary>
        public int UpdateFileStorageInfoEntityId(int fileVerId, int regionId, string fileEntityId)
        {
            RegionStorageDataEntity source = StoragesHolding(fileEntityId).FirstOrDefault();
            if (source == null || GetFileStorageInfo(fileVerId, regionId, out EDoc2FileStorageInfo info) != (int)EDocErrorCode.Success)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            File.Copy(EntityPath(source, fileEntityId), EntityPath(StorageOf(info.StorageId), info.StoragePath), true);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The storages keep no MD5 beside the data: successful when the stored file's data has the given MD5.
        /// </summary>
        public int UpdateFileEntityMd5(string fileEntityId, string fileMd5, bool finished)
        {
            RegionStorageDataEntity storage = StoragesHolding(fileEntityId).FirstOrDefault();
            return storage != null && string.Equals(Md5Of(EntityPath(storage, fileEntityId)), fileMd5, System.StringComparison.OrdinalIgnoreCase)
                ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        private static string Md5Of(string path)
        {
            using (Stream stream = File.OpenRead(path))
            {
                return System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(stream)).ToLowerInvariant();
            }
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
