namespace MelvoZa.Document
{
    /// <summary>
    /// How the page of a folder's publication shows it.
    /// </summary>
    public class IEDoc2FolderMiniPublish
    {
        public string PublishCode { get; set; }

        public int PublishDefaultOperation { get; set; }

        public string PublishListMode { get; set; }

        public int PublishPageCount { get; set; }

        public int PublishViewMode { get; set; }
    }

    /// <summary>
    /// A file of a folder, by id and name.
    /// </summary>
    public class IEDoc2FileSimple
    {
        public int FileId { get; set; }

        public string FileName { get; set; }
    }
}
