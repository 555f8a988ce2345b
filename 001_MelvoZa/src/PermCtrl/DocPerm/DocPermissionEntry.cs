using System;

namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A permission of a member (by number and kind) on a folder or file, as a permission set.
    /// </summary>
    public class DocPermissionEntry : IDocPermissionEntry
    {
        public int EntryId { get; set; }

        public int MemberId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }

        public int Permission { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime ExpiredTime { get; set; }

        public int PermCateId { get; set; }

        public int PermFileVers { get; set; }

        public int PermFileAttachs { get; set; }

        public int PermType { get; set; }
    }
}
