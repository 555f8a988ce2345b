namespace MelvoZa.Document
{
    /// <summary>
    /// How many operations of each kind one user did (a row of the user operation report).
    /// </summary>
    public interface IEDoc2UserOptCount
    {
        string UserName { get; set; }

        int CreateFileCount { get; set; }

        int CreateFolderCount { get; set; }

        int DownloadFileCount { get; set; }

        int PreviewFileCount { get; set; }

        int UpdateFileCount { get; set; }

        int CommentFileCount { get; set; }

        int SharedCount { get; set; }

        int OutgoingCount { get; set; }

        int CollectCount { get; set; }
    }
}
