using System;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        public int CreateTeamUser(string token, int teamId, int userId, int userType, int status)
        {
            throw new NotImplementedException();
        }

        public int EditTeamOwnerForAdmin(string token, int teamId, int oldOwnerId, int newOwnerId, bool keepOldOwner)
        {
            throw new NotImplementedException();
        }

        public int SetTeamUserStatusForAdmin(string token, int teamId, int userId, int status)
        {
            throw new NotImplementedException();
        }

        public int ExitTeamByUserId(int teamId, int userId, int status, string reason)
        {
            throw new NotImplementedException();
        }
    }
}
