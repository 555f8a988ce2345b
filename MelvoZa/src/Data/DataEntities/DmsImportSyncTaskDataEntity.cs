using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A run of an import plan.
    /// </summary>
    public class DmsImportSyncTaskDataEntity
    {
        [Key]
        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public int Status { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [StringLength(4000)]
        public string Remark { get; set; }
    }
}
