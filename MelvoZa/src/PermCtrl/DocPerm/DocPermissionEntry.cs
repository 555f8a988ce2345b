namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A permission of a member (by number and kind) on a folder or file, as a permission set.
    /// </summary>
    public class DocPermissionEntry : IDocPermissionEntry
    {
        public int MemberId { get; set; }

        public int MemberType { get; set; }

        public int PermCateId { get; set; }

        public int PermFileVers { get; set; }

        public int PermFileAttachs { get; set; }

        public int PermType { get; set; }

        public int EntryId { get; set; }

        public string MemberName { get; set; }

        public int Permission { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public System.DateTime StartTime { get; set; }

        public System.DateTime ExpiredTime { get; set; }

        public DocPermissionState State { get; set; }

        public int OriginalPermission { get; set; }

        public int OriginalPermFolders { get; set; }

        public int OriginalPermFiles { get; set; }

        public int OriginalPermFileVers { get; set; }

        public int OriginalPermFileAttachs { get; set; }

        public int OriginalPermCateId { get; set; }

        public System.DateTime OriginalStartTime { get; set; }

        public System.DateTime OriginalExpiredTime { get; set; }
    }
}
