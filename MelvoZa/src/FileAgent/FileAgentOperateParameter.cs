using MelvoZa.FDFS;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// What a file agent is about to read or write: the version, its size, the region and the kind of file.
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
    /// Where the file agent reads or writes the file.
    /// </summary>
    public class FileAgentAuthData
    {
        public EDoc2FileStorageInfo FileStorageInfo { get; set; }
    }
}
