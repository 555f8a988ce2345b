using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A thumbnail task of a file version as the preview diagnostics list it, with its file, folder and version.
    /// </summary>
    public class IEDoc2ThumbnailTask
    {
        public int TaskId { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int State { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string FolderName { get; set; }

        public string FileVer { get; set; }

        public string ConvType { get; set; }

        public string ConvError { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
