using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An import plan (as MelvoZa.ImportSync.EDoc2ImportSyncPlan).
    /// </summary>
    public class DmsImportSyncPlanDataEntity
    {
        [Key]
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int JobId { get; set; }

        public int SourceDirId { get; set; }

        public int TargetDirId { get; set; }

        [StringLength(1000)]
        public string SourcePath { get; set; }

        public int TargetFolderId { get; set; }

        public string CreatorAccount { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
