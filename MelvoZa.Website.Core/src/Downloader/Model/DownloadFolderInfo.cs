namespace MelvoZa.Downloader.Model
{
    /// <summary>
    /// A folder to download and its path inside the zip.
    /// </summary>
    public class DownloadFolderInfo
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public string Path { get; set; }
    }
}
