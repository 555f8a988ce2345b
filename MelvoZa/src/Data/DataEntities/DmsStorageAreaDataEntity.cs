using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A storage area of a region.
    /// </summary>
    public class DmsStorageAreaDataEntity
    {
        [Key]
        public int AreaId { get; set; }

        public int RegionId { get; set; }

        public string AreaName { get; set; }

        public int AreaType { get; set; }

        public int AreaAssignMode { get; set; }
    }
}
