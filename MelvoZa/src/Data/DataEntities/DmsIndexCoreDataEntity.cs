using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A core of an index site (table DmsIndexCore).
    /// </summary>
    public class DmsIndexCoreDataEntity
    {
        [Key]
        public int CoreId { get; set; }

        public string CoreName { get; set; }

        public int CoreState { get; set; }

        public long CoreMaxCount { get; set; }

        public int SiteId { get; set; }
    }
}
