using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// The storage platform of the regions.
    /// </summary>
    public partial interface ISystemManagement
    {
        int GetStoragePlatform(int regionId, ref StoragePlatform storagePlatform);
    }
}
