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

        int EntryId { get; set; }

        string MemberName { get; set; }

        int Permission { get; set; }

        int PermFolders { get; set; }

        int PermFiles { get; set; }

        System.DateTime StartTime { get; set; }

        System.DateTime ExpiredTime { get; set; }

        DocPermissionState State { get; set; }

        int OriginalPermission { get; set; }

        int OriginalPermFolders { get; set; }

        int OriginalPermFiles { get; set; }

        int OriginalPermFileVers { get; set; }

        int OriginalPermFileAttachs { get; set; }

        int OriginalPermCateId { get; set; }

        System.DateTime OriginalStartTime { get; set; }

        System.DateTime OriginalExpiredTime { get; set; }
    }
}
