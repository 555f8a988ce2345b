namespace MelvoZa.Region
{
    /// <summary>
    /// Addresses of clients that belong to a region: one address, a range "first-last" or a block "address/bits".
    /// </summary>
    public class EDoc2RegionIpSegment
    {
        public int IPSId { get; set; }

        public int RegionId { get; set; }

        public string IPSegment { get; set; }
    }
}
