using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        /// <summary>
        /// The folders of the teams in the folder (the teams' top folder) that the token's user is in, newest first.
        /// </summary>
        public int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfo> folders)
        {
            folders = null;
            int result = CurrentUserId(token, out int userId);
            if (result == (int)EDocErrorCode.Success)
            {
                folders = TeamsOfUser(_instance, userId, folderId, null, true, 0, 1, out int total)
                    .Select(t => _instance.DocumentManagement.GetFolderById(token, t.FolderId, out EDoc2FolderInfo folder) == (int)EDocErrorCode.Success ? folder : null)
                    .Where(f => f != null).ToList();
            }
            return result;
        }
    }
}
