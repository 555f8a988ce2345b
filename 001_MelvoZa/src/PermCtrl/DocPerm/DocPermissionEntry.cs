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
    }
}
