using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folder operations: paths, permission, version strategy.
    /// </summary>
    public partial interface IEDoc2FolderManagement
    {
        int GetVersionStrategy(string folderPath, out IVersionStrategy versionStrategy);

        int GetFolderNamePath(string folderPath, out string namePath);

        int GetRelativePath(string folderPath, out string relativePath);

        int CalculatePermission(string token, int folderId, out int permission);

        int CalculatePermissionByUserId(string token, int folderId, int userId, out int permission, string shareCode);

        int GetAllPermissionEntryList(string token, int folderId, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> permissions, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> inheritedPermissions);

        int UpdateFolderOfflinePermission(string token, int folderId, int offlineState);
    }
}
