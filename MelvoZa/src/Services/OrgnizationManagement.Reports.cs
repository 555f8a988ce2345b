using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Dto.Org;
using MelvoZa.Log;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// By day and client type, from beginTime up to endTime: how many users signed in from the client types
        /// given, and how many sign-ins succeeded.
        /// </summary>
        public int FindClientTypeUsersAggereate(DateTime beginTime, DateTime endTime, int[] clientTypes, out IList<UserLoginCountInfo> counts)
        {
            counts = _instance.DataProviderManager.LogLoginDataProvider.Query(l => l.LoginTime >= beginTime && l.LoginTime < endTime && l.LoginResult == (int)LogLoginResult.Success && clientTypes.Contains(l.ClientType))
                .GroupBy(l => new { Date = l.LoginTime.ToString("yyyy-MM-dd"), l.ClientType })
                .OrderBy(g => g.Key.Date).ThenBy(g => g.Key.ClientType)
                .Select(g => new UserLoginCountInfo { Date = g.Key.Date, ClientType = g.Key.ClientType, UserCount = g.Select(l => l.UserLoginName).Distinct().Count(), LoginCount = g.Count() })
                .ToList();
            return (int)EDocErrorCode.Success;
        }
    }
}
