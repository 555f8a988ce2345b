using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial interface IOrgnizationManagement
    {
        int FindClientTypeUsersAggereate(DateTime beginTime, DateTime endTime, int[] clientTypes, out IList<UserLoginCountInfo> counts);
    }
}
