/*
 * Request handlers on this control read paging and filter values from the current request, query
 * WebsiteUtility.Instance.LogManagement, and write the outcome into the caller's result
 * dictionary. The two login handlers turn each login record into a dictionary, swapping the stored
 * account for the user's display name when the org user service knows that account. Both login
 * handlers fill "list", "pageCount", "searchTotalCount" and "result". GetManagerOptLogs fills
 * "logs" and "searchTotalCount", puts the service status under "result", and sets "nResult" to
 * zero.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Log;
using MelvoZa.Dto.Org;
using MelvoZa.Website.Core.Utils;

namespace MelvoZa.Website.WebControls
{
    public partial class LogManager:RichClientControl
    {
        protected void LoadLogLoginNameList(Dictionary<string, object> result)
        {
            // Convert.ToInt32 turns a missing form value (null string) into 0 and throws
            // FormatException on non-numeric text, so both paging values must be sent as integers.
            int PageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int PageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);

            int PageCount, SearchCount;
            List<ILogLogin> Lists = new List<ILogLogin>();

            // The returned status is passed to the client unchanged under "result", and the two
            // out counts fill "pageCount" and "searchTotalCount".
            int status = WebsiteUtility.Instance.LogManagement.GetAllLoginList(PageNum, PageSize, out PageCount, out SearchCount, out Lists);

            List<Dictionary<string, object>> list = new List<Dictionary<string,object>>();
            foreach (ILogLogin i in Lists)
            {

                list.Add(GetAllUserLoginInfoDict(i));
            }

            result["list"] = list;
            result["pageCount"] = PageCount;
            result["searchTotalCount"] = SearchCount;
            result["result"] = status;
        }
        /// <summary>
        /// Copies five fields of the record and then makes one user-service lookup per record, so a
        /// page of N rows costs N account lookups.
        /// </summary>
        protected Dictionary<string, object> GetAllUserLoginInfoDict(ILogLogin loginInfo)
        {
            Dictionary<string, object> info = new Dictionary<string, object>();
            info["instanceId"] = loginInfo.InstanceId;
            info["loginId"] = loginInfo.LoginId;
            info["loginIp"] = loginInfo.LoginIp;
            info["loginResult"] = loginInfo.LoginResult;
            info["loginTime"] = loginInfo.LoginTime;

            // When no user matches the account, the raw login name is kept, so "userLoginName"
            // holds either a display name or an account string.
            UserInfo user = OrgServiceFactory.UserService.GetUserByAccount(loginInfo.UserLoginName);
            if (user != null)
            {
                info["userLoginName"] = user.Name;
            }
            else
            {
                info["userLoginName"] = loginInfo.UserLoginName;
            }

            return info;
        }
        /// <summary>
        /// 登录查询
        /// </summary>
        /// <param name="result"></param>
        protected void LogLoginQuery(Dictionary<string, object> result)
        {
            // The "str" field must carry at least four ';'-separated parts, as in
            // "name;start;end;n": login name, start date, end date and an integer brief-entry
            // flag. Fewer parts throw IndexOutOfRangeException, and a non-numeric fourth part
            // throws FormatException.
            string[] strs = ((string)Context.Request.Form["str"]).Split(';');
            string LoginName = strs[0];
            string SDate = strs[1];
            string EDate = strs[2];
            int BriefEntry = Convert.ToInt32(strs[3]);
            DateTime StartDate,EndDate;
            int PageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int PageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            int totalCount, SearchCount;
            List<ILogLogin> LogLoginList ;
            if (!string.IsNullOrEmpty(SDate))
            {
                StartDate = DateTime.Parse(SDate);
            }
            else
            {
                // An empty start date becomes today minus 50 years, which in practice removes the
                // lower bound.
                StartDate = DateTime.Now.Date.AddYears(-50); ;
            }
            if (!string.IsNullOrEmpty(EDate))
            {
                // A parsed end date is midnight of that day, so adding one day moves the bound to
                // the next midnight and lets records from the whole end day fall before it.
                EndDate = DateTime.Parse(EDate).AddDays(1);
            }
            else
            {
                // With no end date, the bound is the start of tomorrow, which covers everything
                // logged today.
                EndDate = DateTime.Now.Date.AddDays(1);
            }

           // The login-name filter, date range, brief-entry flag and paging go to the service; its
           // first out value is reported below as "pageCount".
           int status =  WebsiteUtility.Instance.LogManagement.LogSearch(LoginName, StartDate, EndDate, BriefEntry, PageNum, PageSize, out totalCount, out SearchCount, out LogLoginList);

            List<Dictionary<string, object>> lists = new List<Dictionary<string, object>>();
            foreach (ILogLogin ILogLogin in LogLoginList)
            {
                lists.Add(GetLogLoginDic(ILogLogin));
            }

            result["list"] = lists;
            result["pageCount"] = totalCount;
            result["searchTotalCount"] = SearchCount;
            result["result"] = status;

        }

        /// <summary>
        /// Builds the same shape as GetAllUserLoginInfoDict, including the per-record account
        /// lookup and its fallback to the raw login name.
        /// </summary>
        protected Dictionary<string, object> GetLogLoginDic(ILogLogin LogLoginList)
        {
            Dictionary<string, object> info = new Dictionary<string, object>();
            info["instanceId"] = LogLoginList.InstanceId;
            info["loginId"] = LogLoginList.LoginId;
            info["loginIp"] = LogLoginList.LoginIp;
            info["loginResult"] = LogLoginList.LoginResult;
            info["loginTime"] = LogLoginList.LoginTime;

            UserInfo user = OrgServiceFactory.UserService.GetUserByAccount(LogLoginList.UserLoginName);
            if (user != null)
            {
                info["userLoginName"] = user.Name;
            }
            else
            {
                info["userLoginName"] = LogLoginList.UserLoginName;
            }

        

            return info;
        }


        /// <summary>
        /// 查询管理日志
        /// </summary>
        /// <param name="result"></param>
        public void GetManagerOptLogs(Dictionary<string, object> result)
        {
            string strModuel = RequestExtend.Get(Context.Request, "moduleName");
            string strUserRealName = RequestExtend.Get(Context.Request, "User_RealName");
            string strOptBeginTime = RequestExtend.Get(Context.Request, "optTimeStart");
            string strOptEndTime = RequestExtend.Get(Context.Request, "optTimeEnd");
            // The third argument supplies a string when the parameter is absent: page 1, and a
            // size large enough to return most result sets in one page.
            string strPageNum = RequestExtend.Get(Context.Request, "pageNum", "1");
            string strPageSize = RequestExtend.Get(Context.Request, "pageSize", "10000");


            int nPageNum;
            // Text that is present but not an integer still falls back to page 1.
            if (!int.TryParse(strPageNum, out nPageNum))
            {
                nPageNum = 1;
            }

            int nPageSize;
            if (!int.TryParse(strPageSize, out nPageSize))
            {
                // An unparsable page size becomes 10, not the 10000 string fallback used above.
                nPageSize = 10;
            }

            DateTime BeginTime;
            if (!DateTime.TryParse(strOptBeginTime, out BeginTime))
            {
                // A missing or unparsable start time becomes 24 hours ago. When both times are
                // absent, the search covers the last day, up to now.
                BeginTime = DateTime.Now.AddDays(-1);
            }

            DateTime EndTime;
            if (!DateTime.TryParse(strOptEndTime, out EndTime))
            {
                EndTime = DateTime.Now;
            }

            // Only an exact empty string skips the user filter. The two branches differ only in
            // setting User_RealName.
            if (strUserRealName == "")
            {
                LogManagerOptDecSearchInfo adminSearchInfo = new LogManagerOptDecSearchInfo();
                adminSearchInfo.Moduel_Name = strModuel;
                adminSearchInfo.Opt_BeginTime = BeginTime;
                adminSearchInfo.Opt_EndTime = EndTime;
                adminSearchInfo.PageNum = nPageNum;
                adminSearchInfo.PageSize = nPageSize;
                // SortDesc asks the service for the newest operations first.
                adminSearchInfo.SortDesc = true;

                int searchTotalCount;
                IList<LogManagerOptDesc> logs;
                int nResult = WebsiteUtility.Instance.LogManagement.GetManagerOptLogs(adminSearchInfo, out searchTotalCount, out logs);

                // The service's log objects go out as they are, not turned into dictionaries as
                // the login records are.
                result["logs"] = logs;
                result["searchTotalCount"] = searchTotalCount;
                result["result"] = nResult;
                // "nResult" is set to 0 whatever the service returned. The real status is stored
                // under "result".
                result["nResult"] = 0;
            }
            else
            {
                LogManagerOptDecSearchInfo adminSearchInfo = new LogManagerOptDecSearchInfo();
                adminSearchInfo.Moduel_Name = strModuel;
                adminSearchInfo.Opt_BeginTime = BeginTime;
                adminSearchInfo.Opt_EndTime = EndTime;
                adminSearchInfo.PageNum = nPageNum;
                adminSearchInfo.PageSize = nPageSize;
                adminSearchInfo.SortDesc = true;
                adminSearchInfo.User_RealName = strUserRealName;

                int searchTotalCount;
                IList<LogManagerOptDesc> logs;
                int nResult = WebsiteUtility.Instance.LogManagement.GetManagerOptLogs(adminSearchInfo, out searchTotalCount, out logs);

                result["logs"] = logs;
                result["searchTotalCount"] = searchTotalCount;
                result["result"] = nResult;
                result["nResult"] = 0;
            }
            
        }
    }
}
