using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the version pages read of a file: its versions and the user's permission on them.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The version whatever the state or kind the caller names: a version has one of each.
        /// </summary>
        public int GetFileVerById(int fileVerId, int fileVerState, out IEDoc2FileVer fileVer)
        {
            return GetFileVerById(fileVerId, out fileVer);
        }

        public int CompleteFileverForStrategyUpdate(string token, int fileId, int fileVerId, long fileLength, EdocFileVerUpdateStrategy strategy, string fileMd5, string fileCode, string fileRemark, DateTime? modifyTime = null, int? sourceFileVerId = null)
        {
            return CompleteFileverForStrategyUpdate(token, fileId, fileVerId, fileLength, strategy, fileMd5, null, fileRemark, modifyTime ?? DateTime.Now);
        }

        /// <summary>
        /// The signed-in user's permission on the file's versions: that on the file.
        /// </summary>
        public int CalculateFileVerPerm(string token, int fileId, out int permission)
        {
            return GetFileUserPermission(token, fileId, out permission);
        }

        /// <summary>
        /// The shortcuts to the file: each one's own file id ("fileId").
        /// </summary>
        public int GetShortcutByScObjId(int fileId, out List<Dictionary<string, object>> shortcuts)
        {
            shortcuts = _instance.DataProviderManager.DmsShortcutDataProvider.Query(s => s.ScObjId == fileId && s.ScObjType == (int)EDoc2AccessType.File)
                .Select(s => new Dictionary<string, object> { { "fileId", s.FileId } }).ToList();
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Ends the user's own check-outs of the files; the first refusal stops.
        /// </summary>
        public int UserUndoCheckedOutFileVersion(string token, List<int> fileIds)
        {
            return fileIds.Select(id => _instance.EDoc2FileManagement.UndoCheckedOutFileVersion(token, id)).FirstOrDefault(r => r != EDoc2WebCode.OK);
        }

        /// <summary>
        /// Ends anyone's check-outs of the files, for a system administrator.
        /// </summary>
        public int AdminUndoCheckedOutFileVersion(string token, List<int> fileIds)
        {
            return fileIds.Select(id => _instance.EDoc2FileManagement.AdminUndoCheckedOutFileVersion(token, id)).FirstOrDefault(r => r != EDoc2WebCode.OK);
        }

        /// <summary>
        /// Binds to each uploaded file's latest version (by file id) its metadata types with their values; the
        /// first refusal stops.
        /// </summary>
        public int SaveUploadFileMeta(string token, Dictionary<string, List<IEDoc2MetaObjType>> fileMetaObjTypes)
        {
            foreach (var pair in fileMetaObjTypes)
            {
                int lastVerId = 0;
                int result = _instance.EDoc2FileManagement.UpdateFileMeta(token, pair.Value, int.Parse(pair.Key), ref lastVerId);
                if (result != EDoc2WebCode.OK)
                {
                    return result;
                }
            }
            return EDoc2WebCode.OK;
        }
    }
}
