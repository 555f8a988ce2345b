using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// Teams and their folders.
    /// </summary>
    public partial interface ITeamManagement
    {
        int GetTopTeamFolderId();

        string GetTeamIconModifyTimeByTeamId(int teamId);

        int GetTeamInfoByFolderId(int folderId, out TeamInfo team);

        int GetTeamUserInfoByTeamId(string token, int teamId, out TeamUserInfo teamUser);

        int GetStickOfTeams(string token, out IList<EDoc2StickListInfo> stickList);

        int GetCurrentUserType(string token, ref bool isOutside);

        bool SendValidateCode(string email, string userName, string subject, string validateCode, out string errMsg);

        MelvoZa.Dto.Org.ResultMessage SendSms(string phone, string validateCode);

        int CreateTeam(string token, int folderId, byte[] teamIcon, string teamName, string teamRemark, out TeamInfo team);

        int GetTeamCountByOwnerId(int ownerId, out int count);

        int GetTeamChildrenByUserId(string token, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList);

        int GetTeamUserInfo(string token, int userId, int teamId, out TeamUserInfo teamUser);

        int GetTeamUserInfo(string token, int teamId, out TeamUserInfo teamUser);
    }
}
