using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Searches of the search index.
    /// </summary>
    public interface ISearchManagement
    {
        int FolderSearch(string fieldSearch, int pageIndex, int pageSize, ref long totalRecords, ref IList<IEDoc2Folder> folderList);
    }
}
