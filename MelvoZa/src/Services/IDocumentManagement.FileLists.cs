using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetAllRptFileOperationCount(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string searchString, int folderId, DateTime start, DateTime end, ref int totalCount, ref List<IEDoc2FileOptCount> counts);

        int GetFileOperationCount(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string searchString, int folderId, DateTime start, DateTime end, out int totalCount, out List<IEDoc2FileOptCount> counts);

        int GetAllFileList(string token, int pageNum, int pageSize, string sortField, bool sortDesc, int folderId, string fileName, string fileCode, int creator, DateTime createStart, DateTime createEnd,
            int modifier, DateTime modifyStart, DateTime modifyEnd, int securityLevelId, string verNumStr, string extName, string remark, ref List<int> fileIds, ref int totalCount);

        int GetFileByFileIds(string token, string fileIds, int viewId, string argsXml, out IDocListInfo docListInfo);

        int ExistsFile(string token, int folderId, string fileName, out bool fileExists);
    }
}
