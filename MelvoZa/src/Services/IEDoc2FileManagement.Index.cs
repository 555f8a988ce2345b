using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int SelectPageByIndexState(int indexState, string sortField, bool sortDesc, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files);

        int GetIndexFileList(int indexState, int maxCount, ref List<IEDoc2File> files);
    }
}
