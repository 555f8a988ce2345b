using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.OCR
{
    /// <summary>
    /// An OCR task: the file version to recognise, its recognition status, whether its result is verified, the
    /// text recognised, who asked and when.
    /// </summary>
    public class EDoc2OCRTask
    {
        [Key]
        public int TaskId { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public int OcrTypeId { get; set; }

        public int Status { get; set; }

        public int CheckState { get; set; }

        [StringLength(20000)]
        public string Content { get; set; }

        public int CreateOperator { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
