using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A union server (another server of this program) that plans copy files to.
    /// </summary>
    public class DmsUnionSyncDataEntity
    {
        [Key]
        public int SyncId { get; set; }

        public string ServerName { get; set; }

        public string SyncServer { get; set; }

        public string ServerUserName { get; set; }

        public string ServerPwd { get; set; }
    }
}
