using System.IO;
using System.Linq;
using System.Text;
using MelvoZa.Api;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Search;

namespace MelvoZa.Services
{
    /// <summary>
    /// The file as the search index keeps it, and the index state of its content.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The file's record for the search index, with the text of its current version for a text file (null when
        /// there is no such file).
        /// </summary>
        public int GetFileById(out FileData fileData, int fileId)
        {
            DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
            DmsFileVerDataEntity current = file == null ? null : _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId);
            fileData = file == null ? null : new FileData
            {
                FileId = file.FileId,
                FileVerId = file.FileCurVerId,
                FileName = file.FileName,
                FileName_Suggest = file.FileName,
                FileExtName = file.FileExtName,
                FilePath = file.FilePath,
                ParentFolderId = file.ParentFolderId,
                FileSize = file.FileCurSize,
                FileRemark = file.FileRemark,
                FileCreateTime = file.FileCreateTime,
                FileCreateOperator = file.FileCreateOperator,
                FileModifyTime = file.FileModifyTime,
                IsDeleted = file.IsDeleted,
                FileModifyOperator = file.FileModifyOperator,
                SecurityLevelId = file.SecurityLevelId,
                SecurityLevelName = GetSecurityLevel(file.SecurityLevelId, out string levelName) == (int)EDocErrorCode.Success ? levelName : null,
                FileNumStr = current == null ? 0 : double.Parse(current.FileVerNum + "." + current.FileSubVerNum, System.Globalization.CultureInfo.InvariantCulture),
                FileContent = SearchManagement.TextExtensions.Contains((file.FileExtName ?? "").ToLowerInvariant()) ? ReadText(file.FileCurVerId) : null
            };
            return file == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sets the index state (an EFileIndexState) of the file's content.
        /// </summary>
        public int UpdateFileIndexState(int fileId, int indexState)
        {
            return SearchManagement.SetIndexState(_instance, SearchManagement.ContentObject, fileId, (EFileIndexState)indexState, null);
        }

        /// <summary>
        /// The text of the version's stored content (UTF-8), or null when it isn't stored.
        /// </summary>
        private string ReadText(int fileVerId)
        {
            _instance.FDFSManagement.GetFileStorageInfo(fileVerId, out System.Collections.Generic.IList<EDoc2FileStorageInfo> storages);
            EDoc2FileStorageInfo storage = storages?.FirstOrDefault();
            if (storage == null)
            {
                return null;
            }
            using (Stream input = FileAgentBase.Create(FA.FAInstance, _instance).OpenReadAsync(storage.StorageId, storage.StoragePath).Result)
            using (var reader = new StreamReader(input, Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
