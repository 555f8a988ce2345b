using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Package.ElasticSearch;

namespace MelvoZa.ESProvider.Log
{
    /// <summary>
    /// The search of a log index of the search server, newest or oldest first by its time field.
    /// </summary>
    internal static class LogSearch
    {
        /// <summary>
        /// A page (from 1) of the entries that the condition (Lucene syntax) finds, in the order ("asc" or "desc")
        /// of the first sort parameter's "order" (descending when none is given).
        /// </summary>
        public static List<T> Search<T>(string index, string timeField, int pageNum, int pageSize, string condition, List<object> sortParams, out long totalCount) where T : class
        {
            object first = sortParams?.FirstOrDefault();
            string order = first?.GetType().GetProperty("order")?.GetValue(first)?.ToString() ?? "desc";
            return ESClientProvider.GetESSearchClient().SearchByQueryString<T>(index, condition, Math.Max(pageNum - 1, 0) * pageSize, pageSize, out totalCount, timeField, order == "desc").ToList();
        }
    }
}
