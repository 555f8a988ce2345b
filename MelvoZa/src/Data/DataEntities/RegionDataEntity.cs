using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A region (site) of the installation.
    /// </summary>
    public class RegionDataEntity
    {
        [Key]
        public int RegionId { get; set; }

        public string RegionName { get; set; }

        public int RegionType { get; set; }

        public string TSAP { get; set; }

        public string RegionServer { get; set; }

        public int RegionPort { get; set; }

        public string RegisterCode { get; set; }

        public string IntranetAddress { get; set; }

        public int StoragePlatform { get; set; }

        public bool PassiveRun { get; set; }
    }
}
