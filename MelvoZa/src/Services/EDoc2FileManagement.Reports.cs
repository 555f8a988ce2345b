using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// By day and operation type, from beginTime up to endTime: how many operations of the types the operation
        /// log holds, and by how many users.
        /// </summary>
        public int FindFileOperatTypeAggereate(DateTime beginTime, DateTime endTime, int[] optTypes, out IList<OperateCountInfo> counts)
        {
            counts = _instance.DataProviderManager.LogOperationDataProvider.Query(l => l.OptTime >= beginTime && l.OptTime < endTime && optTypes.Contains(l.OptType))
                .GroupBy(l => new { Date = l.OptTime.ToString("yyyy-MM-dd"), l.OptType })
                .OrderBy(g => g.Key.Date).ThenBy(g => g.Key.OptType)
                .Select(g => new OperateCountInfo { Date = g.Key.Date, OptType = g.Key.OptType, Count = g.Count(), UserCount = g.Select(l => l.UserId).Distinct().Count() })
                .ToList();
            return (int)EDocErrorCode.Success;
        }
    }
}
