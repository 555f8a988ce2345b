using System;

namespace MelvoZa.Statistics
{
    /// <summary>
    /// A row of the team space report.
    /// </summary>
    public class RptTeamFolderAndUserCount : IRptTeamFolderAndUserCount
    {
        public int TeamId { get; set; }

        public string TeamName { get; set; }

        public int TeamOwner { get; set; }

        public DateTime TeamCreateTime { get; set; }

        public DateTime TeamModifyTime { get; set; }

        public DateTime? TeamIconModifyTime { get; set; }

        public int FolderId { get; set; }

        public int ExternalUserCount { get; set; }

        public int InternalUserCount { get; set; }

        public long FolderMaxSize { get; set; }

        public long FolderSize { get; set; }

        public int TeamStatus { get; set; }
    }
}
