using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A process strategy (table MwProcessStrategy): one per entry (folder or file), entry type and process type.
    /// </summary>
    public class MwProcessStrategyDataEntity
    {
        [Key]
        public int StgId { get; set; }

        public int StgEntryId { get; set; }

        public int StgEntryType { get; set; }

        public bool StgEnabled { get; set; }

        public int StgProcType { get; set; }

        public string StgProcId { get; set; }

        [StringLength(2000)]
        public string StgProcAddress { get; set; }

        [StringLength(2000)]
        public string StgProcEntryPath { get; set; }
    }
}
