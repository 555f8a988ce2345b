/*
 * Web model that is itself an InviteMemberInfo. Its copy constructor takes the email, inviter,
 * team, invite code, id and time from another info, so an existing record can be returned as this
 * type.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class InviteMemberModel : InviteMemberInfo
    {
        public InviteMemberModel()
        { }

        public InviteMemberModel(InviteMemberInfo info)
        {
            this.Email = info.Email;
            this.InviteUserName = info.InviteUserName;
            this.TeamName = info.TeamName;
            this.InviteCode = info.InviteCode;
            this.InviteId = info.InviteId;
            this.InviteTime = info.InviteTime;
            this.TeamId = info.TeamId;
            this.InviteUserId = info.InviteUserId;
            this.InviteTime = info.InviteTime;
        }
    }
}
