namespace MelvoZa.Document
{
    /// <summary>
    /// A file of a publication.
    /// </summary>
    public class IEDoc2FilePublishDetail
    {
        public int FileId { get; set; }
    }
}
