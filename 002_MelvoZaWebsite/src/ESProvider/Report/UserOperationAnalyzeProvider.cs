using System;
using System.Collections.Generic;

namespace MelvoZa.ESProvider.Report
{
    /// <summary>
    /// The report of the operations each user made.
    /// </summary>
    public static class UserOperationAnalyzeProvider
    {
        public static Tuple<List<Dictionary<string, object>>, int> GetUserOperationAnalyzeByCondition(int pageNum, int pageSize, string sortField, bool sortDesc, int userId, int deptId, DateTime beginTime, DateTime endTime)
        {
            throw new NotImplementedException();
        }
    }
}
