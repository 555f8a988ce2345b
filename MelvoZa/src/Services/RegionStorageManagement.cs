using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.FDFS.Storage;
using MelvoZa.Platform;
using Newtonsoft.Json;
using MelvoZa.Package.Log;
using MelvoZa.Region.Dto;

namespace MelvoZa.Services
{
    public partial class RegionStorageManagement : EDoc2ServiceBase, IRegionStorageManagement, IBaseManagement
    {
        /// <summary>
        /// The last measured space of each storage, by storage id.
        /// </summary>
        private static readonly EDoc2CacheManager storageSpaceCache = new EDoc2CacheManager("regionStorageSpaceCache");

        /// <summary>
        /// How often the timer measures the storages again: ten minutes.
        /// </summary>
        private const double SpaceUpdateInterval = 1000 * 60 * 10;

        private static System.Timers.Timer spaceTimer;

        /// <summary>
        /// Gives a region without storage its first storage (a row and its folder); a region that has storages
        /// keeps them. The storage's folder is made if it is missing.
        /// </summary>
        public int InitStorageByRegionId(int regionId, InitRegionStorageDto initRegionStorageInfo)
        {
            var storageDataProvider = _instance.DataProviderManager.RegionStorageDataProvider;
            if (storageDataProvider.QueryCount(s => s.RegionId == regionId) == 0)
            {
                foreach (string storagePath in initRegionStorageInfo.StoragePaths ?? new List<string> { initRegionStorageInfo.StoragePath })
                {
                    storageDataProvider.Insert(new RegionStorageDataEntity
                    {
                        RegionId = regionId,
                        StorageName = initRegionStorageInfo.StorageName ?? Path.GetFileName(storagePath),
                        StoragePlatform = (int)initRegionStorageInfo.StoragePlatform,
                        StoragePath = storagePath,
                        StorageConfig = initRegionStorageInfo.StorageConfig,
                        CreateTime = DateTime.Now
                    });
                    LogManager.Info("InitStorageByRegionId", $"regionId={regionId}, storage={storagePath}");
                }
            }
            foreach (RegionStorageDataEntity entity in storageDataProvider.Query(s => s.RegionId == regionId))
            {
                Directory.CreateDirectory(entity.StoragePath);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetRegionStorageById(int storageId, out EDoc2RegionStorage storage)
        {
            RegionStorageDataEntity entity = _instance.DataProviderManager.RegionStorageDataProvider.SelectByPrimaryKeys(storageId);
            storage = entity == null ? null : ToRegionStorage(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Measures the storage's space (the disk's size and free space, the bytes of the files in the storage)
        /// and keeps it in the storage's row and in the space cache.
        /// </summary>
        public int UpdateStorageSpaceCache(EDoc2RegionStorage storage)
        {
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(storage.StoragePath)));
            storage.TotalSpace = drive.TotalSize;
            storage.FreeSpace = drive.AvailableFreeSpace;
            storage.UsedSpace = Directory.Exists(storage.StoragePath)
                ? new DirectoryInfo(storage.StoragePath).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length)
                : 0;

            var storageDataProvider = _instance.DataProviderManager.RegionStorageDataProvider;
            RegionStorageDataEntity entity = storageDataProvider.SelectByPrimaryKeys(storage.StorageId);
            entity.TotalSpace = storage.TotalSpace;
            entity.FreeSpace = storage.FreeSpace;
            entity.UsedSpace = storage.UsedSpace;
            storageDataProvider.Update(entity);
            storageSpaceCache.Add(storage.StorageId.ToString(), storage);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Measures every storage of the region.
        /// </summary>
        public int UpdateRegionStorageSpaceCache(int regionId)
        {
            IList<RegionStorageDataEntity> entities = _instance.DataProviderManager.RegionStorageDataProvider.Query(s => s.RegionId == regionId);
            foreach (RegionStorageDataEntity entity in entities)
            {
                UpdateStorageSpaceCache(ToRegionStorage(entity));
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Starts the timer that measures the storages of every region again and again.
        /// </summary>
        public void TimedUpdateRegionStorageSpaceCache()
        {
            spaceTimer = new System.Timers.Timer
            {
                AutoReset = true,
                Interval = SpaceUpdateInterval
            };
            spaceTimer.Elapsed += (sender, args) =>
            {
                try
                {
                    foreach (RegionDataEntity region in _instance.DataProviderManager.RegionDataProvider.Select())
                    {
                        UpdateRegionStorageSpaceCache(region.RegionId);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("TimedUpdateRegionStorageSpaceCache", ex.Message, ex);
                }
            };
            spaceTimer.Enabled = true;
        }

        private static EDoc2RegionStorage ToRegionStorage(RegionStorageDataEntity entity)
        {
            var storage = new EDoc2RegionStorage
            {
                StorageId = entity.StorageId,
                RegionId = entity.RegionId,
                StorageName = entity.StorageName,
                StoragePlatform = (StoragePlatform)entity.StoragePlatform,
                StoragePath = entity.StoragePath,
                TotalSpace = entity.TotalSpace,
                UsedSpace = entity.UsedSpace,
                FreeSpace = entity.FreeSpace,
                FileStorageType = (FileStorageType)entity.FileStorageType,
                StorageType = (RegionStorageType)entity.StorageType,
                StorageStatus = (RegionStorageStatus)entity.StorageStatus,
                ReservedSpace = entity.ReservedSpace,
                ReservedUnit = (StorageReservedUnit)entity.ReservedUnit,
                StorageConfigList = JsonConvert.DeserializeObject<List<EDoc2RegionStorageConfig>>(entity.StorageConfig ?? "[]"),
                CreateTime = entity.CreateTime,
                UpdateTime = entity.UpdateTime
            };
            storage.AvailableSpace = Math.Max(0, storage.FreeSpace - (storage.ReservedSpace << (10 * (int)storage.ReservedUnit)));
            return storage;
        }
    }
}
