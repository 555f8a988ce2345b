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
            region = new IEDoc2Region
            {
                RegionId = entity.RegionId,
                RegionName = entity.RegionName,
                RegionType = (RegionTypes)entity.RegionType,
                TSAP = entity.TSAP,
                RegionServer = entity.RegionServer,
                StoragePlatform = (StoragePlatform)entity.StoragePlatform,
                PassiveRun = entity.PassiveRun
            };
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
            regionDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }
    }
}
