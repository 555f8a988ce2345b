using System.Collections.Generic;
using MelvoZa.ESProvider.Dto;
using MelvoZa.Package.ElasticSearch;

namespace MelvoZa.ESProvider.Log
{
    /// <summary>
    /// Reads the file operation log kept in the search index "filelog".
    /// </summary>
    public static class FileLogProvider
    {
        /// <summary>
        /// Counts the log entries that match the query.
        /// </summary>
        public static int GetCountByCondition(string condition, out long count)
        {
            ESClientProvider.GetESSearchClient().SearchByQueryString<FileLogDto>("filelog", condition, 0, 0, out count);
            return 0;
        }

        /// <summary>
        /// A page (from 1) of the entries that the condition finds, by their time.
        /// </summary>
        public static List<FileLogDto> GetFileLogByCondition(int pageNum, int pageSize, string condition, List<string> outputFields, List<object> sortParams, out long totalCount)
        {
            return LogSearch.Search<FileLogDto>("filelog", "optTime", pageNum, pageSize, condition, sortParams, out totalCount);
        }
    }
}
