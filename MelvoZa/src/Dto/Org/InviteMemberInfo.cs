using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// An invitation to join a team, sent to an e-mail address.
    /// </summary>
    public class InviteMemberInfo
    {
        public string InviteId { get; set; }
        public string InviteCode { get; set; }
        public string Email { get; set; }
        public string TeamId { get; set; }
        public string TeamName { get; set; }
        public string InviteUserId { get; set; }
        public string InviteUserName { get; set; }
        public DateTime InviteTime { get; set; }
    }
}
