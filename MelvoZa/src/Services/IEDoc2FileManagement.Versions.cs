using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int GetAllFileVersion(int fileId, out List<IEDoc2FileVer> fileVerList);

        int GetFileVersionByPageSize(string token, int fileId, int currentPage, int pageSize, bool secVersion, out int totalCount, out List<IEDoc2FileVer> fileVerList);

        IEDoc2FileVer GetLastVersion(int fileId, int fileType);

        int RollBackCurrentFileVersion(string token, int fileVerId, int fileId);

        int DeleteFileVersion(string token, int fileVerId, int fileId);

        int DeleteFileLongTimeVerCount(string token, int fileId);

        int DeleteFileLongTimeSubVerCount(string token, int fileId);

        int CreateFileVersion(int regionId, string token, long fileLength, string fileName, string fileExtName, int fileId, int operatorId, out IEDoc2FileVer fileVer, string strategy);

        int CreateFileVerAndPublish(string token, int fileId);

        int UndoCheckedOutFileVersion(string token, int fileId);

        int GetFileMetaData(int fileVerId, int fileId, out List<IEDoc2MetaObjType> metaObjTypes);

        int SetFileTag(string fileTag, int fileId);

        int GetFileTag(int fileId, out IEDoc2FileTag fileTag);

        int UpdateFileMeta(string token, List<IEDoc2MetaObjType> metaObjTypes, int fileId, ref int lastVerId);

        int GetMetaTypesAndValues(string token, int folderId, out List<IEDoc2MetaObjType> metaObjTypes);
    }
}
