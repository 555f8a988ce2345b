using System;
using MelvoZa.Security;

namespace MelvoZa.Services
{
    public partial class SecurityManagement
    {
        public int GetFolderQyStrategy(string token, int folderId, out FolderQySecurityStrategy strategy)
        {
            throw new NotImplementedException();
        }
    }
}
