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
    }
}
