using MelvoZa.FDFS;

namespace MelvoZa.Region
{
    /// <summary>
    /// A region (site) of the installation.
    /// </summary>
    public class IEDoc2Region
    {
        public int RegionId { get; set; }

        public string RegionName { get; set; }

        public RegionTypes RegionType { get; set; }

        /// <summary>
        /// The address the region's server answers on.
        /// </summary>
        public string TSAP { get; set; }

        public string RegionServer { get; set; }

        public int RegionPort { get; set; }

        /// <summary>
        /// The code a branch region registers with.
        /// </summary>
        public string RegisterCode { get; set; }

        /// <summary>
        /// The region's address inside the local network.
        /// </summary>
        public string IntranetAddress { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        /// <summary>
        /// Files missing in this region are copied to it on demand (passive plans).
        /// </summary>
        public bool PassiveRun { get; set; }
    }
}
