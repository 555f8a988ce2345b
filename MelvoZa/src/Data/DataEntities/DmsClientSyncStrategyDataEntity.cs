using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A strategy of the sync client (as MelvoZa.SyncEntry.IEDoc2ClientSyncStrategy; SubFolders is its Recursive,
    /// a word the database keeps for itself).
    /// </summary>
    public class DmsClientSyncStrategyDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public int UserId { get; set; }

        [StringLength(4000)]
        public string IncludeMems { get; set; }

        [StringLength(4000)]
        public string RefuseMems { get; set; }

        public int ServerFolderId { get; set; }

        public string ClientName { get; set; }

        public string ClientPath { get; set; }

        public int Direction { get; set; }

        public int Mode { get; set; }

        public bool SubFolders { get; set; }

        public string IncludeFileType { get; set; }

        public string RefuseFileType { get; set; }

        [StringLength(4000)]
        public string Config { get; set; }
    }
}
