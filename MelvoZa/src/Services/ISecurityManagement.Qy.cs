using MelvoZa.Security;

namespace MelvoZa.Services
{
    public partial interface ISecurityManagement
    {
        int GetFolderQyStrategy(string token, int folderId, out FolderQySecurityStrategy strategy);
    }
}
