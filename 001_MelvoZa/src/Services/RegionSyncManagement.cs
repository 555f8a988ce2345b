namespace MelvoZa.Services
{
    public class RegionSyncManagement : EDoc2ServiceBase, IRegionSyncManagement, IBaseManagement
    {
    }
}
