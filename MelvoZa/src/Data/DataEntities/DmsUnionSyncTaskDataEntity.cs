using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A run of a union sync plan.
    /// </summary>
    public class DmsUnionSyncTaskDataEntity
    {
        [Key]
        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public int TaskStatus { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [StringLength(4000)]
        public string Remark { get; set; }
    }
}
