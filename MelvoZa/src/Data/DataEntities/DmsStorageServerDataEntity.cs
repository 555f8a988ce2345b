using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A storage server of a region; ServerType as in MelvoZa.Storage.EDoc2StorageServerType.
    /// </summary>
    public class DmsStorageServerDataEntity
    {
        [Key]
        public int ServerId { get; set; }

        public int RegionId { get; set; }

        public string ServerName { get; set; }

        public int ServerType { get; set; }

        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }

        public string ServerUserName { get; set; }

        public string ServerPassword { get; set; }

        public bool IsEnabled { get; set; }

        public bool ServerIsNew { get; set; }
    }
}
