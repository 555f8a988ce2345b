using System;

namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A permission of a member on a folder or file.
    /// </summary>
    public interface IDocPermissionEntry
    {
        /// <summary>
        /// The folder or file the permission is on.
        /// </summary>
        int EntryId { get; }

        int MemberId { get; }

        int MemberType { get; }

        string MemberName { get; }

        int Permission { get; }

        int PermFolders { get; }

        int PermFiles { get; }

        DateTime StartTime { get; }

        DateTime ExpiredTime { get; }

        int PermCateId { get; set; }

        int PermFileVers { get; set; }

        int PermFileAttachs { get; set; }

        int PermType { get; set; }
    }
}
