using MelvoZa.Security;

namespace MelvoZa.Services
{
    /// <summary>
    /// The security strategies of folders and files.
    /// </summary>
    public partial interface ISecurityManagement
    {
        int GetFolderSecurityStrategy(string token, int folderId, out FolderSecurityStrategy strategy);

        int SetFolderSecurityStrategy(string token, int folderId, FolderSecurityStrategy strategy);

        int GetFileSecurityStrategy(string token, int fileId, out SecurityStrategy strategy);
    }
}
