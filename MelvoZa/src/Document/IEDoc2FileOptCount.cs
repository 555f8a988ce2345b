namespace MelvoZa.Document
{
    /// <summary>
    /// What was done to one file: how often it was updated, previewed, downloaded ..., its versions and sizes
    /// (a row of the file operation reports).
    /// </summary>
    public class IEDoc2FileOptCount
    {
        public int FileId { get; set; }

        public string FileName { get; set; }

        public int UpdateCount { get; set; }

        public int PreviewCount { get; set; }

        public int DownloadCount { get; set; }

        public long CurSize { get; set; }

        public long TotalSize { get; set; }

        public int VerCount { get; set; }

        public string CreateOperator { get; set; }

        public string LoginName { get; set; }

        public int CollectCount { get; set; }

        public int TagCount { get; set; }

        public int CommentCount { get; set; }

        public int OutputCount { get; set; }

        public int ShareCount { get; set; }
    }
}
