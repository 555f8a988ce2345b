using System.Collections.Generic;
using System.IO;
using MelvoZa.Api.Configuration;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Region.Dto;

namespace MelvoZa.Region
{
    /// <summary>
    /// The region (site) this node runs as. Its address comes from setting "Region:ServerAddress"; the main
    /// region's address from "Region:PrimaryUrl" (on the main region, its own address); its files are kept on
    /// the local disk under setting "StorageRoot".
    /// </summary>
    public static class RegionConfig
    {
        private static IEDoc2Region currentRegion;

        public static IEDoc2Region CurrentRegion
        {
            get { return currentRegion; }
        }

        public static int CurrentRegionId
        {
            get { return currentRegion.RegionId; }
        }

        /// <summary>
        /// This server's address.
        /// </summary>
        private static string ServerAddress
        {
            get { return ConfigManager.Get("Region:ServerAddress", "http://127.0.0.1"); }
        }

        /// <summary>
        /// The main region's address, which branch regions send their requests to.
        /// </summary>
        public static string PrimaryUrl
        {
            get { return ConfigManager.Get("Region:PrimaryUrl", ServerAddress); }
        }

        /// <summary>
        /// The key that the object storage's settings are encrypted with for the file agents (setting "Region:Key").
        /// </summary>
        public static string Key
        {
            get { return ConfigManager.Get("Region:Key", string.Empty); }
        }

        /// <summary>
        /// The region's object storage (settings "Region:Ceph:Endpoint", "AccessKey", "SecretKey", "BucketName").
        /// </summary>
        public static CephConfig GetCephConfig()
        {
            return new CephConfig
            {
                Endpoint = ConfigManager.Get("Region:Ceph:Endpoint", string.Empty),
                AccessKey = ConfigManager.Get("Region:Ceph:AccessKey", string.Empty),
                SecretKey = ConfigManager.Get("Region:Ceph:SecretKey", string.Empty),
                BucketName = ConfigManager.Get("Region:Ceph:BucketName", string.Empty)
            };
        }

        /// <summary>
        /// The regions nearest to the client, first the nearest; none on a single server.
        /// </summary>
        public static List<IEDoc2Region> FastRegionList { get; } = new List<IEDoc2Region>();

        /// <summary>
        /// Makes this node the region of the given role. The region's row is read from the region table; the
        /// first start, which finds none, adds it.
        /// </summary>
        public static void SetCurrentRegion(RegionTypes regionType)
        {
            IEDoc2Instance instance;
            EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out instance);
            var regionDataProvider = instance.DataProviderManager.RegionDataProvider;
            int type = (int)regionType;
            RegionDataEntity entity = regionDataProvider.SelectFirstOrDefault(r => r.RegionType == type);
            if (entity == null)
            {
                entity = new RegionDataEntity
                {
                    RegionName = ConfigManager.Get("Region:Name", "default"),
                    RegionType = type,
                    TSAP = ServerAddress,
                    RegionServer = ServerAddress,
                    StoragePlatform = (int)StoragePlatform.Local
                };
                regionDataProvider.Insert(entity);
            }
            currentRegion = new IEDoc2Region
            {
                RegionId = entity.RegionId,
                RegionName = entity.RegionName,
                RegionType = regionType,
                TSAP = ServerAddress,
                RegionServer = ServerAddress,
                StoragePlatform = StoragePlatform.Local,
                PassiveRun = entity.PassiveRun
            };
        }

        /// <summary>
        /// The full path of the local storage root (setting "StorageRoot", relative to the working folder).
        /// </summary>
        public static string GetLocalRootPath()
        {
            return Path.GetFullPath(ConfigManager.Get("StorageRoot", "storage"));
        }

        /// <summary>
        /// The storage this region starts with: the local disk under the storage root.
        /// </summary>
        public static InitRegionStorageDto GetInitRegionStorageInfo()
        {
            return new InitRegionStorageDto
            {
                StorageName = "LocalStorage",
                StoragePlatform = StoragePlatform.Local,
                StoragePath = GetLocalRootPath(),
                Mount = false
            };
        }
    }
}
