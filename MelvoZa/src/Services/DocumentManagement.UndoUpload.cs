using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Undoing uploads that did not end.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// Removes a version whose upload did not end, with what of its content was written: the file's last version
        /// is its current one again, and a new file whose first version it was goes with it. A finished version is
        /// not removed (DS_FileVersionNotFoundById).
        /// </summary>
        public int UndoCreateFileVer(string token, int fileVerId, int fileType)
        {
            int result = CheckToken(token);
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            if (result != (int)EDocErrorCode.Success || fileVer == null || fileVer.FileVerState != (int)EDoc2FileStatus.Uploading)
            {
                return result == (int)EDocErrorCode.Success ? EDoc2WebCode.DS_FileVersionNotFoundById : result;
            }
            DmsFileDataEntity file = GetFileEntity(fileVer.FileId);
            if (file != null && file.FileState == (int)EDoc2FileStatus.Uploading)
            {
                return UndoCreateFile(token, file.FileId);
            }
            DeleteFileVerWithContent(fileVer);
            if (file != null && file.FileLastVerId == fileVerId)
            {
                file.FileLastVerId = file.FileCurVerId;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            return result;
        }

        /// <summary>
        /// Undoes the upload of the file's last version, as UndoCreateFileVer does.
        /// </summary>
        public int UndoCreateInVerByfile(string token, int fileId)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            return file == null ? EDoc2WebCode.DS_FileNotFound : UndoCreateFileVer(token, file.FileLastVerId, 0);
        }
    }
}
