using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A content extraction task of a file version (EDoc2ContentExtractInfo).
    /// </summary>
    public class DmsContentExtractDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public int ExtractType { get; set; }

        public int ExtractState { get; set; }

        [StringLength(16777215)]
        public string Content { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? StartTime { get; set; }

        public int TimeOut { get; set; }
    }
}
