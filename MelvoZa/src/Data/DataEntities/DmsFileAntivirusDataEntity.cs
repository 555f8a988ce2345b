using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A scan result of a file version (table DmsFileAntivirus); IsIsolated while the file it isolated stays in the
    /// isolation area.
    /// </summary>
    public class DmsFileAntivirusDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public int Status { get; set; }

        [StringLength(2000)]
        public string Reason { get; set; }

        public DateTime FileCheckTime { get; set; }

        public int FileCreateoperator { get; set; }

        public DateTime FileCreatetime { get; set; }

        [StringLength(2000)]
        public string FileNamepath { get; set; }

        public bool IsIsolated { get; set; }
    }
}
