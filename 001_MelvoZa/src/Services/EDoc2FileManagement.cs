using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement : EDoc2ServiceBase, IEDoc2FileManagement, IBaseManagement
    {
        public int CalculatePermission(string token, int fileId, out int currentPerm, string shareCode)
        {
            throw new NotImplementedException();
        }

        public int SetFileState(string token, int fileVerId, int fileState)
        {
            throw new NotImplementedException();
        }

        public int SetFileStateByFileId(string token, int fileId, int fileState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A new major version of the file made by the operator, whatever the operator's permissions (the caller has
        /// checked them or acts for the system); its name and extension are the ones given.
        /// </summary>
        public int CreateFileVersionPassPerm(int regionId, int operatorId, IEDoc2File file, long fileLength, string fileName, string fileExtName, out IEDoc2FileVer fileVer, string strategy = null)
        {
            fileVer = null;
            int result = ((DocumentManagement)_instance.DocumentManagement).CreateFileVerOf(regionId, operatorId, file.FileId, fileLength, fileName, fileExtName, false, out FileAgent.FileVerValueInfo created);
            return result == (int)Common.EDocErrorCode.Success ? _instance.DocumentManagement.GetFileVerById(created.FileVerId, out fileVer) : result;
        }

        public int CalculatePermission(string token, int fileId, out int currentPerm)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The names of the folders of a file's path of folder ids, joined by '\'.
        /// </summary>
        public int GetFileNamePath(string filePath, out string namePath)
        {
            return _instance.EDoc2FolderManagement.GetFolderNamePath(filePath, out namePath);
        }

        public int GetFileMetaType(int fileVerId, int fileId, out int metaTypeId, out string metaTypeName)
        {
            throw new NotImplementedException();
        }

        public int GetAllPermissionEntryList(string token, int fileId, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> permissions, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> hiddenPermissions)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The folder a file lies in, by the file's ParentFolderId; null when there is none.
        /// </summary>
        public IEDoc2Folder GetParentFolder(int parentFolderId)
        {
            _instance.DocumentManagement.GetFolderById(parentFolderId, out IEDoc2Folder folder);
            return folder;
        }
    }
}
