namespace MelvoZa.FileAgent
{
    /// <summary>
    /// The new version made for an upload.
    /// </summary>
    public class FileVerValueInfo
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }
    }
}
