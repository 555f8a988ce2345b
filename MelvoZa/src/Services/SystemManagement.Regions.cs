using MelvoZa.Common;
using MelvoZa.FDFS;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        /// <summary>
        /// The storage platform of the region; Unsuccessful, the platform unchanged, when there is no such region.
        /// </summary>
        public int GetStoragePlatform(int regionId, ref StoragePlatform storagePlatform)
        {
            IEDoc2Region region;
            int result = _instance.RegionManagement.GetRegionById(regionId, out region);
            if (result == (int)EDocErrorCode.Success)
            {
                storagePlatform = region.StoragePlatform;
            }
            return result;
        }
    }
}
