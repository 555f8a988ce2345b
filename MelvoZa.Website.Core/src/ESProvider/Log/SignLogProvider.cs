using System.Collections.Generic;
using MelvoZa.ESProvider.Dto;

namespace MelvoZa.ESProvider.Log
{
    /// <summary>
    /// Reads the sign-in log kept in the search index "signlog".
    /// </summary>
    public static class SignLogProvider
    {
        /// <summary>
        /// A page (from 1) of the entries that the condition finds, by their time.
        /// </summary>
        public static List<SignLogDto> GetSignLogByCondition(int pageNum, int pageSize, string condition, List<string> outputFields, List<object> sortParams, out long totalCount)
        {
            return LogSearch.Search<SignLogDto>("signlog", "signInTime", pageNum, pageSize, condition, sortParams, out totalCount);
        }
    }
}
