using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The preview conversion of a file version for the client devices of SystemType (bits of ClientDevice): queued
    /// by the preview (WaittingPreview), then done by the conversion service, which stores the converted file among
    /// the version's converted files and keeps its key, name and state here.
    /// </summary>
    public class DmsFileConversionDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public string FileExtName { get; set; }

        public int ConversionDirId { get; set; }

        public int ConversionState { get; set; }

        public string ConversionType { get; set; }

        public int SystemType { get; set; }

        public string PreviewPath { get; set; }

        public string ThumbnailPath { get; set; }

        public string ConversionError { get; set; }

        public long ConvFileLength { get; set; }

        public int IsUseStorage { get; set; }

        public int HaveChild { get; set; }

        public int IsPaging { get; set; }

        public int PageCount { get; set; }

        public string ConversionFileKey { get; set; }

        public string ConversionFileName { get; set; }

        public long ConversionFileLength { get; set; }

        public string ImageSize { get; set; }

        public DateTime ConversionTime { get; set; }

        public int Priority { get; set; }
    }
}
