using System;

namespace MelvoZa.Api
{
    /// <summary>
    /// A file as the search index "file" keeps it: its record, and the text content read from it.
    /// </summary>
    public class FileData
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }
        public string FileName { get; set; }
        public string FileExtName { get; set; }
        public string FilePath { get; set; }
        public int ParentFolderId { get; set; }
        public long FileSize { get; set; }
        public string FileRemark { get; set; }
        public DateTime FileCreateTime { get; set; }
        public int FileCreateOperator { get; set; }
        public DateTime FileModifyTime { get; set; }
        public bool IsDeleted { get; set; }
        public string FileContent { get; set; }
        public int FileModifyOperator { get; set; }
        public int SecurityLevelId { get; set; }
        public string SecurityLevelName { get; set; }
        public double FileNumStr { get; set; }
        public string FileCode { get; set; }
        public DateTime? FileExpirationTime { get; set; }

        /// <summary>
        /// The name again, for the suggestions of names (field filename_suggest).
        /// </summary>
        public string FileName_Suggest { get; set; }
    }
}
