using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public class SearchManagement : EDoc2ServiceBase, ISearchManagement, IBaseManagement
    {
        public int FolderSearch(string fieldSearch, int pageIndex, int pageSize, ref long totalRecords, ref IList<IEDoc2Folder> folderList)
        {
            throw new NotImplementedException();
        }
    }
}
