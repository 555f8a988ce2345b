using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    public class RegionManagement : EDoc2ServiceBase, IRegionManagement, IBaseManagement
    {
        /// <summary>
        /// The region of the id; Unsuccessful and null when there is none.
        /// </summary>
        public int GetRegionById(int regionId, out IEDoc2Region region)
        {
            RegionDataEntity entity = _instance.DataProviderManager.RegionDataProvider.SelectByPrimaryKeys(regionId);
            if (entity == null)
            {
                region = null;
                return (int)EDocErrorCode.Unsuccessful;
            }
            region = ToRegion(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Saves the region's values to its row.
        /// </summary>
        public int UpdateRegion(string token, IEDoc2Region region)
        {
            var regionDataProvider = _instance.DataProviderManager.RegionDataProvider;
            RegionDataEntity entity = regionDataProvider.SelectByPrimaryKeys(region.RegionId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.RegionName = region.RegionName;
            entity.RegionType = (int)region.RegionType;
            entity.TSAP = region.TSAP;
            entity.RegionServer = region.RegionServer;
            entity.StoragePlatform = (int)region.StoragePlatform;
            entity.PassiveRun = region.PassiveRun;
            entity.RegionPort = region.RegionPort;
            entity.RegisterCode = region.RegisterCode;
            entity.IntranetAddress = region.IntranetAddress;
            regionDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Every region, in the order of their ids.
        /// </summary>
        public int GetAllRegions(string token, out List<IEDoc2Region> regions)
        {
            regions = _instance.DataProviderManager.RegionDataProvider.Select().OrderBy(r => r.RegionId).Select(ToRegion).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds the region (a branch that registered) and answers its id.
        /// </summary>
        public int CreateRegion(IEDoc2Region region, ref int regionId)
        {
            var entity = new RegionDataEntity();
            _instance.DataProviderManager.RegionDataProvider.Insert(entity);
            region.RegionId = entity.RegionId;
            regionId = entity.RegionId;
            return UpdateRegion(null, region);
        }

        /// <summary>
        /// Deletes the region with its storages and address segments.
        /// </summary>
        public int DeleteRegion(string token, int regionId)
        {
            var data = _instance.DataProviderManager;
            if (data.RegionDataProvider.DeleteByPrimaryKeys(regionId) == 0)
            {
                return (int)EDoc2ErrorCode.NoRegion;
            }
            foreach (RegionStorageDataEntity storage in data.RegionStorageDataProvider.Query(s => s.RegionId == regionId))
            {
                _instance.RegionStorageManagement.DeleteRegionStorage(token, storage.StorageId);
            }
            foreach (RegionIpSegmentDataEntity segment in data.RegionIpSegmentDataProvider.Query(s => s.RegionId == regionId))
            {
                data.RegionIpSegmentDataProvider.Delete(segment);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetBranchRegionCount()
        {
            int branch = (int)RegionTypes.Branch;
            return _instance.DataProviderManager.RegionDataProvider.QueryCount(r => r.RegionType == branch);
        }

        private static IEDoc2Region ToRegion(RegionDataEntity entity)
        {
            return new IEDoc2Region
            {
                RegionId = entity.RegionId,
                RegionName = entity.RegionName,
                RegionType = (RegionTypes)entity.RegionType,
                TSAP = entity.TSAP,
                RegionServer = entity.RegionServer,
                RegionPort = entity.RegionPort,
                RegisterCode = entity.RegisterCode,
                IntranetAddress = entity.IntranetAddress,
                StoragePlatform = (StoragePlatform)entity.StoragePlatform,
                PassiveRun = entity.PassiveRun
            };
        }
    }
}
