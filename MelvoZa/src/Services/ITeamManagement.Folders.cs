using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface ITeamManagement
    {
        int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfo> folders);
    }
}
