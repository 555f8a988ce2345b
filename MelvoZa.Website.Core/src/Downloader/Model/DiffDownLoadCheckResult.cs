namespace MelvoZa.Downloader.Model
{
    /// <summary>
    /// The check result of a version-difference download: it also names the version compared with.
    /// </summary>
    public class DiffDownLoadCheckResult : DownLoadCheckResult
    {
        public int SourceFileVerId { get; set; }
    }
}
