using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An annotation of a file version: a section drawn on a page (SectionJson), or one with contents
    /// (description, captures, processors as JSON, metadata).
    /// </summary>
    public class DmsAnnotationDataEntity
    {
        [Key]
        public int AnnotationId { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int PageIndex { get; set; }

        public int Type { get; set; }

        public int UserId { get; set; }

        public DateTime Creation { get; set; }

        [StringLength(65535)]
        public string SectionJson { get; set; }

        [StringLength(65535)]
        public string AnnotationDesc { get; set; }

        [StringLength(65535)]
        public string Captures { get; set; }

        [StringLength(65535)]
        public string Processors { get; set; }

        [StringLength(65535)]
        public string Metadatas { get; set; }
    }
}
