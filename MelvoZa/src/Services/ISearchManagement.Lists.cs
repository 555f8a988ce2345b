using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface ISearchManagement
    {
        int FileSearch(string token, string searchString, int docViewId, string argsXml, int startNum, int pageSize, ref int endNum, ref IDocListInfo docListInfo, string searchType);

        int FileSearch(string token, string searchString, string searchType, string argsXml, int docViewId, ref long endNum, ref IDocListInfo docListInfo, Dictionary<string, object> settings, int pageSize, int startNum);

        string BuildQueryByPermTree(int userId, int topFolderId, string query, string searchType);

        int GetSearchData<T>(string index, string json, out IList<T> list, out long total) where T : class;

        List<string> GetSuggestSearch(string token, string field, string keyword, int folderId);

        string AutoCompleteSearch(string token, string fileName, string keyWord, string preTag, string postTag, string lang);

        int IndexHotWord(int userId, string keyWord, int searchCount);

        int DeleteHotWord(int userId, string keyWord);

        int GetQueryList(string token, string searchString, string searchType, out List<MelvoZa.Dto.Search.IEDoc2SearchClause> clauses);
    }
}
