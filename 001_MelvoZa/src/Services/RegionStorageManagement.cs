namespace MelvoZa.Services
{
    public class RegionStorageManagement : EDoc2ServiceBase, IRegionStorageManagement, IBaseManagement
    {
    }
}
