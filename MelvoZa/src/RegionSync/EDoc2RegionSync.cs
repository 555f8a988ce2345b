using System;
using MelvoZa.Scheduler;

namespace MelvoZa.RegionSync
{
    public class EDoc2RegionSyncPlan
    {
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int JobId { get; set; }

        public JobType JobType { get; set; }

        public int SourceRegionId { get; set; }

        public int TargetRegionId { get; set; }

        /// <summary>
        /// The last version copied: the next run copies the versions after it.
        /// </summary>
        public int EndFileVerId { get; set; }

        /// <summary>
        /// The one version a passive plan copies (0: all).
        /// </summary>
        public int FileVerId { get; set; }

        public string CreatorAccount { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A run of a region synchronisation plan: the same as a run of an import plan.
    /// </summary>
    public class EDoc2RegionSyncTask : MelvoZa.ImportSync.EDoc2ImportSyncTask
    {
    }

    public class EDoc2RegionSyncLog
    {
        public int LogId { get; set; }

        public int PlanId { get; set; }

        public int TaskId { get; set; }

        public int FileVerId { get; set; }

        public string ObjectName { get; set; }

        public RegionSyncLogStatus SyncStatus { get; set; }

        public string Message { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public enum RegionSyncLogStatus
    {
        Ok = 0,
        Failed = 1
    }

    /// <summary>
    /// A page (from 0) of a run's logs, of one status or all.
    /// </summary>
    public class Edoc2RegionLogSearch
    {
        public int TaskId { get; set; }

        public RegionSyncLogStatus? SyncStatus { get; set; }

        public int PageNum { get; set; }

        public int PageSize { get; set; }
    }

    public enum RegionSyncErrorCodes
    {
        Unknown = 1
    }

    public enum RegionSyncErrors
    {
        InvalidCron = 4602
    }
}
