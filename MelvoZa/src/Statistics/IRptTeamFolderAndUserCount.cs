using System;

namespace MelvoZa.Statistics
{
    /// <summary>
    /// A row of the team space report: the team, its folder's size and limit and its member counts.
    /// </summary>
    public interface IRptTeamFolderAndUserCount
    {
        int TeamId { get; }

        string TeamName { get; }

        int TeamOwner { get; }

        DateTime TeamCreateTime { get; }

        DateTime TeamModifyTime { get; }

        DateTime? TeamIconModifyTime { get; }

        int FolderId { get; }

        int ExternalUserCount { get; }

        int InternalUserCount { get; }

        long FolderMaxSize { get; }

        long FolderSize { get; }

        int TeamStatus { get; }
    }
}
