using MelvoZa.FDFS;
using MelvoZa.Region.Dto;

namespace MelvoZa.Services
{
    /// <summary>
    /// Storages of each region and their space.
    /// </summary>
    public partial interface IRegionStorageManagement
    {
        int InitStorageByRegionId(int regionId, InitRegionStorageDto initRegionStorageInfo);

        int GetRegionStorageById(int storageId, out EDoc2RegionStorage storage);

        int UpdateStorageSpaceCache(EDoc2RegionStorage storage);

        int UpdateRegionStorageSpaceCache(int regionId);

        void TimedUpdateRegionStorageSpaceCache();
    }
}
