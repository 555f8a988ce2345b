using System;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        /// <summary>
        /// Makes the user a member of the team of that kind (TeamUserType) and state (1 in the team), or sets them
        /// on the user's membership.
        /// </summary>
        public int CreateTeamUser(string token, int teamId, int userId, int userType, int status)
        {
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success && _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(teamId) == null)
            {
                result = (int)EDocErrorCode.InvalidArgument;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                AddTeamUser(teamId, userId, userType, status);
            }
            return result;
        }

        /// <summary>
        /// Hands the team to a new owner (oldOwnerId 0: whoever owns it), who becomes its owner member; the old owner
        /// stays a member of the kind the new owner had (keepOldOwner), or leaves the team.
        /// </summary>
        public int EditTeamOwnerForAdmin(string token, int teamId, int oldOwnerId, int newOwnerId, bool keepOldOwner)
        {
            DmsTeamDataEntity team = _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(teamId);
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success && (team == null || (oldOwnerId != 0 && team.TeamOwner != oldOwnerId)))
            {
                result = (int)EDocErrorCode.InvalidArgument;
            }
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            int previousOwner = team.TeamOwner;
            int newOwnerType = Member(teamId, newOwnerId)?.UserType ?? 0;
            team.TeamOwner = newOwnerId;
            team.TeamModifyTime = DateTime.Now;
            _instance.DataProviderManager.DmsTeamDataProvider.Update(team);
            AddTeamUser(teamId, newOwnerId, (int)Team.TeamUserType.Owner, TeamUserInTeam);
            if (previousOwner != newOwnerId && Member(teamId, previousOwner) != null)
            {
                AddTeamUser(teamId, previousOwner, newOwnerType, keepOldOwner ? TeamUserInTeam : TeamUserLeft);
            }
            return result;
        }

        /// <summary>
        /// Sets the state of the user's membership of the team (Unsuccessful when the user is no member).
        /// </summary>
        public int SetTeamUserStatusForAdmin(string token, int teamId, int userId, int status)
        {
            int result = CheckToken(token);
            DmsTeamUserDataEntity member = Member(teamId, userId);
            if (result == (int)EDocErrorCode.Success && member == null)
            {
                result = (int)EDocErrorCode.Unsuccessful;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                member.UserStatus = status;
                _instance.DataProviderManager.DmsTeamUserDataProvider.Update(member);
            }
            return result;
        }

        /// <summary>
        /// The user leaves the team: the membership takes the state and keeps the reason.
        /// </summary>
        public int ExitTeamByUserId(int teamId, int userId, int status, string reason)
        {
            DmsTeamUserDataEntity member = Member(teamId, userId);
            if (member == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            member.UserStatus = status;
            member.ExitReason = reason;
            _instance.DataProviderManager.DmsTeamUserDataProvider.Update(member);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The state of a member who left the team.
        /// </summary>
        private const int TeamUserLeft = 3;
    }
}
