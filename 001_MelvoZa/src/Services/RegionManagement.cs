namespace MelvoZa.Services
{
    public class RegionManagement : EDoc2ServiceBase, IRegionManagement, IBaseManagement
    {
    }
}
