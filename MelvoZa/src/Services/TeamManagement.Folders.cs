using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        /// <summary>
        /// The folders of the teams in a normal state directly in the folder (the teams' folder) that the token's user is
        /// in, by team name, as the folder views show them, each with the user's permission on it.
        /// </summary>
        public int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfo> folders)
        {
            folders = null;
            int result = CurrentUserId(token, out int userId);
            if (result == (int)EDocErrorCode.Success)
            {
                folders = new List<EDoc2FolderInfo>();
                foreach (TeamInfo team in TeamsOfUser(_instance, userId, folderId, "teamName", false, 0, 1, out int total))
                {
                    if (_instance.DocumentManagement.GetFolderById(token, team.FolderId, out EDoc2FolderInfo folder) == (int)EDocErrorCode.Success)
                    {
                        folder.Permission = team.Permission;
                        folders.Add(folder);
                    }
                }
            }
            return result;
        }
    }
}
