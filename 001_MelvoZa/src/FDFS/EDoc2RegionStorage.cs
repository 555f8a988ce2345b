namespace MelvoZa.FDFS
{
    /// <summary>
    /// A storage of a region and its space in bytes.
    /// </summary>
    public class EDoc2RegionStorage
    {
        public int StorageId { get; set; }

        public int RegionId { get; set; }

        public string StorageName { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public string StoragePath { get; set; }

        public long TotalSpace { get; set; }

        public long UsedSpace { get; set; }

        public long FreeSpace { get; set; }
    }
}
