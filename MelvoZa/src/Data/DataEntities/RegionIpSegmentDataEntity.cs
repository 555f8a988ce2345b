using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An address segment of a region's clients.
    /// </summary>
    public class RegionIpSegmentDataEntity
    {
        [Key]
        public int IPSId { get; set; }

        public int RegionId { get; set; }

        public string IPSegment { get; set; }
    }
}
