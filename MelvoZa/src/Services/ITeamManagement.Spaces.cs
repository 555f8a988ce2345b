using System.Collections.Generic;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// The list of teams, editing a team and inviting outside users by mail.
    /// </summary>
    public partial interface ITeamManagement
    {
        int GetAllTeamList(string token, out List<TeamInfo> teams);

        int GetTeamInfoByTeamId(string token, int teamId, out TeamInfo team);

        int EditTeam(string token, int teamId, int folderId, byte[] iconData, string teamName, string teamRemark);

        int CheckEmailIsExists(string token, int teamId, List<string> emails, out List<string> existedEmails);

        int CreateInviteRegister(string token, int teamId, List<string> emails);
    }
}
