using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// Checks the file in, then publishes its current version as a new major one.
        /// </summary>
        public int CheckInAndPublishVersion(string token, string remark, int fileId)
        {
            int result = CheckInFileVersion(token, remark, fileId);
            return result == EDoc2WebCode.OK ? CreateFileVerAndPublish(token, fileId) : result;
        }

        /// <summary>
        /// A new minor version of the file, of that size, uploading.
        /// </summary>
        public int CreateFileSubVersion(int regionId, string token, long fileSize, int fileId)
        {
            int result = _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
            return file == null ? result : _instance.DocumentManagement.CreateFileSubVersion(regionId, token, fileId, fileSize, file.FileName, file.FileExtName, 0, out FileAgent.FileVerValueInfo fileVer);
        }

        /// <summary>
        /// The file's current version takes the place (and number) of the version before it, which goes.
        /// </summary>
        public int OverlayPrevVersion(string token, int fileId)
        {
            DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
            DmsFileVerDataEntity previous = file == null ? null : FinishedVersions(fileId).Where(v => v.FileVerId < file.FileCurVerId).OrderByDescending(v => v.FileVerId).FirstOrDefault();
            if (previous == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DmsFileVerDataEntity current = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId);
            current.FileVerNum = previous.FileVerNum;
            current.FileSubVerNum = previous.FileSubVerNum;
            _instance.DataProviderManager.DmsFileVerDataProvider.Update(current);
            return DeleteFileVersion(token, previous.FileVerId, fileId);
        }

        /// <summary>
        /// Makes the version the file's current one.
        /// </summary>
        public int SetCurrentFileVersion(string token, int fileVerId, int fileId)
        {
            return RollBackCurrentFileVersion(token, fileVerId, fileId);
        }

        /// <summary>
        /// Stores the file's name, remark, security level and cipher-text mark as given.
        /// </summary>
        public int SubmitUpdate(string operatorId, IEDoc2File file)
        {
            DmsFileDataEntity entity = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(file.FileId);
            if (entity == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            entity.FileName = file.FileName;
            entity.FileRemark = file.FileRemark;
            entity.SecurityLevelId = file.SecurityLevelId;
            entity.FileCipherText = file.FileCipherText;
            _instance.DataProviderManager.DmsFileDataProvider.Update(entity);
            _instance.DocumentManagement.RemoveFileCache(file.FileId);
            return EDoc2WebCode.OK;
        }
    }
}
