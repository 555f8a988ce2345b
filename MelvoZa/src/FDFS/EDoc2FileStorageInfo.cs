namespace MelvoZa.FDFS
{
    /// <summary>
    /// Where a file version is stored in a region.
    /// </summary>
    public class EDoc2FileStorageInfo
    {
        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public int StorageId { get; set; }

        /// <summary>
        /// The file's path inside the storage.
        /// </summary>
        public string StoragePath { get; set; }

        /// <summary>
        /// The stored file's size in bytes.
        /// </summary>
        public long FileSize { get; set; }

        public FileStorageType FileStorageType { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The stored file (file entity) that holds the data: its path inside the storages.
        /// </summary>
        public string FileEntityId { get; set; }

        /// <summary>
        /// The MD5 of the data, where it is known.
        /// </summary>
        public string FileMd5 { get; set; }

        /// <summary>
        /// The MD5 of the data's first part, where it is known.
        /// </summary>
        public string HeadMD5 { get; set; }

        /// <summary>
        /// Whether the data is written to the end.
        /// </summary>
        public bool Finished { get; set; }
    }
}
