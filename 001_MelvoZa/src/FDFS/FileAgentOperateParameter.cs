namespace MelvoZa.FDFS
{
    /// <summary>
    /// A read or write the file agent is to do on a file version in a region, and the storage it is to use.
    /// </summary>
    public class FileAgentOperateParameter
    {
        public int FileVerId { get; set; }

        public long FileSize { get; set; }

        public int RegionId { get; set; }

        public bool IsWrite { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public FileStorageType FileStorageType { get; set; }
    }

    /// <summary>
    /// Where the file agent reads or writes the version (GetFileAgentOperateData_FA).
    /// </summary>
    public class FileAgentOperateData
    {
        public EDoc2FileStorageInfo FileStorageInfo { get; set; }
    }
}
