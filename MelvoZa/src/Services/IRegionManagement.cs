using System.Collections.Generic;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    /// <summary>
    /// Regions (sites) of the installation.
    /// </summary>
    public interface IRegionManagement
    {
        int GetRegionById(int regionId, out IEDoc2Region region);

        int UpdateRegion(string token, IEDoc2Region region);

        int GetAllRegions(string token, out List<IEDoc2Region> regions);

        int CreateRegion(IEDoc2Region region, ref int regionId);

        int DeleteRegion(string token, int regionId);

        int GetBranchRegionCount();
    }
}
