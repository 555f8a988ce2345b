namespace MelvoZa.Document
{
    /// <summary>
    /// The conversion (preview) state of a file version.
    /// </summary>
    public partial class IEDoc2FileConversion
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public string FileExtName { get; set; }

        public int ConversionDirId { get; set; }

        public int ConversionState { get; set; }

        public string ConversionType { get; set; }

        /// <summary>
        /// The client devices (bits of ClientDevice) the conversion serves.
        /// </summary>
        public int SystemType { get; set; }

        public string PreviewPath { get; set; }

        public string ThumbnailPath { get; set; }

        public string ConversionError { get; set; }

        public long ConvFileLength { get; set; }

        public int IsUseStorage { get; set; }

        public int HaveChild { get; set; }

        public int IsPaging { get; set; }

        public int PageCount { get; set; }

        /// <summary>
        /// The key of the converted file among the version's converted files ("{key}{extension of ConversionFileName}").
        /// </summary>
        public string ConversionFileKey { get; set; }

        public string ConversionFileName { get; set; }

        public long ConversionFileLength { get; set; }

        public string ImageSize { get; set; }

        public string MiddleImageFileKey { get; set; }

        public string MiddleImageFileName { get; set; }
    }
}
