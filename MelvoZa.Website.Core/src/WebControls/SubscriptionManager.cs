/*
 * Serves folder subscription requests: listing a folder's subscribers, subscribing, listing the
 * current user's or all subscriptions, searching them by folder name, and cancelling. Subscribing
 * is a two-step call that first creates a subscription through AddFolderSubscription and then
 * attaches a member with the returned subId. The listing handlers page through subscriptions from
 * DocumentManagement, look up each subscription's folder one at a time with GetFolderById, and
 * flatten every entry into a dictionary keyed by client field names. Results go into the passed
 * dictionary, with the service state under "result".
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using MelvoZa;
using MelvoZa.Document;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using System.Data.Common;
using MelvoZa.Dto.Org;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    public class SubscriptionManager : RichClientControl
    {
        /// <summary>
        /// Fixed user id; GetSubscriptionMemberList uses the id taken from the current token
        /// instead.
        /// </summary>
        public int currUserId = 1;

        /// <summary>
        /// 获取订阅文件夹成员列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetSubscriptionMemberList(Dictionary<string, object> result)
        {
            string folderId = (string)Context.Request.Form["folderId"];
            // int.Parse throws when folderId is missing or not a whole number, so the request
            // fails before any service call.
            result["folderSubscriptionMember"] = GetSubscriptionMemberList(int.Parse(folderId), OrgServiceFactory.UserService.GetCurrentUserIdentityId(WebsiteUtility.CurrentUserToken));
        }

        /// <summary>
        /// The currUserId parameter hides the field of the same name. The member list is filled
        /// through the out argument and returned without checking the service state.
        /// </summary>
        private List<MelvoZa.Document.IEDoc2FolderSubscriptionMember> GetSubscriptionMemberList(int folderId, int currUserId)
        {
            List<MelvoZa.Document.IEDoc2FolderSubscriptionMember> tempResult;

            WebsiteUtility.Instance.DocumentManagement.GetSubscriptionMemberList(folderId, currUserId, out tempResult);

            return tempResult;
        }


        /// <summary>
        /// 设置订阅文件夹
        /// </summary>
        /// <param name="result"></param>
        public void UpdateFolderSubcMember(Dictionary<string, object> result)
        {
            int subcType = 1;    //订阅属性为1订阅本文件夹
            string state = (string)Context.Request.Form["AddFolderSubsc_hidFolderSubcState"];
            string selectFolderId = (string)Context.Request.Form["selectFolderId"];
            string operatorId = (string)Context.Request.Form["AddFolderSubc_txtOperatorId"];
            string operatorType = (string)Context.Request.Form["AddFolderSubc_txtOperatorType"]; //添加订阅者类型
            string operateType = (string)Context.Request.Form["AddFolderSubc_divSubcOperateType"];
            string allowSubscription = (string)Context.Request.Form["AddFolderSubscMemer_cbAllowSubscription"];//允许订阅
            string recursive = (string)Context.Request.Form["AddFolderSubsc_cbRecursive"];
            string subscriptionWay_Email = (string)Context.Request.Form["AddFolderSubsc_cbEmail"];
            string subscriptionWay_SMS = (string)Context.Request.Form["AddFolderSubsc_cbSMS"];

            // TryParse leaves 0 in OperatorType, OperatorId and folderId when a field is missing
            // or not numeric, and that 0 is then passed on to the service.
            int OperatorType;
            int.TryParse(operatorType, out OperatorType);
            string OperateType = operateType;
            int OperatorId;
            int.TryParse(operatorId, out OperatorId);

            int folderId;
            int.TryParse(selectFolderId, out folderId);
            int subscriptionWay = 0;          //订阅方式，0，阅读器；1，Email；2，SMS；
            // Only the exact lower-case text "true" counts here. Email adds 1 and SMS adds 2, so
            // both checked gives 3 and neither gives 0.
            if (subscriptionWay_Email == "true")
            {
                subscriptionWay++;
            }
            if (subscriptionWay_SMS == "true")
            {
                subscriptionWay = subscriptionWay + 2;
            }
            bool subRecursive = false;
            // bool.TryParse accepts true or false in any letter case and yields false for anything
            // else, so an absent box means non-recursive.
            bool.TryParse(recursive, out subRecursive);
            bool SubscriberType;
            bool.TryParse(allowSubscription, out SubscriberType);
            // SubscriberType is the opposite of the posted allow flag: "true" gives false, while
            // "false", a missing value or an unparsable value gives true.
            if (true == SubscriberType)
            {
                SubscriberType = false;
            }
            else
            {
                SubscriberType = true;
            }

            int subId;
            // Step one creates the subscription and returns its subId, which step two needs. If
            // this step fails, the method stops and no member is added.
            int tempState = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscription(WebsiteUtility.CurrentUserToken, subcType, folderId, subscriptionWay, subRecursive, out subId);
            // The posted state text is echoed back on every path from here, success or failure.
            result["state"] = state;
            if (tempState != (int)WebsiteState.Successful)
            {
                result["result"] = tempState;
                return;
            }

            tempState = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscriptionMember(WebsiteUtility.CurrentUserToken, folderId, subId, OperatorId, subcType, OperatorType, OperateType, SubscriberType);
            if (tempState != (int)WebsiteState.Successful)
            {
                result["result"] = tempState;
                return;
            }

            // Success is reported as the literal 0, while failures report the service's own state.
            result["result"] = 0;

        }


        /// <summary>
        /// 查看订阅中心-我订阅的文件夹
        /// </summary>
        /// <param name="result"></param>
        protected void GetFolderSubscriptionByUserId(Dictionary<string, object> result)
        {
            // folderId, pageNum and pageSize go straight into the paged query; the user id comes
            // from the token.
            int folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
            int tempCurrUserId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(WebsiteUtility.CurrentUserToken);

            List<IEDoc2FolderSubscription> tempResult;
            int totalCount;
            var tempState = WebsiteUtility.Instance.DocumentManagement.GetFolderSubscriptionByUserId(WebsiteUtility.CurrentUserToken, pageNum, pageSize, tempCurrUserId, folderId, out totalCount, out tempResult);
            List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
            // Each subscription triggers one folder lookup, so a page of n entries makes n extra
            // calls to GetFolderById.
            foreach (var item in tempResult)
            {
                Dictionary<string, object> list = new Dictionary<string, object>();
                list["subId"] = item.SubId;
                list["folderId"] = item.FolderId;
                IEDoc2Folder tempModel;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, item.FolderId, out tempModel);

                if (tempModel != null)
                {
                    // The folder with id 1 is shown under the name from GetCompanyName. Replacing
                    // the whole stored name within itself amounts to showing that company name.
                    if (tempModel.FolderId == 1)
                    {
                        list["folderName"] = tempModel.FolderName.Replace(tempModel.FolderName, WebsiteUtility.GetCompanyName());
                    }
                    else
                    {
                        list["folderName"] = tempModel.FolderName;
                    }
                    string folderNamePath;
                    // The folder path is passed to GetFolderNamePath, and its output is sent as
                    // folderNamePath beside the raw folderPath.
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(tempModel.FolderPath, out  folderNamePath);
                    list["folderNamePath"] = folderNamePath;
                    list["folderPath"] = tempModel.FolderPath;
                }
                else
                {
                    // A missing folder still yields an entry with empty name and path strings; the
                    // creator, editor and time keys below are then left out.
                    list["folderName"] = "";
                    list["folderNamePath"] = "";
                    list["folderPath"] = "";

                }
                list["subNotifyType"] = item.SubNotifyType;
                list["subRecursive"] = item.SubRecursive;
                if (tempModel != null)
                {
                    list["folderCreator"] = tempModel.FolderCreateOperatorName;
                    list["folderEditor"] = tempModel.FolderModifyOperatorName;

                    // An empty editor name falls back to the creator, so a folder with no recorded
                    // editor shows its creator as editor.
                    if (object.Equals(list["folderEditor"], ""))
                    {
                        list["folderEditor"] = list["folderCreator"];
                    }

                    DateTime folderEditTime = tempModel.FolderModifyTime;
                    DateTime folderCreateTime = tempModel.FolderCreateTime;
                    // DateTime.MinValue.Date equals DateTime.MinValue, which here stands for no
                    // modification time, so the create time is shown instead. ToShortDateString
                    // formats the date with the current culture.
                    if (folderEditTime == DateTime.MinValue.Date)
                    {
                        folderEditTime = folderCreateTime;
                    }
                    list["folderEditTime"] = folderEditTime.ToShortDateString();
                }


                list2.Add(list);
            }
            result["result"] = tempState;
            result["totalCount"] = totalCount;
            result["listFolderSubscription"] = list2;
        }


        /// <summary>
        /// 获取所有订阅
        /// </summary>
        /// <param name="result"></param>
        protected void GetAllFolderSubscription(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);

            List<IEDoc2FolderSubscription> tempResult;
            int totalCount;
            int tempState = WebsiteUtility.Instance.DocumentManagement.GetAllFolderSubscription(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out tempResult);
            List<Dictionary<string, object>> listFolderSubscription = new List<Dictionary<string, object>>();
            Dictionary<string, object> list;

            // User names for the whole page are fetched in one GetBasicInfos call keyed by UserId
            // instead of one call per subscription. Users not found in it get an empty
            // subCreateUser.
            var basicInfos = OrgServiceFactory.UserService.GetBasicInfos(tempResult.Select(x => x.UserId).ToList());

            foreach (var item in tempResult)
            {
                list = new Dictionary<string, object>();
                list["subId"] = item.SubId;
                list["folderId"] = item.FolderId;
                list["UserId"] = item.UserId;
                // These times come from the subscription first, but they are replaced by
                // DateTime.Now further down when the folder or its members cannot be found.
                list["subCreateTime"] = item.SubCreateTime;
                list["subModifyTime"] = item.SubModifyTime;

                if (basicInfos.TryGetValue(item.UserId, out BasicInfo info))
                {
                    list["subCreateUser"] = info.Name;
                }
                else
                {
                    list["subCreateUser"] = string.Empty;
                }

                IEDoc2Folder tempModel;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, item.FolderId, out tempModel);

                if (tempModel != null)
                {
                    if (tempModel.FolderId == 1)
                    {
                        list["folderName"] = tempModel.FolderName.Replace(tempModel.FolderName, WebsiteUtility.GetCompanyName());
                    }
                    else
                    {
                        list["folderName"] = tempModel.FolderName;
                    }
                    string folderNamePath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(tempModel.FolderPath, out  folderNamePath);
                    list["folderNamePath"] = folderNamePath;
                    list["ParentFolderId"] = tempModel.ParentFolderId;
                    List<IEDoc2FolderSubscriptionMember> list2;
                    // Only the first member of the subscription supplies operator and operation
                    // data. A nonzero state or an empty member list takes the else branch, which
                    // leaves OperationTypes out.
                    if (WebsiteUtility.Instance.DocumentManagement.GetSubscriptionMemberListBySubId(item.SubId, out list2) == 0 && list2.Count != 0)
                    {
                        list["OperationTypes"] = list2[0].OperationTypes;
                        list["subCreateOperatorId"] = list2[0].OperatorId;
                        list["subCreateOperatorType"] = list2[0].OperatorType;
                        list["subCreateOperator"] = list2[0].OperatorName;
                        list["subModifyOperator"] = list2[0].ModifyOperatorName;
                    }
                    else
                    {
                        list["subCreateOperatorId"] = string.Empty;
                        list["subCreateOperatorType"] = string.Empty;
                        list["subCreateOperator"] = string.Empty;
                        list["subModifyOperator"] = string.Empty;
                        list["subCreateTime"] = DateTime.Now;
                        list["subModifyTime"] = DateTime.Now;
                    }
                }
                else
                {
                    // With no folder, every folder and operator field is blanked and both times
                    // are set to DateTime.Now.
                    list["folderName"] = string.Empty;
                    list["folderNamePath"] = string.Empty;
                    list["ParentFolderId"] = string.Empty;
                    list["subCreateOperatorId"] = string.Empty;
                    list["subCreateOperatorType"] = string.Empty;
                    list["subCreateOperator"] = string.Empty;
                    list["subModifyOperator"] = string.Empty;
                    list["subCreateTime"] = DateTime.Now;
                    list["subModifyTime"] = DateTime.Now;
                }
                list["subNotifyType"] = item.SubNotifyType;
                list["subRecursive"] = item.SubRecursive;
                listFolderSubscription.Add(list);
            }
            result["result"] = tempState;
            result["totalCount"] = totalCount;
            result["listFolderSubscription"] = listFolderSubscription;
        }

        /// <summary>
        /// 获取所有订阅by文件夹名称
        /// </summary>
        /// <param name="result"></param>
        protected void GetAllFolderSubscriptionByQuery(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
            string folderName = (string)Context.Request.Form["folderName"];
            string userId = (string)Context.Request.Form["userId"];

            List<MelvoZa.Document.EDoc2FolderInfo> resultList;
            // Finds the folders whose names match folderName; a failed search returns its state
            // and sends no list.
            int tempState = WebsiteUtility.Instance.DocumentManagement.GetFolderListBySub(WebsiteUtility.CurrentUserToken, folderName, out resultList);
            if (tempState != (int)WebsiteState.Successful)
            {
                result["result"] = tempState;
                return;
            }
            string strFolderId = string.Empty;
            // Joins the folder ids with commas and no trailing comma: ids 5, 8 and 12 give
            // "5,8,12", and an empty list leaves the string empty.
            for (int i = 0; i < resultList.Count; i++)
            {
                if (i == (resultList.Count - 1))
                {
                    strFolderId = strFolderId + resultList[i].Id.ToString();
                }
                else
                {
                    strFolderId = strFolderId + resultList[i].Id.ToString() + ",";
                }

            }
            List<IEDoc2FolderSubscription> result2;
            int totalCount;
            // The joined ids and the posted userId text filter the paged subscription query.
            tempState = WebsiteUtility.Instance.DocumentManagement.GetAllFolderSubscriptionByQuery(strFolderId, userId, pageNum, pageSize, out totalCount, out result2);
            List<Dictionary<string, object>> listFolderSubscription = new List<Dictionary<string, object>>();
            Dictionary<string, object> list;

            var basicInfos = OrgServiceFactory.UserService.GetBasicInfos(result2.Select(x => x.UserId).ToList());

            foreach (var item in result2)
            {
                list = new Dictionary<string, object>();
                list["subId"] = item.SubId;
                list["folderId"] = item.FolderId;
                list["UserId"] = item.UserId;
                list["subCreateTime"] = item.SubCreateTime;
                list["subModifyTime"] = item.SubModifyTime;

                if (basicInfos.TryGetValue(item.UserId, out BasicInfo info))
                {
                    list["subCreateUser"] = info.Name;
                }
                else
                {
                    list["subCreateUser"] = string.Empty;
                }

                IEDoc2Folder tempModel;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, item.FolderId, out tempModel);

                // Here a found folder sets only folderName. folderNamePath and ParentFolderId
                // appear only in the missing-folder branch, as empty strings.
                if (tempModel != null)
                {
                    if (tempModel.FolderId == 1)
                    {
                        list["folderName"] = tempModel.FolderName.Replace(tempModel.FolderName, WebsiteUtility.GetCompanyName());
                    }
                    else
                    {
                        list["folderName"] = tempModel.FolderName;
                    }
                }
                else
                {
                    list["folderName"] = string.Empty;
                    list["folderNamePath"] = string.Empty;
                    list["ParentFolderId"] = string.Empty;
                    list["subCreateOperator"] = string.Empty;
                    list["subModifyOperator"] = string.Empty;
                    list["subCreateTime"] = DateTime.Now;
                    list["subModifyTime"] = DateTime.Now;
                }
                list["subNotifyType"] = item.SubNotifyType;
                list["subRecursive"] = item.SubRecursive;
                listFolderSubscription.Add(list);
            }
            result["result"] = tempState;
            result["totalCount"] = totalCount;
            result["listFolderSubscription"] = listFolderSubscription;
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="result"></param>
        protected void RemoveSubscription(Dictionary<string, object> result)
        {
            string strSubscriptId = (string)Context.Request.Form["strSubscriptId"];
            // The posted ids are comma-separated. An empty entry, such as one left by a trailing
            // comma, makes Convert.ToInt32 throw and stops the loop after the earlier ids have
            // already been removed.
            string[] subscriptId = strSubscriptId.Split(',');
            foreach (var item in subscriptId)
            {
                var tempstrSubscriptId = Convert.ToInt32(item);
                // The member is removed first, and the subscription only when that succeeds. A
                // failed member removal leaves the subscription in place and is not reported.
                var tempState = WebsiteUtility.Instance.DocumentManagement.RemoveSubscriptionMember(WebsiteUtility.CurrentUserToken, tempstrSubscriptId);
                if (tempState == (int)WebsiteState.Successful)
                {
                    WebsiteUtility.Instance.DocumentManagement.RemoveSubscription(WebsiteUtility.CurrentUserToken, tempstrSubscriptId);
                }
            }
            // The result is 0 whatever the individual removals returned.
            result["result"] = 0;
        }
    }
}
