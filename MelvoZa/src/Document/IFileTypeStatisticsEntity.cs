namespace MelvoZa.Document
{
    /// <summary>
    /// The files of one extension: how many, and their size.
    /// </summary>
    public class IFileTypeStatisticsEntity
    {
        public string FileExtName { get; set; }

        public int FileCount { get; set; }

        public long FileSize { get; set; }
    }
}
