namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A permission of a member on a folder or file.
    /// </summary>
    public interface IDocPermissionEntry
    {
        int MemberId { get; }

        int MemberType { get; }

        int PermCateId { get; set; }

        int PermFileVers { get; set; }

        int PermFileAttachs { get; set; }

        int PermType { get; set; }
    }
}
