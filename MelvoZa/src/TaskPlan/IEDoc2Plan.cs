using System;

namespace MelvoZa.TaskPlan
{
    /// <summary>
    /// A task plan: when and how often its tasks run (periods, day and hour, interval) and between which dates.
    /// </summary>
    public class IEDoc2Plan
    {
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int PlanPeriods { get; set; }

        public DateTime PlanExecuteTime { get; set; }

        public string PlanConfig { get; set; }

        public int PlanSpace { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
