using System;
using System.Collections.Generic;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetPagedPurgeBin(string token, int pageNum, int pageSize, string orderField, bool orderDesc, out int pageCount, out int totalCount, out List<Dictionary<string, object>> rows, string userIds, DateTime timeStart, DateTime timeEnd, string objNames);

        int UndoPurgeBin(string token, int[] folderIds, int[] fileIds);
    }
}
