using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    public partial interface IRegionStorageManagement
    {
        string BuildAbsolutePath(string extension, int storageId, string storageName);

        int GetShareRegionStorage(int regionId, out EDoc2RegionStorage regionStorage);

        int GetImportSyncRegionStorage(int regionId, out EDoc2RegionStorage regionStorage);
    }
}
