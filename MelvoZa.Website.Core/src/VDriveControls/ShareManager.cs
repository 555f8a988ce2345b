/*
 * Two request handlers read a token and parameters from the current request, call the share
 * management service, and write a JSON string into result["Result"]. The list handler fetches
 * every share received for the token, cuts one page out of it in memory and copies each share,
 * with its documents and members, into view models. It fills in the sharer's account and name from
 * the user service. The delete handler deletes each listed share id in turn and reports one status
 * code. The user cache lives only for the duration of one list call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using MelvoZa.Website.WebControls;
using Newtonsoft.Json;
using MelvoZa.PermCtrl;
using MelvoZa.Website.Core.Utils.VDriveUtils;
using MelvoZa.AppService;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.VDriveControls
{
    /// <summary>
    /// Endpoints for shares received by the current user.
    /// </summary>
    public class ShareManager
    {
        /// <summary>
        /// 获取收到的分享的分享列表
        /// </summary>
        /// <param name="result"></param>
        public void GetShareToMyList(Dictionary<string, object> result)
        {
            // The token comes from the request, while the paging values come from form fields and
            // default to 0 when absent.
            string token = PageHelper.GetRequestValue("token");
            // The page index is read from the form field "pageIndx" and is 1-based. TotalCount is
            // the full number of shares, not the page size.
            int pageIndex = PageHelper.GetFormValue("pageIndx", 0);//当前页码
            int pageSize = PageHelper.GetFormValue("pageSize", 0);//每页个数
            // The result object is built before the try block, so an exception still yields a
            // serialized object carrying Message and ResultCode; PageIndex echoes the requested
            // page.
            ShareResultInfo shareResultInfo = new ShareResultInfo()
            {
                Message = string.Empty,
                PageIndex = pageIndex,
                Edoc2ShareList = new List<EDoc2ShareInfo>()
            };
            // The service's return value replaces this starting value, the catch block sets it
            // back to 1, and the finally block copies whichever value holds onto the result.
            int resultCode = 1;
            List<MelvoZa.Share.EDoc2Share> resultDatas = new List<MelvoZa.Share.EDoc2Share>();
            Dictionary<int, UserInfo> uesrDic = new Dictionary<int, UserInfo>();
            try
            {
                // The service returns all received shares through the out parameter, and paging
                // happens afterwards in this method.
                resultCode = WebsiteUtility.Instance.ShareManagement.GetShareToMyList(token, out resultDatas);
                // With no shares, TotalCount keeps its default and the list stays empty.
                if (resultDatas.Count > 0)
                {
                    shareResultInfo.TotalCount = resultDatas.Count;
                    // Example: pageSize 10 and pageIndex 2 with 25 shares give start 10 and end
                    // 20. With pageIndex 3 they give start 20 and end 25.
                    int start = pageSize * (pageIndex - 1);
                    // end is capped at the share count, so the last page can hold fewer than
                    // pageSize entries.
                    int end = resultDatas.Count - start > pageSize ? start + pageSize : resultDatas.Count;
                    for (int i = start; i < end; i++)
                    {
                        // Documents and members are copied field by field into view-model lists
                        // attached to the share.
                        List<EDoc2ShareDocInfo> edoc2ShareDocInfo = new List<EDoc2ShareDocInfo>();
                        foreach (var item in resultDatas[i].EDoc2ShareDocList)
                        {
                            edoc2ShareDocInfo.Add(new EDoc2ShareDocInfo()
                            {
                                ShareId = item.ShareId,
                                EntryId = item.EntryId,
                                EntryName = item.EntryName,
                                EntryType = item.EntryType
                            });
                        }
                        List<EDoc2ShareMemberInfo> edoc2ShareMemberInfo = new List<EDoc2ShareMemberInfo>();
                        foreach (var item in resultDatas[i].EDoc2ShareMemberList)
                        {
                            edoc2ShareMemberInfo.Add(new EDoc2ShareMemberInfo()
                            {
                                ShareId = item.ShareId,
                                MemberId = item.MemberId,
                                MemberName = item.MemberName,
                                MemberType = item.MemberType
                            });
                        }
                        var edoc2Share = new EDoc2ShareInfo()
                        {
                            ShareId = resultDatas[i].ShareId,
                            UserId = resultDatas[i].UserId,
                            ShareName = resultDatas[i].ShareName,
                            SharePermission = resultDatas[i].SharePermission,
                            ShareBeginTime = Convert.ToDateTime(resultDatas[i].ShareBeginTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            ShareEndTime = Convert.ToDateTime(resultDatas[i].ShareEndTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            ShareTime = Convert.ToDateTime(resultDatas[i].ShareTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            EDoc2ShareDocList = edoc2ShareDocInfo,
                            EDoc2ShareMemberList = edoc2ShareMemberInfo
                        };
                        // Sharer details are cached for this request, so each sharing user is
                        // looked up only once.
                        if (uesrDic.Keys.Contains(resultDatas[i].UserId))
                        {
                            edoc2Share.UserAccount = uesrDic[resultDatas[i].UserId].Account;
                            edoc2Share.UserName = uesrDic[resultDatas[i].UserId].Name;
                        }
                        else
                        {
                            // Each new sharer is looked up by identity id and stored under that id
                            // for later rows.
                            var iPermUser = OrgServiceFactory.UserService.GetUserByIdentityId(resultDatas[i].UserId);
                            edoc2Share.UserAccount = iPermUser.Account;
                            edoc2Share.UserName = iPermUser.Name;
                            uesrDic.Add(resultDatas[i].UserId, iPermUser);
                        }
                        shareResultInfo.Edoc2ShareList.Add(edoc2Share);
                    }
                }
            }
            catch (Exception ex)
            {
                // Message carries the full exception text, and shares added before the failure
                // stay in the list.
                resultCode = 1;
                shareResultInfo.Message = ex.ToString();
            }
            finally
            {
                // Runs on both success and failure, so ResultCode is always set before
                // serialization.
                shareResultInfo.ResultCode = resultCode;
            }
            // The caller receives a JSON string, not the object.
            result["Result"] = JsonConvert.SerializeObject(shareResultInfo);
        }

        /// <summary>
        /// 删除分享
        /// </summary>
        /// <param name="result"></param>
        public void DeleteShare(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string sShareIds = PageHelper.GetRequestValue("shareIds");
            // shareIds is a comma-separated list, and each part is converted to an integer and
            // deleted in turn.
            var shareIds = sShareIds.Split(',');
            var objUtil = new ObjectUtil();
            // This stays 0 only if every delete returns 0. Otherwise it holds the last non-zero
            // code, because later failures overwrite earlier ones and the loop does not stop.
            var deleteResult = 0;
            foreach (var item in shareIds)
            {
                var shareId = objUtil.ConvertToInt(item);
                var intResult = WebsiteUtility.Instance.ShareManagement.DeleteShare(token, shareId);
                if (intResult != 0)
                {
                    deleteResult = intResult;
                }
            }
            // Only the single status integer is serialized.
            result["Result"] = JsonConvert.SerializeObject(deleteResult);
        }
    }
}
