using System;

namespace MelvoZa.CronTask
{
    /// <summary>
    /// A scheduled plan: a job of the scheduler (JobId) that runs the plan's tasks at the times of its cron expression
    /// while it is enabled.
    /// </summary>
    public class EDoc2CronPlan
    {
        public int PlanId { get; set; }

        public int JobId { get; set; }

        public string PlanName { get; set; }

        public string Description { get; set; }

        public string JobCron { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// When the plan ran last (null before its first run).
        /// </summary>
        public DateTime? LastFireTime { get; set; }

        /// <summary>
        /// When the plan runs next, as the page shows it (set when the plans are listed).
        /// </summary>
        public string NextFireTime { get; set; }
    }

    /// <summary>
    /// A task of a plan: TaskAssembly names the type (a Quartz IJob) that carries it out, TaskParam its argument.
    /// </summary>
    public class EDoc2CronTask
    {
        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public string TaskName { get; set; }

        public string TaskAssembly { get; set; }

        public string TaskParam { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// When the task ran last (null before its first run), and how that run ended.
        /// </summary>
        public DateTime? LastRunTime { get; set; }

        public string LastRunResult { get; set; }
    }
}
