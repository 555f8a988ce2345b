using MelvoZa.Storage;

namespace MelvoZa.Service
{
    /// <summary>
    /// A storage server as the operation log records it before and after a change.
    /// </summary>
    public class DmsStorageServerInfo
    {
        public int RegionId { get; set; }

        public int ServerId { get; set; }

        public string ServerName { get; set; }

        public string ServerUserName { get; set; }

        public string ServerPassword { get; set; }

        public EDoc2StorageServerType ServerType { get; set; }

        public bool serverStatus { get; set; }

        public int storageType { get; set; }
    }
}
