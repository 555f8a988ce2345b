/*
 * Serves folder subscription requests for a rich client control. It reads posted form fields,
 * calls the document management service, and reports the outcome in a result dictionary supplied
 * by the caller. Read paths load a folder's subscription and flatten it and its member list into
 * string-keyed dictionaries through the shared conversion helpers. They store that under
 * "folderSubscription" next to a numeric "result" code. Save paths parse the form into a
 * dictionary, add the subscription to get a subscription id, add or update members against that
 * id, and then reload the subscription so the response shows the stored state. A second group does
 * the same for an administrator acting on the user named by the form's operatorId.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Dto.Common;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Entry points only add keys to the result dictionary the caller passes in; they never remove
    /// keys or clear it.
    /// </summary>
    public class FolderSubscriptionManager : RichClientControl
    {
        #region 获取当前文件夹的订阅信息
        /// <summary>
        /// 获取文件夹的订阅信息及订阅成员
        /// </summary>
        /// <param name="nFolderId"></param>
        /// <param name="dictFolderSubscription"></param>
        /// <returns></returns>
        private int GetFolderSubscriptionAndMember(int nFolderId, out Dictionary<string, object> dictFolderSubscription)
        {
            // Returns the service status code. dictFolderSubscription is null when no one is
            // logged in or when the subscription lookup fails or finds nothing. Otherwise it holds
            // the subscription fields, and "folderSubMembers" is added only if the member query
            // succeeds.
            int nResult = 0;
            UserInfo currentUserInfo = WebsiteUtility.CurrentUser;
            if (currentUserInfo == null)
            {
                dictFolderSubscription = null;
                return (int)ResultCode.NotLogIn;
            }
            // The current user's identity id is the second key of the member query below, so the
            // members returned are those tied to this identity for the folder.
            int nDeptId = currentUserInfo.IdentityId;

            Document.IEDoc2FolderSubscription folderSubscription;
            nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderSubscription(WebsiteUtility.CurrentUserToken,  nFolderId, out folderSubscription);
            if (nResult != 0 || folderSubscription == null)
            {
                dictFolderSubscription = null;
                return nResult;
            }
            // Built before the member query, so a failed member query still returns the
            // subscription fields together with that failure code; callers store the dictionary
            // whenever it is non-null.
            dictFolderSubscription = GetFolderSubscriptionDict(folderSubscription);
            List<Document.IEDoc2FolderSubscriptionMember> listSubMember;
            nResult = WebsiteUtility.Instance.DocumentManagement.GetSubscriptionMemberList(nFolderId, nDeptId, out listSubMember);
            if (nResult == 0)
            {
                // Converted members replace the raw service objects, so the result holds only
                // dictionaries and primitive values.
                dictFolderSubscription["folderSubMembers"] = GetFolderSubscriptionMemberDictList(listSubMember);
            }
            return nResult;
        }

        /// <summary>
        /// Web页面获取表单信息的方法的封装
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetSavingFolderSubscriptionAndMember()
        {
            // Returns null when folderId is missing or when no user id can be found (form value
            // absent and no logged-in user); numeric fields that fail to parse throw instead of
            // returning null.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            var form = Context.Request.Form;
            string strSubId = form["subId"];
            string strFolderId = form["folderId"];
            string strUserId = form["userId"];
            string tSubRecursive = form["subRecursive"];
            string strSubNotifyType = form["subNotifyType"];
            string strOperatorId = form["operatorId"];
            string strOperationTypes = form["operationTypes"];
            string strIsRefuse = form["isRefuse"];
            string strToken = WebsiteUtility.CurrentUserToken;
            int nResult = 0;
            //查找全员组ID
            string strEveryBodyName = 8.ToString();

            // GetEveryOneGroupId writes into nResult by reference, and that value replaces
            // whatever operatorId the form posted, so the member entry always uses the id returned
            // here.
            WebsiteUtility.Instance.OrgnizationManagement.GetEveryOneGroupId(strToken, ref nResult);
            strOperatorId = nResult.ToString();

            int subId;
            // A missing subId and the literal "-1" both map to -1.
            if (string.IsNullOrEmpty(strSubId) || strSubId == "-1")
            {
                subId = -1;
            }
            else
            {
                subId = int.Parse(strSubId);
            }
            dict["subId"] = subId;
            if (string.IsNullOrEmpty(strFolderId))
            {
                return null;
            }
            // int.Parse throws on a non-numeric folderId, unlike the TryParse used on the read
            // path.
            dict["folderId"] = int.Parse(strFolderId);
            // The form's userId takes priority; the logged-in user's identity id is used only when
            // the form value is absent.
            if (!string.IsNullOrEmpty(strUserId))
            {
                dict["userId"] = int.Parse(strUserId);
            }
            else
            {
                UserInfo userInfo = WebsiteUtility.CurrentUser;
                if (userInfo != null)
                {
                    dict["userId"] = userInfo.IdentityId;
                }
                else
                {
                    return null;
                }
            }
            // Any value other than a case-insensitive "true", including an absent one, gives
            // false; for example "True" gives true and "yes" gives false.
            if (string.IsNullOrEmpty(tSubRecursive) || tSubRecursive.ToLower() != "true")
            {
                dict["subRecursive"] = false;
            }
            else
            {
                dict["subRecursive"] = true;
            }
            // An absent notify type defaults to 0.
            if (string.IsNullOrEmpty(strSubNotifyType))
            {
                dict["subNotifyType"] = 0;
            }
            else
            {
                dict["subNotifyType"] = int.Parse(strSubNotifyType);
            }

            // With no operationTypes, listMember is null; the save methods check the same form
            // field before reading the list, so they never iterate the null.
            if (strEveryBodyName == "" || string.IsNullOrEmpty(strOperationTypes))
            {
                dict["listMember"] = null;
            }
            else
            {
                List<Dictionary<string, object>> listMember = new List<Dictionary<string, object>>();
                char[] cSemicolon = { ';' };
                // The four values are split on ';' and matched by index, and the loop count comes
                // from the operator type array. For example, operationTypes "a;b" gives two
                // entries, but only index 0 is read because the type array has one element. Each
                // of the other arrays therefore needs at least that many elements.
                string[] strOperatorType = strEveryBodyName.Split(cSemicolon);
                string[] strNId = strOperatorId.Split(cSemicolon);
                string[] strEveryOperation = strOperationTypes.Split(cSemicolon);
                string[] strEveryRefuse = strIsRefuse.Split(cSemicolon);
                for (int i = 0, count = strOperatorType.Length; i < count; i++)
                {
                    Dictionary<string, object> dictOperationMember = new Dictionary<string, object>();
                    dictOperationMember["subId"] = subId;
                    dictOperationMember["operatorType"] = int.Parse(strOperatorType[i]);
                    dictOperationMember["operatorId"] = int.Parse(strNId[i]);
                    dictOperationMember["operationTypes"] = strEveryOperation[i];
                    // bool.Parse accepts "true" or "false" in any letter case and throws on any
                    // other text.
                    dictOperationMember["isRefuse"] = bool.Parse(strEveryRefuse[i]);
                    listMember.Add(dictOperationMember);
                }
                dict["listMember"] = listMember;
            }
            return dict;
        }

        /// <summary>
        /// Copies the subscription's five scalar fields under the camel-case keys the client reads;
        /// the caller attaches the members separately.
        /// </summary>
        private Dictionary<string, object> GetFolderSubscriptionDict(Document.IEDoc2FolderSubscription folderSubscription)
        {
            Dictionary<string, object> dictFolderSubscription = new Dictionary<string, object>
            {
                ["subId"] = folderSubscription.SubId,
                ["folderId"] = folderSubscription.FolderId,
                ["userId"] = folderSubscription.UserId,
                ["subNotifyType"] = folderSubscription.SubNotifyType,
                ["subRecursive"] = folderSubscription.SubRecursive
            };
            return dictFolderSubscription;
        }

        /// <summary>
        /// Uses the same keys as the posted member entries, plus operatorName, which only the
        /// service supplies.
        /// </summary>
        private Dictionary<string, object> GetFolderSubscriptionMemberDict(Document.IEDoc2FolderSubscriptionMember folderSubMember)
        {
            Dictionary<string, object> dictSubMember = new Dictionary<string, object>
            {
                ["subId"] = folderSubMember.SubscriptionId,
                ["operatorType"] = folderSubMember.OperatorType,
                ["operatorId"] = folderSubMember.OperatorId,
                ["operatorName"] = folderSubMember.OperatorName,
                ["operationTypes"] = folderSubMember.OperationTypes,
                ["isRefuse"] = folderSubMember.IsRefuse
            };
            return dictSubMember;
        }

        /// <summary>
        /// Keeps the service's order; an empty input gives an empty list.
        /// </summary>
        private List<Dictionary<string, object>> GetFolderSubscriptionMemberDictList(List<Document.IEDoc2FolderSubscriptionMember> listFolderSubMember)
        {
            List<Dictionary<string, object>> listDictSubMember = new List<Dictionary<string, object>>();
            foreach (var folderSubMember in listFolderSubMember)
            {
                listDictSubMember.Add(GetFolderSubscriptionMemberDict(folderSubMember));
            }
            return listDictSubMember;
        }

        /// <summary>
        /// 获取当前文件夹订阅列表
        /// </summary>
        /// <param name="result"></param>
        public void GetFolderSubscription(Dictionary<string, object> result)
        {
            int nFolderId;
            // A missing or non-numeric folderId returns without setting any key, so the caller
            // gets back an unchanged result.
            if (!int.TryParse(Context.Request.Form["folderId"], out nFolderId))
            {
                return;
            }
            Dictionary<string, object> dictFolderSubscription;
            int nResult = GetFolderSubscriptionAndMember(nFolderId, out dictFolderSubscription);
            // The subscription is added only when found, but "result" is always set, so the caller
            // tells "no subscription" from failure by the code.
            if (dictFolderSubscription != null)
            {
                result["folderSubscription"] = dictFolderSubscription;
            }

            result["result"] = nResult;
        }

        /// <summary>
        /// 修改订阅信息
        /// </summary>
        /// <param name="result"></param>
        protected void SaveUpdateFolderSubscriptionAndMember(Dictionary<string, object> result)
        {
            // Null here means folderId or the user id was missing, which is reported as
            // InvalidParameters.
            Dictionary<string, object> infoSubscriptionMember = GetSavingFolderSubscriptionAndMember();
            if (infoSubscriptionMember == null)
            {
                result["result"] = (int)ResultCode.InvalidParameters;
                return;
            }
            //添加
            Dictionary<string, object> dictFolderSubscription;
            int nSubId;
            // The subscription is added first because every later call needs the subscription id
            // it returns; a nonzero code ends the method before any member is touched.
            int nResult = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscription(WebsiteUtility.CurrentUserToken,
                (int)infoSubscriptionMember["userId"],
                (int)infoSubscriptionMember["folderId"],
                (int)infoSubscriptionMember["subNotifyType"],
                (bool)infoSubscriptionMember["subRecursive"], out nSubId);
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }

            // No operationTypes on the form means no members, so the just-added subscription is
            // removed instead; saving with nothing selected clears the subscription.
            if (string.IsNullOrEmpty(Context.Request.Form["operationTypes"]))
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.RemoveSubscription(WebsiteUtility.CurrentUserToken, nSubId);
                result["result"] = nResult;
            }
            else
            {
                List<Dictionary<string, object>> listMember = (List<Dictionary<string, object>>)infoSubscriptionMember["listMember"];
                // Each entry is updated in turn, and nResult is overwritten on every pass. Only
                // the last member call's code is reported, and earlier failures do not stop the
                // loop.
                for (int i = 0, count = listMember.Count; i < count; i++)
                {
                    Dictionary<string, object> dictSubMember = listMember[i];
                    int operatorType = (int)dictSubMember["operatorType"];
                    int operatorId = (int)dictSubMember["operatorId"];
                    string operationTypes = dictSubMember["operationTypes"].ToString();
                    bool isRefuse = false;
                    isRefuse = (bool)dictSubMember["isRefuse"];
                    nResult = WebsiteUtility.Instance.DocumentManagement.UpdateFolderSubscriptionMember(WebsiteUtility.CurrentUserToken, (int)infoSubscriptionMember["folderId"],
                     nSubId, operatorId, (int)infoSubscriptionMember["userId"], operatorType, operationTypes, isRefuse);
                }
                // Reloads so the response carries the stored subscription and members; the
                // reload's own return code is not used, and dictFolderSubscription may be null.
                GetFolderSubscriptionAndMember((int)infoSubscriptionMember["folderId"], out dictFolderSubscription);
                if (infoSubscriptionMember != null)
                {
                    result["folderSubscription"] = dictFolderSubscription;
                }

                result["result"] = nResult;
            }
        }

        /// <summary>
        /// 保存订阅信息
        /// </summary>
        /// <param name="result"></param>
        protected void SaveAddFolderSubscriptionAndMember(Dictionary<string, object> result)
        {
            // Same validation and subscription creation as the update path.
            Dictionary<string, object> infoSubscriptionMember = GetSavingFolderSubscriptionAndMember();
            if (infoSubscriptionMember == null)
            {
                result["result"] = (int)ResultCode.InvalidParameters;
                return;
            }
            Dictionary<string, object> dictFolderSubscription;
            int nSubId;
            int nResult = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscription(WebsiteUtility.CurrentUserToken,
                (int)infoSubscriptionMember["userId"],
                (int)infoSubscriptionMember["folderId"],
                (int)infoSubscriptionMember["subNotifyType"],
                (bool)infoSubscriptionMember["subRecursive"], out nSubId);
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            // Called before any member is added; both branches below overwrite its return code, so
            // that code never reaches the result.
            nResult = WebsiteUtility.Instance.DocumentManagement.RemoveSubscriptionMemberUpdate(WebsiteUtility.CurrentUserToken, nSubId);
            if (string.IsNullOrEmpty(Context.Request.Form["operationTypes"]))
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.RemoveSubscription(WebsiteUtility.CurrentUserToken, nSubId);
                result["result"] = nResult;
            }
            else
            {
                List<Dictionary<string, object>> listMember = (List<Dictionary<string, object>>)infoSubscriptionMember["listMember"];
                for (int i = 0, count = listMember.Count; i < count; i++)
                {
                    Dictionary<string, object> dictSubMember = listMember[i];
                    int operatorType = (int)dictSubMember["operatorType"];
                    int operatorId = (int)dictSubMember["operatorId"];
                    string operationTypes = dictSubMember["operationTypes"].ToString();
                    bool isRefuse = false;
                    isRefuse = (bool)dictSubMember["isRefuse"];
                    // Adding members here, rather than updating them, is the one difference from
                    // the update path's loop.
                    nResult = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscriptionMember(WebsiteUtility.CurrentUserToken, (int)infoSubscriptionMember["folderId"],
                              nSubId, operatorId, (int)infoSubscriptionMember["userId"], operatorType, operationTypes, isRefuse);
                }
                // Reload as on the update path; its code is ignored and the stored dictionary may
                // be null.
                GetFolderSubscriptionAndMember((int)infoSubscriptionMember["folderId"], out dictFolderSubscription);
                if (infoSubscriptionMember != null)
                {
                    result["folderSubscription"] = dictFolderSubscription;
                }

                result["result"] = nResult;
            }
        }
        #endregion

        #region 管理员对用户文件夹订阅操作
        /// <summary>
        /// 获取用户订阅信息
        /// </summary>
        /// <param name="nFolderId"></param>
        /// <param name="dictFolderSubscription"></param>
        /// <returns></returns>
        private int GetFolderSubscriptionAndMemberByFolderId(int nFolderId, out Dictionary<string, object> dictFolderSubscription)
        {
            // Same steps as GetFolderSubscriptionAndMember: it queries with the current user's
            // token and identity id, not by any other user.
            int nResult = 0;
            UserInfo currentUserInfo = WebsiteUtility.CurrentUser;
            if (currentUserInfo == null)
            {
                dictFolderSubscription = null;
                return (int)ResultCode.NotLogIn;
            }
            int nDeptId = currentUserInfo.IdentityId;

            Document.IEDoc2FolderSubscription folderSubscription;
            nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderSubscription(WebsiteUtility.CurrentUserToken, nFolderId, out folderSubscription);
            if (nResult != 0 || folderSubscription == null)
            {
                dictFolderSubscription = null;
                return nResult;
            }
            dictFolderSubscription = GetFolderSubscriptionDict(folderSubscription);
            List<Document.IEDoc2FolderSubscriptionMember> listSubMember;
            nResult = WebsiteUtility.Instance.DocumentManagement.GetSubscriptionMemberList(nFolderId, nDeptId, out listSubMember);
            if (nResult == 0)
            {
                dictFolderSubscription["folderSubMembers"] = GetFolderSubscriptionMemberDictList(listSubMember);
            }
            return nResult;
        }

        /// <summary>
        /// Web页面获取表单信息的方法的封装
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetSavingFolderSubscriptionAndMemberByAdmin()
        {
            // Unlike the user path, folderId, operatorType, operatorId, operationTypes,
            // modifyOperatorId and modifyOperatorType are all required, and a missing one returns
            // null; only subId, subRecursive, subNotifyType and isRefuse have defaults.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            var form = Context.Request.Form;
            string strSubId = form["subId"];
            string strFolderId = form["folderId"];
            string tSubRecursive = form["subRecursive"];
            string strSubNotifyType = form["subNotifyType"];
            string strOperatorType = form["operatorType"];
            string strOperatorId = form["operatorId"];
            string strOperationTypes = form["operationTypes"];
            string strIsRefuse = form["isRefuse"];
            string strModifyOperatorId = form["modifyOperatorId"];
            string strModifyOperatorType = form["modifyOperatorType"];
            int subId;
            if (string.IsNullOrEmpty(strSubId) || strSubId == "-1")
            {
                subId = -1;
            }
            else
            {
                subId = int.Parse(strSubId);
            }
            dict["subId"] = subId;
            if (string.IsNullOrEmpty(strFolderId))
            {
                return null;
            }
            dict["folderId"] = int.Parse(strFolderId);

            if (string.IsNullOrEmpty(tSubRecursive) || tSubRecursive.ToLower() != "true")
            {
                dict["subRecursive"] = false;
            }
            else
            {
                dict["subRecursive"] = true;
            }
            if (string.IsNullOrEmpty(strSubNotifyType))
            {
                dict["subNotifyType"] = 0;
            }
            else
            {
                dict["subNotifyType"] = int.Parse(strSubNotifyType);
            }

            // Here operatorType, operatorId and operationTypes are single values, not
            // semicolon-separated lists.
            if (!string.IsNullOrEmpty(strOperatorType))
            {
                dict["operatorType"] = int.Parse(strOperatorType);
            }
            else
            {
                return null;
            }
            if (!string.IsNullOrEmpty(strOperatorId))
            {
                dict["operatorId"] = int.Parse(strOperatorId);
            }
            else
            {
                return null;
            }
            if (!string.IsNullOrEmpty(strOperationTypes))
            {
                dict["operationTypes"] = strOperationTypes;
            }
            else
            {
                return null;
            }
            // isRefuse uses the same loose "true" test as subRecursive, so unlike the user path's
            // bool.Parse, any other text gives false instead of throwing.
            if (string.IsNullOrEmpty(strIsRefuse) || strIsRefuse.ToLower() != "true")
            {
                dict["isRefuse"] = false;
            }
            else
            {
                dict["isRefuse"] = true;
            }
            if (!string.IsNullOrEmpty(strModifyOperatorId))
            {
                // modifyOperatorId and modifyOperatorType are required even though only the update
                // branch of the admin save reads them.
                dict["modifyOperatorId"] = int.Parse(strModifyOperatorId);
            }
            else
            {
                return null;
            }
            if (!string.IsNullOrEmpty(strModifyOperatorType))
            {
                dict["modifyOperatorType"] = int.Parse(strModifyOperatorType);
            }
            else
            {
                return null;
            }
            return dict;
        }

        /// <summary>
        /// 管理员修改用户的订阅信息
        /// </summary>
        /// <param name="result"></param>
        protected void SaveFolderSubscriptionAndMemberByAdmin(Dictionary<string, object> result)
        {
            Dictionary<string, object> infoSubscriptionMember = GetSavingFolderSubscriptionAndMemberByAdmin();
            if (infoSubscriptionMember == null)
            {
                result["result"] = (int)ResultCode.InvalidParameters;
                return;
            }
            //先创建一个文件夹的订阅
            int nResult;
            int nNewSubId;
            // The subscription is created with operatorId as its user, so the administrator acts
            // for that user and not for the logged-in account.
            nResult = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscription(WebsiteUtility.CurrentUserToken,
                (int)infoSubscriptionMember["operatorId"],
                (int)infoSubscriptionMember["folderId"],
                (int)infoSubscriptionMember["subNotifyType"],
                (bool)infoSubscriptionMember["subRecursive"], out nNewSubId);
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            // userId and operatorId both take the form's operatorId, so a member added below
            // records that user subscribing for themselves.
            int userId = (int)infoSubscriptionMember["operatorId"];
            int operatorType = (int)infoSubscriptionMember["operatorType"];
            int operatorId = (int)infoSubscriptionMember["operatorId"];
            string operationTypes = infoSubscriptionMember["operationTypes"].ToString();
            bool isRefuse = false;
            isRefuse = (bool)infoSubscriptionMember["isRefuse"];
            int modifyOperatorId = (int)infoSubscriptionMember["modifyOperatorId"];
            int modifyOperatorType = (int)infoSubscriptionMember["modifyOperatorType"];

            //判断用户是否已有订阅，有则修改，无则新建
            List<Document.IEDoc2FolderSubscriptionMember> listOldSubMember;
            // The member list is read by the new subscription id. When it has entries, only the
            // first is passed to the update along with the modify operator pair; otherwise a new
            // member is added from the form's operator fields.
            if (WebsiteUtility.Instance.DocumentManagement.GetSubscriptionMemberListBySubId(nNewSubId, out listOldSubMember) == (int)ResultCode.Success && listOldSubMember.Count > 0)
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.UpdateFolderSubscriptionMember(WebsiteUtility.CurrentUserToken, nNewSubId, modifyOperatorId, modifyOperatorType,
              operationTypes, isRefuse, listOldSubMember[0]);
            }
            else
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.AddFolderSubscriptionMember(WebsiteUtility.CurrentUserToken, (int)infoSubscriptionMember["folderId"],
                nNewSubId, operatorId, userId, operatorType, operationTypes, isRefuse);
            }
            Dictionary<string, object> dictFolderSubscription;
            // The reload uses the logged-in user's token and identity, not the operatorId user;
            // its own code is ignored and the stored dictionary may be null.
            GetFolderSubscriptionAndMemberByFolderId((int)infoSubscriptionMember["folderId"], out dictFolderSubscription);
            result["folderSubscription"] = dictFolderSubscription;
            result["result"] = nResult;
        }
        /// <summary>
        /// 管理员获取单个用户对某个文件有的订阅信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetFolderSubscriptionAndMemberByAdmin(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;
            string tFolderId = form["folderId"];
            // Convert.ToInt32 returns 0 for a missing userId and throws on non-numeric text,
            // unlike the TryParse used for folderId.
            int intUserId = Convert.ToInt32(form["userId"]);
            int nFolderId;
            if (!int.TryParse(tFolderId, out nFolderId))
            {
                return;
            }
            Dictionary<string, object> dictFolderSubscription;
            int nResult = GetFolderSubscriptionAndMemberByFolderIdUserId(nFolderId, intUserId, out dictFolderSubscription);
            if (dictFolderSubscription != null)
            {
                result["folderSubscription"] = dictFolderSubscription;
            }

            result["result"] = nResult;
        }
        /// <summary>
        /// 获取用户订阅信息
        /// </summary>
        /// <param name="nFolderId"></param>
        /// <param name="userId"></param>
        /// <param name="dictFolderSubscription"></param>
        /// <returns></returns>
        private int GetFolderSubscriptionAndMemberByFolderIdUserId(int nFolderId, int userId, out Dictionary<string, object> dictFolderSubscription)
        {
            // An unknown user id is reported with the NotLogIn code, the same code the token-based
            // reads return when no one is logged in.
            if (!OrgServiceFactory.UserService.IsUserExisted(userId))
            {
                dictFolderSubscription = null;
                return (int)ResultCode.NotLogIn;
            }
            // The user id serves as both the subscription lookup key and the member query
            // identity, in place of the token and logged-in identity the other reads use.
            int nDeptId = userId;

            Document.IEDoc2FolderSubscription folderSubscription;
            // Passes the user id where the other reads pass the current user's token.
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderSubscription(nDeptId,  nFolderId, out folderSubscription);
            if (nResult != 0 || folderSubscription == null)
            {
                dictFolderSubscription = null;
                return nResult;
            }
            dictFolderSubscription = GetFolderSubscriptionDict(folderSubscription);
            List<Document.IEDoc2FolderSubscriptionMember> listSubMember;
            nResult = WebsiteUtility.Instance.DocumentManagement.GetSubscriptionMemberList(nFolderId, nDeptId, out listSubMember);
            if (nResult == 0)
            {
                dictFolderSubscription["folderSubMembers"] = GetFolderSubscriptionMemberDictList(listSubMember);
            }
            return nResult;
        }
        #endregion
    }
}
