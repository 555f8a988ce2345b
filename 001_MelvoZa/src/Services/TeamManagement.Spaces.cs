using System;
using System.Collections.Generic;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        public int GetAllTeamList(string token, out List<TeamInfo> teams)
        {
            throw new NotImplementedException();
        }

        public int GetTeamInfoByTeamId(string token, int teamId, out TeamInfo team)
        {
            throw new NotImplementedException();
        }

        public int EditTeam(string token, int teamId, int folderId, byte[] iconData, string teamName, string teamRemark)
        {
            throw new NotImplementedException();
        }

        public int CheckEmailIsExists(string token, int teamId, List<string> emails, out List<string> existedEmails)
        {
            throw new NotImplementedException();
        }

        public int CreateInviteRegister(string token, int teamId, List<string> emails)
        {
            throw new NotImplementedException();
        }
    }
}
