using System;

namespace MelvoZa.Team
{
    /// <summary>
    /// A team and the folder it works in.
    /// </summary>
    public class TeamInfo
    {
        public int TeamId { get; set; }

        public string TeamName { get; set; }

        public int TeamStatus { get; set; }

        public string TeamRemark { get; set; }

        public int TeamOwner { get; set; }

        public string TeamOwnerName { get; set; }

        public DateTime TeamCreateTime { get; set; }

        public DateTime TeamModifyTime { get; set; }

        public DateTime? TeamIconModifyTime { get; set; }

        public int FolderId { get; set; }

        public int Permission { get; set; }

        public int TeamCreateOPerator { get; set; }

        public string TeamCreateOPeratorName { get; set; }

        public byte[] TeamIcon { get; set; }

        public bool isStick { get; set; }
    }
}
