using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement : EDoc2ServiceBase, IEDoc2FileManagement, IBaseManagement
    {
        /// <summary>
        /// The signed-in user's permission on the file (shareCode is not read: no share grants it).
        /// </summary>
        public int CalculatePermission(string token, int fileId, out int currentPerm, string shareCode)
        {
            return _instance.DocumentManagement.GetFileUserPermission(token, fileId, out currentPerm);
        }

        public int SetFileState(string token, int fileVerId, int fileState)
        {
            int result = _instance.DocumentManagement.GetFileByFileVerId(token, fileVerId, out IEDoc2File file);
            return result == 0 ? SetFileStateByFileId(token, file.FileId, fileState) : result;
        }

        public int SetFileStateByFileId(string token, int fileId, int fileState)
        {
            return SetFileStateOf(token, fileId, fileState);
        }

        public int CreateFileVersionPassPerm(int regionId, int operatorId, IEDoc2File file, long fileLength, string fileName, string fileExtName, out IEDoc2FileVer fileVer, string strategy = null, int conflictFileId = 0)
        {
            return CreateFileVersionAs(regionId, operatorId, file, fileLength, fileName, fileExtName, out fileVer, strategy);
        }

        /// <summary>
        /// The user's (by number) permission on the file.
        /// </summary>
        public int CalculatePermission(int userId, int fileId, out int currentPerm)
        {
            currentPerm = 0;
            return _instance.DocumentManagement.GetFileUserPermission(userId, fileId, ref currentPerm);
        }

        public int CalculatePermission(string token, int fileId, out int currentPerm)
        {
            return _instance.DocumentManagement.GetFileUserPermission(token, fileId, out currentPerm);
        }

        /// <summary>
        /// The names of the folders of a file's path of folder ids, joined by '\'.
        /// </summary>
        public int GetFileNamePath(string filePath, out string namePath)
        {
            return _instance.EDoc2FolderManagement.GetFolderNamePath(filePath, out namePath);
        }

        /// <summary>
        /// The metadata type bound to the file version (the first one; 0 and empty for none) and its name.
        /// </summary>
        public int GetFileMetaType(int fileVerId, int fileId, out int metaTypeId, out string metaTypeName)
        {
            var types = new List<MelvoZa.MetaData.IEDoc2MetaObjType>();
            int result = _instance.EDoc2MetaDataManagement.GetMetaObjTypes(FileVersionObjType, fileVerId, ref types);
            string typeId = types?.FirstOrDefault()?.TypeId;
            int.TryParse(typeId, out metaTypeId);
            _instance.MetaDataManagement.GetMetaTypeById(string.Empty, typeId, out MelvoZa.MetaData.IEDoc2MetaType type);
            metaTypeName = type?.TypeName ?? string.Empty;
            return result;
        }

        /// <summary>
        /// The permissions given on the file, and those it inherits from its folder and the folders above it.
        /// </summary>
        public int GetAllPermissionEntryList(string token, int fileId, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> permissions, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> hiddenPermissions)
        {
            permissions = hiddenPermissions = null;
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (result == (int)EDocErrorCode.Success)
            {
                ((DocumentManagement)_instance.DocumentManagement).GetAllPermissionEntryList(EDoc2AccessType.File, fileId, file.FilePath, out permissions, out hiddenPermissions);
            }
            return result;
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
