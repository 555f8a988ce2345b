using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Log;

namespace MelvoZa.Services
{
    /// <summary>
    /// The messages that a download or a preview sends: each is written to the operation log of the token's user.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// A download of the file (or of the folder, isFolderObj), through the publication of the code when one is given.
        /// </summary>
        public int SendDownloadMessage(string token, int fileId, bool isFolderObj, string userHostAddress, string code = "")
        {
            return isFolderObj ? LogFolderOperation(token, LogOperationType.FileDownload, fileId, code) : LogFileOperation(token, LogOperationType.FileDownload, fileId, code);
        }

        public int SendFileVersionDownloadMessage(string token, int fileId, string userHostAddress = "")
        {
            return LogFileOperation(token, LogOperationType.FileDownload, fileId, null);
        }

        /// <summary>
        /// A preview of the file, through the publication of the code when one is given.
        /// </summary>
        public int SendPreviewMessage(string token, int fileId, string userHostAddress, string code = "")
        {
            return LogFileOperation(token, LogOperationType.FilePreview, fileId, code);
        }

        public int SendPreviewFileVersionMessage(string token, int fileId, string userHostAddress, int fileVerId)
        {
            return LogFileOperation(token, LogOperationType.FilePreview, fileId, null);
        }

        private int LogFileOperation(string token, LogOperationType optType, int fileId, string code)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            _instance.LogManagement.InsertLogOperation(token, optType, file.FileId, file.FileName, file.ParentFolderId, GetFolderEntity(file.ParentFolderId)?.FolderName, null, string.IsNullOrEmpty(code) ? null : code);
            return (int)EDocErrorCode.Success;
        }

        private int LogFolderOperation(string token, LogOperationType optType, int folderId, string code)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            _instance.LogManagement.InsertLogOperation(token, optType, folder.FolderId, folder.FolderName, folder.ParentFolderId, GetFolderEntity(folder.ParentFolderId)?.FolderName, null, string.IsNullOrEmpty(code) ? null : code);
            return (int)EDocErrorCode.Success;
        }
    }
}
