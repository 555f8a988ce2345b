namespace MelvoZa.FileAgent
{
    /// <summary>
    /// What the file agent found of a stored file.
    /// </summary>
    public class FileAgentResult
    {
        /// <summary>
        /// The stored file; null when it is missing.
        /// </summary>
        public RealFileInfo RealFileInfo { get; set; }
    }

    public class RealFileInfo
    {
        public long FileSize { get; set; }
    }

    /// <summary>
    /// The space of a storage in bytes, as the file agent measures it.
    /// </summary>
    public class RegionStorageInfo
    {
        public int StorageId { get; set; }

        public long TotalSpace { get; set; }

        public long UsedSpace { get; set; }

        public long FreeSpace { get; set; }
    }
}
