namespace MelvoZa.Document
{
    /// <summary>
    /// The tag set on a file.
    /// </summary>
    public class IEDoc2FileTag
    {
        public int FileId { get; set; }

        public string FileTagContent { get; set; }
    }
}
