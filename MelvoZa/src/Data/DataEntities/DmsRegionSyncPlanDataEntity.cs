using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A plan that copies the stored files of one region to another: all versions after the last one copied,
    /// or one version (a passive plan).
    /// </summary>
    public class DmsRegionSyncPlanDataEntity
    {
        [Key]
        public int PlanId { get; set; }

        public string PlanName { get; set; }

        public int JobId { get; set; }

        public int JobType { get; set; }

        public int SourceRegionId { get; set; }

        public int TargetRegionId { get; set; }

        public int EndFileVerId { get; set; }

        public int FileVerId { get; set; }

        public string CreatorAccount { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
