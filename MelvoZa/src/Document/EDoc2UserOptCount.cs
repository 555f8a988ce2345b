namespace MelvoZa.Document
{
    /// <summary>
    /// A row of the user operation report.
    /// </summary>
    public class EDoc2UserOptCount : IEDoc2UserOptCount
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public int CreateFileCount { get; set; }

        public int CreateFolderCount { get; set; }

        public int DownloadFileCount { get; set; }

        public int PreviewFileCount { get; set; }

        public int UpdateFileCount { get; set; }

        public int CommentFileCount { get; set; }

        public int SharedCount { get; set; }

        public int OutgoingCount { get; set; }

        public int CollectCount { get; set; }
    }
}
