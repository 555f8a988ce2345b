using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Log;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The counts of automatic sign-ins.
    /// </summary>
    public class AutomaticStatisticsLoginService : EDoc2ServiceBase, IAutomaticStatisticsLoginService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public AutomaticStatisticsLoginService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        /// <summary>
        /// The sign-in report: for each user of the departments (and those below them; all users when none is
        /// given) and each period of the type's length from BeginDateTime to EndDateTime, whether the user signed
        /// in, counted from the sign-in log and kept (a period counted as not signed in is counted again); the
        /// rows of the status asked, by period.
        /// </summary>
        public List<LoginStatisticsInfo> ExportAutomaticStatisticsLogin(SelectContext context)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            string[] departmentIds = context.DepartmentId != null && context.DepartmentId.Length > 0 ? context.DepartmentId : new[] { OrgServiceMgr.DepartmentService.GetTopDepartment().ID };
            Dictionary<string, string> accounts = departmentIds.SelectMany(d => OrgServiceMgr.UserService.GetUsersInDepartment(d, true))
                .GroupBy(u => u.ID).ToDictionary(g => g.Key, g => g.First().Account);
            int type = (int)context.Type;
            int success = (int)LogLoginResult.Success;
            DateTime last = OrgnizationManagement.NextPeriod(context.EndDateTime, context.Type);
            List<LogLoginDataEntity> signIns = providers.LogLoginDataProvider.Query(l => l.LoginResult == success && l.LoginTime >= context.BeginDateTime && l.LoginTime < last).ToList();
            var rows = new List<LoginStatisticsModel>();
            for (DateTime start = context.BeginDateTime; start <= context.EndDateTime; start = OrgnizationManagement.NextPeriod(start, context.Type))
            {
                DateTime next = OrgnizationManagement.NextPeriod(start, context.Type);
                Dictionary<string, LoginStatisticsModel> counted = providers.LoginStatisticsDataProvider.Query(r => r.Type == type && r.CreateTime == start)
                    .GroupBy(r => r.UserId).ToDictionary(g => g.Key, g => g.First());
                foreach (KeyValuePair<string, string> user in accounts)
                {
                    if (!counted.TryGetValue(user.Key, out LoginStatisticsModel row))
                    {
                        row = new LoginStatisticsModel { UserId = user.Key, Type = type, CreateTime = start, LoginStatus = (int)LoginStatus.NotLoggedIn };
                        providers.LoginStatisticsDataProvider.Insert(row);
                    }
                    LogLoginDataEntity first = signIns.Where(l => l.UserLoginName == user.Value && l.LoginTime >= start && l.LoginTime < next).OrderBy(l => l.LoginTime).FirstOrDefault();
                    if (row.LoginStatus == (int)LoginStatus.NotLoggedIn && first != null)
                    {
                        row.LoginStatus = (int)LoginStatus.LoggedIn;
                        row.LoginDateTime = first.LoginTime;
                        providers.LoginStatisticsDataProvider.Update(row);
                    }
                    rows.Add(row);
                }
            }
            IEnumerable<LoginStatisticsModel> found = rows.Where(r => r.LoginStatus == (int)context.isTrue);
            return (context.Asc ? found.OrderBy(r => r.CreateTime) : found.OrderByDescending(r => r.CreateTime)).Select(Map).ToList();
        }

        public LoginStatisticsInfo GetLoginstatisticsInfo(int id)
        {
            return Map(OrgServiceMgr.DataProviderManager.LoginStatisticsDataProvider.SelectByPrimaryKeys(id));
        }

        private static LoginStatisticsInfo Map(LoginStatisticsModel model)
        {
            return model == null ? null : new LoginStatisticsInfo
            {
                id = model.Id,
                userid = model.UserId,
                loginStatus = model.LoginStatus,
                createTime = model.CreateTime,
                loginDateTime = model.LoginDateTime
            };
        }
    }
}
