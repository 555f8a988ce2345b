using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// What a run of an import plan did with one file.
    /// </summary>
    public class DmsImportSyncLogDataEntity
    {
        [Key]
        public string LogId { get; set; }

        public int PlanId { get; set; }

        public int TaskId { get; set; }

        [StringLength(2000)]
        public string FilePath { get; set; }

        public int FileId { get; set; }

        public bool IsSuccess { get; set; }

        [StringLength(4000)]
        public string Message { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
