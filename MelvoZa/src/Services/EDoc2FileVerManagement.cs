using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileVerManagement : EDoc2ServiceBase, IEDoc2FileVerManagement, IBaseManagement
    {
        /// <summary>
        /// Whether the version's content is being encrypted (1) or is plain (0): always plain, as no encryption
        /// engine is installed on this server.
        /// </summary>
        public int GetFileVerSecStatie(int fileId, int fileVerId)
        {
            return 0;
        }

        /// <summary>
        /// Gives the file's current version the number the user chose (major.minor), unless another finished
        /// version of the file has it.
        /// </summary>
        public int CustomVersionNumber(string token, int fileId, int verNum, int subVerNum)
        {
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            if (verNum < 1 || subVerNum < 0)
            {
                return EDoc2WebCode.DS_FileNameFormatError;
            }
            if (_instance.DataProviderManager.DmsFileVerDataProvider.QueryCount(v => v.FileId == fileId && v.FileVerId != file.FileCurVerId
                && v.FileVerState == (int)EDoc2FileStatus.Normal && v.FileVerNum == verNum && v.FileSubVerNum == subVerNum) > 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId);
            fileVer.FileVerNum = verNum;
            fileVer.FileSubVerNum = subVerNum;
            _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Ends the upload of a version: a new file's first version makes the file normal; another becomes the
        /// file's current version with that size.
        /// </summary>
        public int Complete(string token, bool isNewFile, long fileSize, int fileVerId, int regionId)
        {
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            if (fileVer == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            return isNewFile ? _instance.DocumentManagement.SetFileStateNormal(token, fileVer.FileId)
                : _instance.DocumentManagement.CompleteFileverForStrategyUpdate(token, fileVer.FileId, fileVerId, fileSize, EdocFileVerUpdateStrategy.None);
        }

        /// <summary>
        /// Gives the version a new name.
        /// </summary>
        public int ReName(string fileVerName, int fileVerId)
        {
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            fileVer.FileVerName = fileVerName;
            return _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer) == 1 ? EDoc2WebCode.OK : (int)EDocErrorCode.Unsuccessful;
        }
    }
}
