using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// File operations: versions, state, permission.
    /// </summary>
    public partial interface IEDoc2FileManagement
    {
        int CalculatePermission(string token, int fileId, out int currentPerm, string shareCode);

        IEDoc2Folder GetParentFolder(int parentFolderId);


        int GetAllFileVersion(string token, int fileId, out List<IEDoc2FileVer> fileVerList);

        int SetFileState(string token, int fileVerId, int fileState);

        int SetFileStateByFileId(string token, int fileId, int fileState);

        int CheckInFileVersion(string token, string remark, int fileId, DateTime? modifyTime);

        int CheckOutFileVersion(string token, int fileId);

        int CheckOutFileVersion(string token, int operatorId, string operatorName, IEDoc2File file);

        int AdminUndoCheckedOutFileVersion(string token, int fileId);

        int CreateFileVersionPassPerm(int regionId, int operatorId, IEDoc2File file, long fileLength, string fileName, string fileExtName, out IEDoc2FileVer fileVer, string strategy = null, int conflictFileId = 0);

        int CalculatePermission(string token, int fileId, out int currentPerm);

        int CalculatePermission(int userId, int fileId, out int currentPerm);

        int GetFileNamePath(string filePath, out string namePath);

        int GetFileMetaType(int fileVerId, int fileId, out int metaTypeId, out string metaTypeName);

        int GetAllPermissionEntryList(string token, int fileId, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> permissions, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> hiddenPermissions);

    }
}
