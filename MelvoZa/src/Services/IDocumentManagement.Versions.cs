using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetFileVerById(int fileVerId, int fileVerState, out IEDoc2FileVer fileVer);

        int CompleteFileverForStrategyUpdate(string token, int fileId, int fileVerId, long fileLength, EdocFileVerUpdateStrategy strategy, string fileMd5, string fileCode, string fileRemark, DateTime? modifyTime = null, int? sourceFileVerId = null);

        int CalculateFileVerPerm(string token, int fileId, out int permission);

        int GetShortcutByScObjId(int fileId, out List<Dictionary<string, object>> shortcuts);

        int UserUndoCheckedOutFileVersion(string token, List<int> fileIds);

        int AdminUndoCheckedOutFileVersion(string token, List<int> fileIds);

        int SaveUploadFileMeta(string token, Dictionary<string, List<IEDoc2MetaObjType>> fileMetaObjTypes);
    }
}
