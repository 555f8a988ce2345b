using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        /// <summary>
        /// Every team, newest first.
        /// </summary>
        public int GetAllTeamList(string token, out List<TeamInfo> teams)
        {
            teams = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                teams = _instance.DataProviderManager.DmsTeamDataProvider.Select().OrderByDescending(t => t.TeamCreateTime)
                    .Select(t => ToTeamInfo(_instance, t, 0)).Where(t => t != null).ToList();
            }
            return result;
        }

        /// <summary>
        /// The team, with the token's user's permission on its folder (Unsuccessful for none).
        /// </summary>
        public int GetTeamInfoByTeamId(string token, int teamId, out TeamInfo team)
        {
            team = null;
            int result = CurrentUserId(token, out int userId);
            if (result == (int)EDocErrorCode.Success)
            {
                team = ToTeamInfo(_instance, _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(teamId), userId);
                result = team == null ? (int)EDocErrorCode.Unsuccessful : result;
            }
            return result;
        }

        /// <summary>
        /// Sets the team's name and remark, and its icon when one is given.
        /// </summary>
        public int EditTeam(string token, int teamId, int folderId, byte[] iconData, string teamName, string teamRemark)
        {
            DmsTeamDataEntity team = _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(teamId);
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success && (team == null || team.FolderId != folderId))
            {
                result = (int)EDocErrorCode.InvalidArgument;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                team.TeamName = teamName;
                team.TeamRemark = teamRemark;
                team.TeamModifyTime = DateTime.Now;
                if (iconData != null && iconData.Length > 0)
                {
                    team.TeamIcon = iconData;
                    team.TeamIconModifyTime = team.TeamModifyTime;
                }
                _instance.DataProviderManager.DmsTeamDataProvider.Update(team);
            }
            return result;
        }

        /// <summary>
        /// The addresses among emails that a user of the organisation already has.
        /// </summary>
        public int CheckEmailIsExists(string token, int teamId, List<string> emails, out List<string> existedEmails)
        {
            existedEmails = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                existedEmails = emails.Where(e => !string.IsNullOrWhiteSpace(e) && _instance.DataProviderManager.UserDataProvider.QueryCount(u => u.Email == e.Trim()) > 0).ToList();
            }
            return result;
        }

        /// <summary>
        /// Mails each address an invitation to register and join the team, where the instance lets outside users be
        /// invited (AllowInviteExternalUserstoJoinTeam; AccessDenied else). Unsuccessful when a mail can't be sent.
        /// </summary>
        public int CreateInviteRegister(string token, int teamId, List<string> emails)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out Dto.Org.UserInfo user);
            DmsTeamDataEntity team = _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(teamId);
            if (result == (int)EDocErrorCode.Success && team == null)
            {
                result = (int)EDocErrorCode.InvalidArgument;
            }
            else if (result == (int)EDocErrorCode.Success && !_instance.InstanceConfiguration.AllowInviteExternalUserstoJoinTeam)
            {
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            foreach (string email in result == (int)EDocErrorCode.Success ? emails.Where(e => !string.IsNullOrWhiteSpace(e)) : Enumerable.Empty<string>())
            {
                if (!SendValidateCode(email.Trim(), user.Name, team.TeamName, Guid.NewGuid().ToString("N"), out string errMsg))
                {
                    result = (int)EDocErrorCode.Unsuccessful;
                }
            }
            return result;
        }
    }
}
