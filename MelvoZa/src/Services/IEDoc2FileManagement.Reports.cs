using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int FindFileOperatTypeAggereate(DateTime beginTime, DateTime endTime, int[] optTypes, out IList<OperateCountInfo> counts);
    }
}
