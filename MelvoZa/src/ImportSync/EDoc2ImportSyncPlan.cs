using System;

namespace MelvoZa.ImportSync
{
    /// <summary>
    /// A plan that imports a folder tree from disk (SourcePath) into a folder (TargetFolderId), run by its
    /// scheduled job (JobId). SourceDirId and TargetDirId are the source and target regions; the last fields are
    /// filled in for the plan list.
    /// </summary>
    public class EDoc2ImportSyncPlan
    {
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int JobId { get; set; }

        public int SourceDirId { get; set; }

        public int TargetDirId { get; set; }

        public string SourcePath { get; set; }

        public int TargetFolderId { get; set; }

        /// <summary>
        /// The account the import runs as (the plan's creator).
        /// </summary>
        public string CreatorAccount { get; set; }

        public DateTime CreateTime { get; set; }

        public bool TargetServerIsEnabled { get; set; }

        public string TargetServerName { get; set; }

        public int SyncSuccessCount { get; set; }

        public int PlanSyncFilesCount { get; set; }

        public bool TaskStatus { get; set; }
    }
}
