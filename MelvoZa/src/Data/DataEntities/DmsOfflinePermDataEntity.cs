using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An offline permission of a member on a folder ("FOLDEROFFLINE") or file ("FILEOFFLINE").
    /// </summary>
    public class DmsOfflinePermDataEntity
    {
        [Key]
        public string PermId { get; set; }

        public string ObjectType { get; set; }

        public int ObjectId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public DateTime PermissionBegin { get; set; }

        public DateTime PermissionEnd { get; set; }

        public int PermData { get; set; }

        public string PermissionStr { get; set; }

        public int State { get; set; }
    }
}
