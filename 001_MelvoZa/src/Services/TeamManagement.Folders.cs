using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class TeamManagement
    {
        public int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfo> folders)
        {
            throw new NotImplementedException();
        }
    }
}
