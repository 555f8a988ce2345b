using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A permission of one member (MemberType, an OrgType) on a folder or a file (EntryType, EntryId) (table DmsDocPermission).
    /// </summary>
    public class DmsDocPermissionDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public int PermCateId { get; set; }

        public int Permission { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public int PermFileVers { get; set; }

        public int PermFileAttachs { get; set; }

        /// <summary>
        /// From when and until when the permission holds (DateTime.MinValue: no limit).
        /// </summary>
        public DateTime StartTime { get; set; }

        public DateTime ExpiredTime { get; set; }
    }
}
