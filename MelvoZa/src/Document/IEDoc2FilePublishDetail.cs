namespace MelvoZa.Document
{
    /// <summary>
    /// A file of a publication.
    /// </summary>
    public class IEDoc2FilePublishDetail
    {
        public int FileId { get; set; }

        public string FileName { get; set; }

        public int FolderId { get; set; }

        public string Publish_Code { get; set; }
    }
}
