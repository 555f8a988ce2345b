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

        int GetTeamInfoByFolderId(int folderId, out TeamInfo team);

        int GetTeamUserInfoByTeamId(string token, int teamId, out TeamUserInfo teamUser);

        int GetStickOfTeams(string token, out IList<EDoc2StickListInfo> stickList);

        int GetCurrentUserType(string token, ref bool isOutside);

        bool SendValidateCode(string email, string userName, string subject, string validateCode, out string errMsg);

        MelvoZa.Dto.Org.ResultMessage SendSms(string phone, string validateCode);
    }
}
