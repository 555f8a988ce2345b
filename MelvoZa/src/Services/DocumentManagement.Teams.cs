using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Statistics;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// The team folders: the teams a user is in, their member counts and the team space reports. A team's id is its
    /// folder's id; its members are kept in DmsTeamUser (TeamManagement).
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The folder of a dissolved team, its columns, its views and one page of its children, as GetFolderChildren.
        /// </summary>
        public int GetDissolvedTeamFolderChildren(string token, int folderId, int docViewId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out List<DocView.DocViewInfo> docViewInfos, out IDocListInfo docList)
        {
            docViewInfos = null;
            int result = GetFolderChildren(token, folderId, argsXml, out folder, out thisFolder, out docList, false);
            if (result == (int)EDocErrorCode.Success)
            {
                docList.Settings["docViewId"] = docViewId;
                result = GetEntyDocViewList(token, (int)EDoc2AccessType.Folder, folderId, out docViewInfos);
            }
            return result;
        }

        /// <summary>
        /// One page of the teams in the folder (the teams' top folder) that the token's user is in.
        /// </summary>
        public int GetTeamChildren(string token, int folderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList)
        {
            total = 0;
            teamList = null;
            UserInfoOf(token, out int userId, out int result);
            if (result == (int)EDocErrorCode.Success)
            {
                teamList = TeamManagement.TeamsOfUser(_instance, userId, folderId, sortName, sortDesc, pageSize, pageNum, out total);
            }
            return result;
        }

        public int GetNewTeamChildren(string token, int folderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList)
        {
            return GetTeamChildren(token, folderId, sortName, sortDesc, pageSize, pageNum, out total, out teamList);
        }

        /// <summary>
        /// One page of the teams in the folder teamType (the teams' top folder) that the user is in.
        /// </summary>
        public int GetTeamChildrenById(int userId, int teamType, string sortField, bool sortDesc, int pageSize, int pageNum, out int totalCount, out List<TeamInfo> teams)
        {
            teams = TeamManagement.TeamsOfUser(_instance, userId, teamType, sortField, sortDesc, pageSize, pageNum, out totalCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// How many members the team (-1: every team) has besides its owner, of the organisation (writeCount) and
        /// outside users (readCount).
        /// </summary>
        public int GetTeamUserCount(string token, int teamId, out int writeCount, out int readCount)
        {
            var members = TeamMembers(teamId);
            writeCount = members.Count(u => u.UserType != (int)TeamUserType.Outside);
            readCount = members.Count - writeCount;
            return CheckToken(token);
        }

        private List<DmsTeamUserDataEntity> TeamMembers(int teamId)
        {
            return _instance.DataProviderManager.DmsTeamUserDataProvider.Query(u => (teamId == -1 || u.TeamId == teamId) && u.UserStatus == 1 && u.UserType != (int)TeamUserType.Owner).ToList();
        }

        /// <summary>
        /// One page of the teams in a normal state, of the owner (0: any) and that the user is in (0: any), whose name
        /// holds teamName, sorted by a column of the report (its creation time when there is no such column).
        /// </summary>
        public int GetTeamSpaceListExceptQuited(string token, int pageNum, int pageSize, string sortField, bool sortDesc, string teamName, int ownerId, int userId, out int totalCount, out List<IRptTeamFolderAndUserCount> teams)
        {
            return TeamSpacePage(token, t => t.TeamStatus == (int)TeamStatusType.Normal && (ownerId == 0 || t.TeamOwner == ownerId), teamName, userId, 0, 0, pageNum, pageSize, sortField, sortDesc, out totalCount, out teams);
        }

        /// <summary>
        /// As GetTeamSpaceListExceptQuited, for teams of the owners listed ("2,5"; any for none), made between the
        /// times, whose folder's size is between startSize and endSize (no end for 0) and in the state teamState
        /// (any for 0 or less).
        /// </summary>
        public int SearchTeamSpaceListExceptQuited(string token, int pageNum, int pageSize, string sortField, bool sortDesc, string teamName, string creatorIds, int userId, DateTime? createStart, DateTime? createEnd, long startSize, long endSize, int teamState, out int totalCount, out List<IRptTeamFolderAndUserCount> teams)
        {
            int[] owners = (creatorIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            return TeamSpacePage(token, t => (teamState <= 0 || t.TeamStatus == teamState) && (owners.Length == 0 || owners.Contains(t.TeamOwner))
                && (createStart == null || t.TeamCreateTime >= createStart) && (createEnd == null || t.TeamCreateTime <= createEnd), teamName, userId, startSize, endSize, pageNum, pageSize, sortField, sortDesc, out totalCount, out teams);
        }

        private int TeamSpacePage(string token, Func<DmsTeamDataEntity, bool> filter, string teamName, int userId, long startSize, long endSize, int pageNum, int pageSize, string sortField, bool sortDesc, out int totalCount, out List<IRptTeamFolderAndUserCount> teams)
        {
            var memberOf = _instance.DataProviderManager.DmsTeamUserDataProvider.Query(u => u.UserId == userId && u.UserStatus == 1).Select(u => u.TeamId).ToList();
            var rows = new List<RptTeamFolderAndUserCount>();
            foreach (DmsTeamDataEntity team in _instance.DataProviderManager.DmsTeamDataProvider.Select().Where(filter)
                .Where(t => (string.IsNullOrEmpty(teamName) || t.TeamName.IndexOf(teamName, StringComparison.OrdinalIgnoreCase) >= 0) && (userId == 0 || memberOf.Contains(t.TeamId))))
            {
                DmsFolderDataEntity folder = GetFolderEntity(team.FolderId);
                if (folder == null || GetFolderSizeChildCount(folder.FolderId, out IFolderSizeChildCacheEntity size) != (int)EDocErrorCode.Success
                    || size.FolderSize < startSize || (endSize > 0 && size.FolderSize > endSize))
                {
                    continue;
                }
                var members = TeamMembers(team.TeamId);
                int external = members.Count(u => u.UserType == (int)TeamUserType.Outside);
                rows.Add(new RptTeamFolderAndUserCount
                {
                    TeamId = team.TeamId, TeamName = team.TeamName, TeamOwner = team.TeamOwner, TeamCreateTime = team.TeamCreateTime, TeamModifyTime = team.TeamModifyTime,
                    TeamIconModifyTime = team.TeamIconModifyTime, FolderId = team.FolderId, ExternalUserCount = external, InternalUserCount = members.Count - external,
                    FolderMaxSize = folder.FolderMaxFolderSize, FolderSize = size.FolderSize, TeamStatus = team.TeamStatus
                });
            }
            System.Reflection.PropertyInfo sortBy = typeof(RptTeamFolderAndUserCount).GetProperty(sortField ?? string.Empty, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                ?? typeof(RptTeamFolderAndUserCount).GetProperty("TeamCreateTime");
            rows = (sortDesc ? rows.OrderByDescending(r => sortBy.GetValue(r)) : rows.OrderBy(r => sortBy.GetValue(r))).ToList();
            totalCount = rows.Count;
            teams = rows.Skip((Math.Max(pageNum, 1) - 1) * Math.Max(pageSize, 1)).Take(pageSize > 0 ? pageSize : rows.Count).Cast<IRptTeamFolderAndUserCount>().ToList();
            return CheckToken(token);
        }
    }
}
