using System.Collections.Generic;
using MelvoZa.Api;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Searches of the search index.
    /// </summary>
    public partial interface ISearchManagement
    {
        int IndexFolder(IEDoc2Folder folder);

        int IndexFile(int fileId);

        int FileSearch(string searchString, int pageNum, int pageSize, ref long dataTotal, ref IList<FileData> fileDatas);

        int FolderSearch(string fieldSearch, int pageIndex, int pageSize, ref long totalRecords, ref IList<IEDoc2Folder> folderList);

        int IndexAggsSearch(string index, string json, ref string returnMesg);
    }
}
