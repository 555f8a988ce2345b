using System.Collections.Generic;
using MelvoZa.ESProvider.Dto;

namespace MelvoZa.ESProvider.Log
{
    /// <summary>
    /// Reads the organisation operation log kept in the search index "orglog".
    /// </summary>
    public static class OrgLogProvider
    {
        /// <summary>
        /// A page (from 1) of the entries that the condition finds, by their time.
        /// </summary>
        public static List<OrgLogDto> GetOrgLogByCondition(int pageNum, int pageSize, string condition, List<string> outputFields, List<object> sortParams, out long totalCount)
        {
            return LogSearch.Search<OrgLogDto>("orglog", "operationTime", pageNum, pageSize, condition, sortParams, out totalCount);
        }
    }
}
