using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Common;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class TeamManagement : EDoc2ServiceBase, ITeamManagement, IBaseManagement
    {
        /// <summary>
        /// The folder that holds the teams' folders.
        /// </summary>
        public int GetTopTeamFolderId()
        {
            return DocumentManagement.TopTeamFolderId;
        }

        /// <summary>
        /// The team whose folder it is (a team's id is its folder's id); null and Unsuccessful when the folder has none.
        /// </summary>
        public int GetTeamInfoByFolderId(int folderId, out TeamInfo team)
        {
            team = ToTeamInfo(_instance, _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(folderId), 0);
            return team == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The token's user's membership of the team (Unsuccessful when the user has none).
        /// </summary>
        public int GetTeamUserInfoByTeamId(string token, int teamId, out TeamUserInfo teamUser)
        {
            return GetTeamUserInfo(token, teamId, out teamUser);
        }

        /// <summary>
        /// The teams the user has pinned to the top of the lists: nothing in this program pins one, so none.
        /// </summary>
        public int GetStickOfTeams(string token, out IList<EDoc2StickListInfo> stickList)
        {
            stickList = new List<EDoc2StickListInfo>();
            return CheckToken(token);
        }

        /// <summary>
        /// Whether the token's user is an outside user: one who is in teams only as an outside member.
        /// </summary>
        public int GetCurrentUserType(string token, ref bool isOutside)
        {
            int result = CurrentUserId(token, out int userId);
            if (result == (int)EDocErrorCode.Success)
            {
                var memberships = _instance.DataProviderManager.DmsTeamUserDataProvider.Query(u => u.UserId == userId && u.UserStatus == TeamUserInTeam);
                isOutside = memberships.Count > 0 && memberships.All(u => u.UserType == (int)TeamUserType.Outside);
            }
            return result;
        }

        /// <summary>
        /// Mails the validation code to the address through the instance's mail server (settings SmtpServer,
        /// SmtpPort, SmtpEmail, SmtpUserName, SmtpPassword, SmtpUseSSL, SmtpUseAuthentication). False, with the
        /// reason in errMsg, when no sender is set or the mail can't be sent.
        /// </summary>
        public bool SendValidateCode(string email, string userName, string subject, string validateCode, out string errMsg)
        {
            errMsg = null;
            InstanceConfigInfo config = _instance.InstanceConfiguration;
            if (config == null || string.IsNullOrEmpty(config.SmtpEmail) || string.IsNullOrEmpty(config.SmtpServer))
            {
                errMsg = "No mail server is set.";
                return false;
            }
            try
            {
                using (var client = new SmtpClient(config.SmtpServer, config.SmtpPort > 0 ? config.SmtpPort : 25))
                using (var message = new MailMessage(config.SmtpEmail.Trim(), email, subject, string.Format("{0}: {1}", userName, validateCode)))
                {
                    client.EnableSsl = config.SmtpUseSSL;
                    if (config.SmtpUseAuthentication)
                    {
                        client.Credentials = new NetworkCredential(config.SmtpUserName, config.SmtpPassword);
                    }
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        public MelvoZa.Dto.Org.ResultMessage SendSms(string phone, string validateCode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Makes the folder, directly in the teams' top folder, a team of the token's user (its owner and first
        /// member), with its name, remark and icon. Refused for another folder or one that is a team already.
        /// </summary>
        public int CreateTeam(string token, int folderId, byte[] teamIcon, string teamName, string teamRemark, out TeamInfo team)
        {
            team = null;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            if (folder == null || folder.ParentFolderId != GetTopTeamFolderId() || _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(folderId) != null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            DateTime now = DateTime.Now;
            var entity = new DmsTeamDataEntity
            {
                TeamId = folderId, FolderId = folderId, TeamName = teamName, TeamRemark = teamRemark, TeamStatus = (int)TeamStatusType.Normal, TeamOwner = user.IdentityId,
                TeamCreateOperator = user.IdentityId, TeamCreateTime = now, TeamModifyTime = now, TeamIcon = teamIcon, TeamIconModifyTime = teamIcon == null || teamIcon.Length == 0 ? (DateTime?)null : now
            };
            _instance.DataProviderManager.DmsTeamDataProvider.Insert(entity);
            AddTeamUser(folderId, user.IdentityId, (int)TeamUserType.Owner, TeamUserInTeam);
            team = ToTeamInfo(_instance, entity, user.IdentityId);
            return result;
        }

        /// <summary>
        /// How many teams the user owns.
        /// </summary>
        public int GetTeamCountByOwnerId(int ownerId, out int count)
        {
            count = _instance.DataProviderManager.DmsTeamDataProvider.QueryCount(t => t.TeamOwner == ownerId);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One page of the teams the token's user is in, sorted as DocumentManagement.GetTeamChildren sorts them.
        /// </summary>
        public int GetTeamChildrenByUserId(string token, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList)
        {
            total = 0;
            teamList = null;
            int result = CurrentUserId(token, out int userId);
            if (result == (int)EDocErrorCode.Success)
            {
                teamList = TeamsOfUser(_instance, userId, null, sortName, sortDesc, pageSize, pageNum, out total);
            }
            return result;
        }

        /// <summary>
        /// The user's membership of the team (Unsuccessful when the user has none).
        /// </summary>
        public int GetTeamUserInfo(string token, int userId, int teamId, out TeamUserInfo teamUser)
        {
            teamUser = null;
            int result = CheckToken(token);
            DmsTeamUserDataEntity member = result == (int)EDocErrorCode.Success ? Member(teamId, userId) : null;
            if (member != null)
            {
                teamUser = new TeamUserInfo { UserType = member.UserType, UserStatus = member.UserStatus };
            }
            return result == (int)EDocErrorCode.Success && member == null ? (int)EDocErrorCode.Unsuccessful : result;
        }

        /// <summary>
        /// The token's user's membership of the team (Unsuccessful when the user has none).
        /// </summary>
        public int GetTeamUserInfo(string token, int teamId, out TeamUserInfo teamUser)
        {
            teamUser = null;
            int result = CurrentUserId(token, out int userId);
            return result == (int)EDocErrorCode.Success ? GetTeamUserInfo(token, userId, teamId, out teamUser) : result;
        }

        /// <summary>
        /// When the team's icon was last set, in ticks (empty for a team without one).
        /// </summary>
        public string GetTeamIconModifyTimeByTeamId(int teamId)
        {
            return _instance.DataProviderManager.DmsTeamDataProvider.SelectByPrimaryKeys(teamId)?.TeamIconModifyTime?.Ticks.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The state of a member who is in the team (TeamUserInfo.UserStatus); a member who left it has state 3.
        /// </summary>
        private const int TeamUserInTeam = (int)Team.TeamUserState.Enable;

        private DmsTeamUserDataEntity Member(int teamId, int userId)
        {
            return _instance.DataProviderManager.DmsTeamUserDataProvider.SelectFirstOrDefault(u => u.TeamId == teamId && u.UserId == userId);
        }

        /// <summary>
        /// Makes the user a member of the team of that kind and state, or sets them on the user's membership.
        /// </summary>
        private void AddTeamUser(int teamId, int userId, int userType, int status)
        {
            DmsTeamUserDataEntity member = Member(teamId, userId);
            if (member == null)
            {
                _instance.DataProviderManager.DmsTeamUserDataProvider.Insert(new DmsTeamUserDataEntity { TeamId = teamId, UserId = userId, UserType = userType, UserStatus = status, JoinTime = DateTime.Now });
                return;
            }
            member.UserType = userType;
            member.UserStatus = status;
            _instance.DataProviderManager.DmsTeamUserDataProvider.Update(member);
        }

        /// <summary>
        /// One page of the teams in a normal state that the user is in (only those whose folder is directly in
        /// parentFolderId, unless it is null), sorted by a column of the team ("team_createTime", "teamName": its
        /// creation time when there is no such column). Permission is the user's permission on each team's folder.
        /// </summary>
        internal static List<TeamInfo> TeamsOfUser(IEDoc2Instance instance, int userId, int? parentFolderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total)
        {
            var teamIds = instance.DataProviderManager.DmsTeamUserDataProvider.Query(u => u.UserId == userId && u.UserStatus == TeamUserInTeam).Select(u => u.TeamId).ToList();
            var teams = instance.DataProviderManager.DmsTeamDataProvider.Query(t => teamIds.Contains(t.TeamId) && t.TeamStatus == (int)TeamStatusType.Normal)
                .Select(t => ToTeamInfo(instance, t, userId)).Where(t => t != null && (parentFolderId == null || ParentOf(instance, t.FolderId) == parentFolderId)).ToList();
            string column = (sortName ?? string.Empty).Replace("team_", string.Empty).Replace("Team", string.Empty);
            PropertyInfo sortBy = typeof(TeamInfo).GetProperty("Team" + column, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance) ?? typeof(TeamInfo).GetProperty("TeamCreateTime");
            teams = (sortDesc ? teams.OrderByDescending(t => sortBy.GetValue(t)) : teams.OrderBy(t => sortBy.GetValue(t))).ToList();
            total = teams.Count;
            return pageSize > 0 ? teams.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList() : teams;
        }

        private static int ParentOf(IEDoc2Instance instance, int folderId)
        {
            instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            return folder == null ? -1 : folder.ParentFolderId;
        }

        /// <summary>
        /// The team as the lists show it (null for none or a team whose folder is deleted), with the user's permission on its folder.
        /// </summary>
        internal static TeamInfo ToTeamInfo(IEDoc2Instance instance, DmsTeamDataEntity team, int userId)
        {
            IEDoc2Folder folder = null;
            if (team == null || instance.DocumentManagement.GetFolderById(team.FolderId, out folder) != (int)EDocErrorCode.Success)
            {
                return null;
            }
            IUserService users = OrganizationServiceManager.GetInstance().UserService;
            return new TeamInfo
            {
                TeamId = team.TeamId, TeamName = team.TeamName, TeamStatus = team.TeamStatus, TeamRemark = team.TeamRemark, TeamOwner = team.TeamOwner,
                TeamOwnerName = users.GetUserByIdentityId(team.TeamOwner)?.Name, TeamCreateTime = team.TeamCreateTime, TeamModifyTime = team.TeamModifyTime,
                TeamIconModifyTime = team.TeamIconModifyTime, FolderId = team.FolderId, TeamCreateOPerator = team.TeamCreateOperator,
                TeamCreateOPeratorName = users.GetUserByIdentityId(team.TeamCreateOperator)?.Name, TeamIcon = team.TeamIcon,
                Permission = userId == 0 ? 0 : instance.PermModule.DocPermCalculator.CalculateFolderPerm(folder.FolderId, folder.FolderPath, folder.FolderCreateOperator, userId)
            };
        }

        private int CheckToken(string token)
        {
            return CurrentUserId(token, out int userId);
        }

        private int CurrentUserId(string token, out int userId)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            userId = user == null ? 0 : user.IdentityId;
            return result;
        }
    }
}
