using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A file copied, or not, by a run of a union sync plan.
    /// </summary>
    public class DmsUnionSyncLogDataEntity
    {
        [Key]
        public string LogId { get; set; }

        public int PlanId { get; set; }

        public int TaskId { get; set; }

        public string ObjectId { get; set; }

        public string ObjectName { get; set; }

        public bool IsSuccess { get; set; }

        [StringLength(4000)]
        public string Message { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
