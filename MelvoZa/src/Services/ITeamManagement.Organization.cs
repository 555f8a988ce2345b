using System;

namespace MelvoZa.Services
{
    /// <summary>
    /// The teams of a user that the organisation hands over when the user leaves.
    /// </summary>
    public partial interface ITeamManagement
    {
        int CreateTeamUser(string token, int teamId, int userId, int userType, int status);

        int EditTeamOwnerForAdmin(string token, int teamId, int oldOwnerId, int newOwnerId, bool keepOldOwner);

        int SetTeamUserStatusForAdmin(string token, int teamId, int userId, int status);

        int ExitTeamByUserId(int teamId, int userId, int status, string reason);
    }
}
