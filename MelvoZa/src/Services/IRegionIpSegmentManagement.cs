using System.Collections.Generic;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    /// <summary>
    /// The address segments of each region's clients, and the region a client's address belongs to.
    /// </summary>
    public interface IRegionIpSegmentManagement
    {
        int CreateRegionIpSegment(string token, EDoc2RegionIpSegment regionIpSegment, out int ipsId);

        int UpdateRegionIpSegmentById(string token, EDoc2RegionIpSegment regionIpSegment);

        int DeleteRegionIpSegmentById(string token, int ipsId);

        int GetRegionIpSegmentById(int ipsId, out EDoc2RegionIpSegment regionIpSegment);

        int GetRegionIpSegmentByRegionId(int regionId, out IList<EDoc2RegionIpSegment> regionIpSegments);

        /// <summary>
        /// The region whose segments hold the address; 0 when none does.
        /// </summary>
        int GetRegionIdByIp(string ip);
    }
}
