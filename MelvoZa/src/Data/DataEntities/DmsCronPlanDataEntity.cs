using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A scheduled plan (table DmsCronPlan); its id is also the id of its scheduler job.
    /// </summary>
    public class DmsCronPlanDataEntity
    {
        [Key]
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        [StringLength(2000)]
        public string Description { get; set; }

        public string JobCron { get; set; }

        public bool IsEnabled { get; set; }

        public DateTime? LastFireTime { get; set; }
    }

    /// <summary>
    /// A task of a scheduled plan (table DmsCronTask).
    /// </summary>
    public class DmsCronTaskDataEntity
    {
        [Key]
        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public string TaskName { get; set; }

        public string TaskAssembly { get; set; }

        [StringLength(4000)]
        public string TaskParam { get; set; }

        public bool IsEnabled { get; set; }

        public DateTime? LastRunTime { get; set; }

        [StringLength(2000)]
        public string LastRunResult { get; set; }
    }
}
