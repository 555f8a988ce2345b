/*
 * Answers client requests about user activity by reading posted form values, asking the
 * organization service for data, and writing the outcome into the shared result dictionary. The
 * activity handler returns sampled aggregates for a date range. The online-users handler returns
 * the service's list reduced to one entry per account and login type.
 */
using MelvoZa.Package.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.Document;
using CsQuery.ExtensionMethods;
using MelvoZa.Dto;
using MelvoZa.Data;

namespace MelvoZa.Website.WebControls
{
    public class ActionUserManager : RichClientControl
    {
        public void FindActUserAggereate(System.Collections.Generic.Dictionary<string, object> result)
        {
            // Both dates default to today at midnight, because the round trip through
            // ToShortDateString and DateTime.Parse drops the time of day; type defaults to 1 when
            // the form omits it.
            DateTime begin = PageHelper.GetFormValue("begTime", DateTime.Parse(DateTime.Now.ToShortDateString()));
            DateTime end = PageHelper.GetFormValue("endTime", DateTime.Parse(DateTime.Now.ToShortDateString()));
            AggereateType type = (AggereateType)PageHelper.GetFormValue("type", 1);
            IList<SamplingInfo> samplingInfos = null;
            WebsiteUtility.Instance.OrgnizationManagement.FindActUsersAggereate(begin, end, type, out samplingInfos);
            // The result code is set to 0 whatever the service call produced, so callers can rely
            // only on actAgg.
            result["result"] = 0;
            result["actAgg"] = samplingInfos;
        }

        public void FindLoginReport(System.Collections.Generic.Dictionary<string, object> result)
        {
        }

        public void GetOnlineUsers(System.Collections.Generic.Dictionary<string, object> result)
        {
            IList<OnlineUserInfo> onlineUsers;
            WebsiteUtility.Instance.OrgnizationManagement.GetOnlineUsers(out onlineUsers);
            var reversedLoginTimeItems = onlineUsers.OrderByDescending(x => x.LoginTime);
            // "result" holds, for each account and login type pair, the entry with the latest
            // login time, ordered newest first. GroupBy keeps source order and First takes the
            // first of each group, which here is the latest because the input is already sorted
            // descending. "onlineUsers" keeps the first entry of each pair in the service's own
            // order instead.
            result["result"] =  reversedLoginTimeItems.GroupBy(x => new { x.NameAccount, x.LoginType }).Select(g => g.First()).ToList();
            result["onlineUsers"] = onlineUsers.GroupBy(x => new { x.NameAccount, x.LoginType }).Select(g => g.First()).ToList();
        }
    }
}
