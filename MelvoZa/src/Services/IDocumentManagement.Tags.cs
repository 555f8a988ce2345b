using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The tags of the documents and the users' own tags.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetTags(string token, string tagName, int objType, string objId, bool byUse, out Dictionary<object, object> tags);

        int GetTagsByCreatorId(int userId, out List<string> tags);

        int GetTagsAll(string token, int pageNum, int themeColor, out List<Dictionary<string, string>> tags);

        int CreateUserTagBatch(string token, List<string> tagNames);

        int GetObjIdsByTag(string token, string tagName, string objType, string startTime, string endTime, int pageNum, int pageSize, out List<string> objIds, out int totalCount, bool sortDesc, string sortField);

        int GetFilesByIds(string token, List<string> fileIds, bool sortDesc, string sortField, bool withoutDeleted, out List<IEDoc2File> files);
    }
}
