using System.Collections.Generic;
using MelvoZa.ESProvider.Dto;

namespace MelvoZa.ESProvider.Log
{
    /// <summary>
    /// Reads the e-mail sending log kept in the search index "emaillog".
    /// </summary>
    public static class EmailLogProvider
    {
        /// <summary>
        /// A page (from 1) of the entries that the condition finds, by their time.
        /// </summary>
        public static List<EmailLogDto> GetEmailLogByCondition(int pageNum, int pageSize, string condition, List<string> outputFields, List<object> sortParams, out long totalCount)
        {
            return LogSearch.Search<EmailLogDto>("emaillog", "sendTime", pageNum, pageSize, condition, sortParams, out totalCount);
        }
    }
}
