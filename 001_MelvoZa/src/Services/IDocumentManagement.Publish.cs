using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetAllPublishedFileFldByQuery(string token, int pageNum, int pageSize, int userId, string fileName, int isOverdue, string orderField, bool orderDesc, ref List<IEDoc2FilePublish> publishes, ref int totalCount);

        int GetAllPublishedFileFld(string token, out List<IEDoc2FilePublish> filePublishes, out List<IEDoc2FolderPublish> folderPublishes);

        int GetAllPublishedFileFld(string token, string sortField, bool sortDesc, out List<IEDoc2FilePublish> filePublishes, out List<IEDoc2FolderPublish> folderPublishes);

        int GetPublishedFileFldLimit(string token, string sortField, bool sortDesc, int pageSize, int pageIndex, out List<IEDoc2FilePublish> publishes, out int totalCount);
    }
}
