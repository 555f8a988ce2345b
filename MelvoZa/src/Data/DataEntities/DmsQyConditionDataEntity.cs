using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// Whether a folder's conditional permissions are on (table DmsFolderQyStrategy).
    /// </summary>
    public class DmsFolderQyStrategyDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FolderId { get; set; }

        public bool Enabled { get; set; }

        public bool EnabledupSvrFile { get; set; }
    }

    /// <summary>
    /// A conditional permission of a folder (table DmsQyCondition).
    /// </summary>
    public class DmsQyConditionDataEntity
    {
        [Key]
        public int ConditionId { get; set; }

        public int FolderId { get; set; }

        public string ConditionName { get; set; }

        [StringLength(8000)]
        public string ConditionContent { get; set; }

        public bool Inherit { get; set; }

        public int InheritConditionId { get; set; }

        [StringLength(8000)]
        public string Member { get; set; }

        public int Permission { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int State { get; set; }
    }
}
