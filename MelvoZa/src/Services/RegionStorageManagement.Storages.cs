using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.FDFS.Storage;
using MelvoZa.Rule;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    public partial class RegionStorageManagement
    {
        /// <summary>
        /// Code of a region that does not exist.
        /// </summary>
        private const int RegionNotFound = 3001;

        /// <summary>
        /// Code of a storage that does not exist.
        /// </summary>
        private const int StorageNotFound = 902;

        /// <summary>
        /// Code of a storage without a path.
        /// </summary>
        private const int StoragePathEmpty = 908;

        public int GetRegionStorageByRegionId(int regionId, out IList<EDoc2RegionStorage> regionStorages)
        {
            regionStorages = _instance.DataProviderManager.RegionStorageDataProvider.Query(s => s.RegionId == regionId)
                .OrderBy(s => s.StorageId)
                .Select(ToRegionStorage)
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetAllRegionStorage(out IList<EDoc2RegionStorage> regionStorages)
        {
            regionStorages = _instance.DataProviderManager.RegionStorageDataProvider.Select()
                .OrderBy(s => s.RegionId)
                .ThenBy(s => s.StorageId)
                .Select(ToRegionStorage)
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a storage to its region (and, when asked, makes its folder on this disk).
        /// </summary>
        public int CreateRegionStorage(string token, EDoc2RegionStorage storage, bool createFolder, out int storageId)
        {
            storageId = 0;
            if (_instance.DataProviderManager.RegionDataProvider.SelectByPrimaryKeys(storage.RegionId) == null)
            {
                return RegionNotFound;
            }
            if (string.IsNullOrWhiteSpace(storage.StoragePath))
            {
                return StoragePathEmpty;
            }
            var entity = new RegionStorageDataEntity { RegionId = storage.RegionId, CreateTime = storage.CreateTime };
            CopyRegionStorage(storage, entity);
            _instance.DataProviderManager.RegionStorageDataProvider.Insert(entity);
            if (createFolder)
            {
                Directory.CreateDirectory(entity.StoragePath);
            }
            storageId = entity.StorageId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRegionStorage(string token, EDoc2RegionStorage storage)
        {
            var provider = _instance.DataProviderManager.RegionStorageDataProvider;
            RegionStorageDataEntity entity = provider.SelectByPrimaryKeys(storage.StorageId);
            if (entity == null)
            {
                return StorageNotFound;
            }
            CopyRegionStorage(storage, entity);
            provider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the storage with its storage rule and rule; the files on its disk stay.
        /// </summary>
        public int DeleteRegionStorage(string token, int storageId)
        {
            if (_instance.DataProviderManager.RegionStorageDataProvider.DeleteByPrimaryKeys(storageId) == 0)
            {
                return StorageNotFound;
            }
            IList<EDoc2StorageRule> storageRules;
            _instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.StorageManagement, out storageRules);
            foreach (EDoc2StorageRule storageRule in storageRules.Where(r => r.Rule != null && r.Rule.RuleType == EDoc2RuleType.Storage && r.Rule.RuleValue == storageId.ToString()))
            {
                _instance.FDFSManagement.DeleteStorageRule(token, storageRule.StorageRuleId);
                _instance.RuleManagement.DeleteRule(token, storageRule.RuleId);
            }
            return (int)EDocErrorCode.Success;
        }

        private static void CopyRegionStorage(EDoc2RegionStorage storage, RegionStorageDataEntity entity)
        {
            if (!string.IsNullOrWhiteSpace(storage.StoragePath))
            {
                entity.StoragePath = storage.StoragePath;
                entity.StoragePlatform = (int)storage.StoragePlatform;
                entity.FileStorageType = (int)storage.FileStorageType;
            }
            entity.StorageName = storage.StorageName;
            entity.StorageType = (int)storage.StorageType;
            entity.StorageStatus = (int)storage.StorageStatus;
            entity.ReservedSpace = storage.ReservedSpace;
            entity.ReservedUnit = (int)storage.ReservedUnit;
            entity.StorageConfig = JsonConvert.SerializeObject(storage.StorageConfigList ?? new List<EDoc2RegionStorageConfig>());
            entity.UpdateTime = storage.UpdateTime ?? DateTime.Now;
        }
    }
}
