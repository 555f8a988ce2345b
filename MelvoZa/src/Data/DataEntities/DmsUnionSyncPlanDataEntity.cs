using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A union sync plan, with its transfer settings.
    /// </summary>
    public class DmsUnionSyncPlanDataEntity
    {
        [Key]
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int JobId { get; set; }

        public int JobType { get; set; }

        public int SourceSyncId { get; set; }

        public int TargetSyncId { get; set; }

        public int SourceFolderId { get; set; }

        public int TargetFolderId { get; set; }

        [StringLength(4000)]
        public string FileIds { get; set; }

        public int DeleteStrategy { get; set; }

        public int UpdateStrategy { get; set; }

        public string EndOperationId { get; set; }

        public string CreatorAccount { get; set; }

        public int ThreadCount { get; set; }

        public int ByteSize { get; set; }

        public int ProgressFileSize { get; set; }
    }
}
