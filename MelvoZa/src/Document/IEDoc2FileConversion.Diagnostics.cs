using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// What the preview diagnostics show of a conversion beside its stored values: its file, folder and version, and
    /// the converted files a conversion is copied with.
    /// </summary>
    public partial class IEDoc2FileConversion
    {
        public int InstanceId { get; set; }

        public DateTime ConversionTime { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        /// <summary>
        /// The names of the folders above the file, joined by backslashes.
        /// </summary>
        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string FolderName { get; set; }

        /// <summary>
        /// The version shown as "major.minor".
        /// </summary>
        public string FileVer { get; set; }

        public int FileVerNum { get; set; }

        public string MachineKey { get; set; }

        public long MiddleImageFileLength { get; set; }

        public string MiddleImageSize { get; set; }

        public string PdfFileKey { get; set; }

        public long PdfFileLength { get; set; }

        public string PdfFileName { get; set; }

        public string ThumbnailFileKey { get; set; }

        public long ThumbnailFileLength { get; set; }

        public string ThumbnailFileName { get; set; }
    }
}
