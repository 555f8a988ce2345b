/*
 * Answers a paged query of operation log entries. It reads the page and filter fields from the
 * posted form and resolves the current user's id. It then asks log management for one page of
 * entries and turns each entry into a dictionary. The result holds the list, the status code, the
 * page count and the total count. Getting the user id must succeed first; otherwise only the error
 * code is returned.
 */
using MelvoZa.Log;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    public class MyLogOptQueryManager : RichClientControl
    {
        /// <summary>
        /// 分页获取操作日志
        /// </summary>
        protected void LoadLogOperationByCondition(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;
            // int.Parse throws when pageNum or pageSize is missing or not numeric, and nothing
            // here catches it.
            int page = int.Parse(Context.Request.Form["pageNum"]);
            int pageSize = int.Parse(Context.Request.Form["pageSize"]);
            // pageCount and totalCount are filled by reference in the query. optId, destId,
            // sourceId and optResult stay -1 because the form does not supply them.
            int pageCount = -1;
            int totalCount = -1;
            int optId = -1;
            string destName = (string)Context.Request.Form["destName"];
            int destId = -1;
            int sourceId = -1;
            string sourceName = (string)Context.Request.Form["sourceName"];
            int optResult = -1;
            string optSourceParentName = (string)Context.Request.Form["optSourceParentName"];
            string optTimeStart = (string)Context.Request.Form["optTimeStart"];
            DateTime optStart;
            if (string.IsNullOrEmpty(optTimeStart))
            {
                // An empty start time becomes DateTime.MinValue (0001-01-01 00:00:00), and the
                // same happens for the end time below.
                optStart = new DateTime();
            }
            else
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // unparseable text.
                optStart = Convert.ToDateTime(optTimeStart);
            }
            string optTimeEnd = (string)Context.Request.Form["optTimeEnd"];
            DateTime optEnd;
            if (string.IsNullOrEmpty(optTimeEnd))
            {
                optEnd = new DateTime();
            }
            else
            {
                optEnd = Convert.ToDateTime(optTimeEnd);
            }
            string optType = (string)Context.Request.Form["optType"];
            // Only an empty string becomes "-1"; a missing field stays null, because null is not
            // equal to "".
            if (optType == "") { optType = "-1"; }
            int userId;
            int ret;
            ret = WebsiteUtility.Instance.LogManagement.GetCurUserId(WebsiteUtility.CurrentUserToken, out userId);
            // On failure this returns early, so the list, pageCount and totalCount keys are never
            // set.
            if (ret != 0)
            {
                result["result"] = ret;
                return;
            }
            string optContent = "";
            List<ILogOperation> logOperations = null;
            ret = WebsiteUtility.Instance.LogManagement.GetLogOperationByCondition(token, page, pageSize, ref pageCount, ref totalCount, optId, destName, destId, sourceId, sourceName, optResult, optSourceParentName,optStart, optEnd, optType, userId, optContent, ref logOperations
        );
            List<Dictionary<string, object>> logOperationList = new List<Dictionary<string,object>>();
            // logOperations is read only when the query returns 0.
            if (ret == 0)
            {
                foreach (var item in logOperations)
                {
                    logOperationList.Add(GetLogOperationDic(item));
                }
            }
            // On a failed query the list is empty, and pageCount and totalCount are whatever the
            // query left, starting from -1.
            result["logOpteration"] = logOperationList;
            result["result"] = ret;
            result["pageCount"] = pageCount;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// Copies thirteen entry properties into a dictionary under the same names; a null entry
        /// yields null, which is added to the list as a null element.
        /// </summary>
        private Dictionary<string, object> GetLogOperationDic(ILogOperation logOperation)
        {
            Dictionary<string, object> result = null;
            if (logOperation != null)
            {
                result = new Dictionary<string, object>();
                result["OptContent"] = logOperation.OptContent;
                result["OptDestId"] = logOperation.OptDestId;
                result["OptDestName"] = logOperation.OptDestName;
                result["OptId"] = logOperation.OptId;
                result["OptResult"] = logOperation.OptResult;
                result["OptSourceId"] = logOperation.OptSourceId;
                result["OptSourceName"] = logOperation.OptSourceName;
                result["OptSourceParentId"] = logOperation.OptSourceParentId;
                result["OptSourceParentName"] = logOperation.OptSourceParentName;
                result["OptTime"] = logOperation.OptTime;
                result["OptType"] = logOperation.OptType;
                result["UserId"] = logOperation.UserId;
                result["UserRealName"] = logOperation.UserRealName;
            }
            return result;
        }
    }
}
