namespace MelvoZa.Storage
{
    /// <summary>
    /// A storage server of a region. A new server (ServerIsNew) has one directory, its real address, whose id,
    /// kind and space (in bytes) the server lists carry.
    /// </summary>
    public class IEDoc2StorageServer
    {
        public int ServerId { get; set; }

        public int RegionId { get; set; }

        public string ServerName { get; set; }

        public EDoc2StorageServerType ServerType { get; set; }

        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }

        public string ServerUserName { get; set; }

        public string ServerPassword { get; set; }

        public bool IsEnabled { get; set; }

        public bool ServerIsNew { get; set; }

        public string RealAddress { get; set; }

        public int DirId { get; set; }

        public int StorageType { get; set; }

        public long DirMaxSize { get; set; }

        public long DirUsedSize { get; set; }

        public long DirAvailableSize { get; set; }
    }
}
