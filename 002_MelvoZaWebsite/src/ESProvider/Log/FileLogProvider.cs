using System;

namespace MelvoZa.ESProvider.Log
{
    /// <summary>
    /// Reads the file operation log kept in the search index.
    /// </summary>
    public static class FileLogProvider
    {
        /// <summary>
        /// Counts the log entries that match the query.
        /// </summary>
        public static int GetCountByCondition(string condition, out long count)
        {
            throw new NotImplementedException();
        }
    }
}
