using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A version copied (or not) by a run of a region synchronisation plan.
    /// </summary>
    public class DmsRegionSyncLogDataEntity
    {
        [Key]
        public int LogId { get; set; }

        public int PlanId { get; set; }

        public int TaskId { get; set; }

        public int FileVerId { get; set; }

        public string ObjectName { get; set; }

        public int SyncStatus { get; set; }

        [StringLength(4000)]
        public string Message { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
