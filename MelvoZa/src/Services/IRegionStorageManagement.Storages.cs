using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// The storages of the regions as the admin pages keep them.
    /// </summary>
    public partial interface IRegionStorageManagement
    {
        int GetRegionStorageByRegionId(int regionId, out IList<EDoc2RegionStorage> regionStorages);

        int GetAllRegionStorage(out IList<EDoc2RegionStorage> regionStorages);

        int CreateRegionStorage(string token, EDoc2RegionStorage storage, bool createFolder, out int storageId);

        int UpdateRegionStorage(string token, EDoc2RegionStorage storage);

        int DeleteRegionStorage(string token, int storageId);
    }
}
