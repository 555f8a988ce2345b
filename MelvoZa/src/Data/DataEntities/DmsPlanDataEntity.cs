using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A task plan: when and how often its tasks run (table DmsPlan).
    /// </summary>
    public class DmsPlanDataEntity
    {
        [Key]
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int PlanPeriods { get; set; }

        public DateTime PlanExecuteTime { get; set; }

        [StringLength(4000)]
        public string PlanConfig { get; set; }

        public int PlanSpace { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// A task of a plan: its name, arguments and the assembly that carries it out (table DmsTask).
    /// </summary>
    public class DmsTaskDataEntity
    {
        [Key]
        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public string TaskName { get; set; }

        [StringLength(4000)]
        public string TaskInfo { get; set; }

        public string TaskAssembly { get; set; }
    }
}
