using System.Collections.Generic;
using MelvoZa.ESProvider.Dto;
using MelvoZa.Package.ElasticSearch;

namespace MelvoZa.ESProvider.File
{
    /// <summary>
    /// The texts of file versions kept in the search index "filecontentversion".
    /// </summary>
    public static class FileContentVersionProvider
    {
        private const string Index = "filecontentversion";

        /// <summary>
        /// One page of the texts that the query (Lucene syntax) finds; null when none is kept.
        /// </summary>
        public static List<FileContentVersionDto> GetFileContentVersionByCondition(int pageNum, int pageSize, string condition, List<string> fields, List<object> sortConditions, out long totalRecord)
        {
            IList<FileContentVersionDto> found = ESClientProvider.GetESSearchClient().SearchByQueryString<FileContentVersionDto>(Index, condition, (pageNum - 1) * pageSize, pageSize, out totalRecord);
            return found.Count == 0 ? null : new List<FileContentVersionDto>(found);
        }

        public static void WriteFileContentVersion(FileContentVersionDto content)
        {
            ESClientProvider.GetESSearchClient().Index(Index, content, c => c.Id, true);
        }
    }
}
