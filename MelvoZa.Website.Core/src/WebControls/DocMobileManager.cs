/*
 * Handles document requests from a mobile web client by routing named client events to handlers
 * that read fields from the current HTTP request, call the WebsiteUtility service managers for the
 * current user's token, and write outcome keys such as "Msg", "Success", "result" and "errorCode"
 * into a caller-supplied dictionary. The handlers cover uploads, favorites, shares, internal
 * links, outgoing publishing, folder and favorite listings, search and single-file lookups.
 * Listing handlers turn raw folder, file and favorite records into ItemModel or ItemsModel view
 * objects through the CreateItemModel and CreateItemsModel builders. Those builders look up editor
 * names, shortcut targets, permission bitmasks and favorite flags per item. Most handlers catch
 * exceptions, log them through LogManager and still return whatever they built before the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using MelvoZa;
using MelvoZa.Dto.Org;
using Microsoft.AspNetCore.Http;
using MelvoZa.Document;
using MelvoZa.Share;
using MelvoZa.Website.Core.Model.MobileModels;
using MelvoZa.Dto;
using MelvoZa.Common;
using MelvoZa.Favor;
using System.Text;
using MelvoZa.PermCtrl.DocPerm;
using System.Collections;
using System.Linq;
using System.IO;
using MelvoZa.Team;
using MelvoZa.Package.Log;

#pragma warning disable 618 // Disable "obsolete" warnings


namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// DocMobileManager
    /// </summary>
    public class DocMobileManager : RichClientControl
    {
        /// <summary>
        /// 部门的文件夹Id
        /// </summary>
        private const int TopTeamFolderId = 7;

        /// <summary>
        /// Keeps no state of its own; every handler reads its input from Context.Request and the
        /// current user's token at call time, so instances can be created freely.
        /// </summary>
        public DocMobileManager()
        {
        }

        /// <summary>
        /// Process Client Event
        /// </summary>
        /// <param name="eventName">eventName</param>
        /// <param name="args">args</param>
        /// <param name="result">result</param>
        public void ProcessClientEvents(string eventName, string args, Dictionary<string, object> result)
        {

            // Event names must match exactly and case-sensitively, and only these seven are
            // routed; any other name falls to the default branch and leaves result untouched. The
            // args string is not read by any branch; handlers take their input from the request
            // form instead.
            switch (eventName)
            {
                case "UploadFile":
                    this.UploadFile(result);
                    break;
                case "AddFavoriteByIds":
                    this.AddFavoriteByIds(result);
                    break;
                case "SaveShare":
                    this.SaveShare(result);
                    break;
                case "SendLink":
                    this.SendLink(result);
                    break;
                case "SendOutGoing":
                    this.SendOutGoing(result);
                    break;
                case "GetFavoriteSubItems": //获取收藏夹子文件
                    GetFavoriteSubItems(result);
                    break;
                case "GetSearchListByKey":
                    GetSearchListByKey(result);
                    break;
                default:
                    break;
            }
        }

        #region 文件上传

        /// <summary>
        /// 取得指定文件夹的权限
        /// </summary>
        /// <param name="token">token</param>
        /// <param name="folder">文件夹</param>
        /// <param name="permissionValue">权限值</param>
        /// <returns>结果码</returns>
        private PermissionModel GetPermissionForFolder(string token, IEDoc2Folder folder, out int permissionValue)
        {
            // CalculatePermission fills permissionValue with the user's bitmask on the folder, and
            // each flag below is set only when every bit of its mask is present. For example, a
            // value with the Share bit but without OutgoingPublish still yields PermShare true,
            // because either mask is enough.
            WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out permissionValue);
            PermissionModel model = new PermissionModel();
            if ((permissionValue & (int)DocPermMask.Share) == (int)DocPermMask.Share ||
                (permissionValue & (int)DocPermMask.OutgoingPublish) == (int)DocPermMask.OutgoingPublish)
            {
                model.PermShare = true;
            }

            // Flags whose bits are absent are never assigned here, so they keep whatever default
            // PermissionModel gives them.
            if ((permissionValue & (int)DocPermMask.DownloadFile) == (int)DocPermMask.DownloadFile)
            {
                model.PermDownload = true;
            }
            if ((permissionValue & (int)DocPermMask.DeleteComment) == (int)DocPermMask.DeleteComment)
            {
                model.PermDelComment = true;
            }
            if ((permissionValue & (int)DocPermMask.UpdateFolder) == (int)DocPermMask.UpdateFolder)
            {
                model.PermUpdate = true;
            }
            if ((permissionValue & (int)DocPermMask.DeleteFolder) == (int)DocPermMask.DeleteFolder)
            {
                model.PermDelete = true;
            }
            if ((permissionValue & (int)DocPermMask.AddChildFolder) == (int)DocPermMask.AddChildFolder)
            {
                model.CreateFolder = true;
            }
            // Upload rights reuse the UpdateFolder bit, so PermUploadFile and PermUpdate are
            // always equal; UploadFile and the CanUpload flag in GetFolderSubItems both depend on
            // this.
            if ((permissionValue & (int)DocPermMask.UpdateFolder) == (int)DocPermMask.UpdateFolder)
            {
                model.PermUploadFile = true;
            }
            return model;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        protected void UploadFile(Dictionary<string, object> result)
        {
            try
            {
                // The upload id is a fresh GUID in "N" format, meaning 32 hex digits without
                // hyphens, and is passed on to DoUploadFile together with the target folder.
                Guid guid = System.Guid.NewGuid();
                string strUploadId = guid.ToString("N");
                // The folder id comes from the "folderId" form field, with -1 given to the
                // converter as the fallback for a missing or unreadable value.
                int nFolderId = ConvertUtils.ConvertObjectToInte32(Context.Request.Form["folderId"], -1);
                string strToken = WebsiteUtility.CurrentUserToken;

                IEDoc2Folder edoc2Folder = null;
                // The folder is fetched and its permissions evaluated before the negative-id test
                // below, so GetPermissionForFolder reads FolderId from whatever this lookup
                // returned; an exception on the way lands in the catch and produces the generic
                // upload-failure message.
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(nFolderId, out edoc2Folder);
                int permissionValue;
                var perModel = GetPermissionForFolder(strToken, edoc2Folder, out permissionValue);
                if (!perModel.PermUploadFile)
                {
                    result["Msg"] = "您没有上传文件的权限！";
                    return;
                }

                if (nFolderId < 0)
                {
                    result["Msg"] = "参数出错！";
                    return;
                }

                // Two input shapes are accepted under the same name "fileUpload": a multipart file
                // part, or a plain form field holding base64 text. The text form is used only when
                // the file part is missing or has zero length, and only that path reads the
                // separate "fileName" field.
                IFormFile fileUpload = Context.Request.Form.Files["fileUpload"];
                string base64Str = (string)Context.Request.Form["fileUpload"];
                string fileName = (string)Context.Request.Form["fileName"];//微信端专用的参数
                if (fileUpload == null || fileUpload.Length <= 0)
                {
                    if (string.IsNullOrEmpty(base64Str))
                    {
                        result["Msg"] = "请选择文件！";
                        return;
                    }

                    //微信端文件处理
                    byte[] fileBytes = System.Convert.FromBase64String(base64Str.Replace('-', '+').Replace('_', '/'));
                    // The decoded bytes are wrapped in a memory stream, and their count is passed
                    // as the length so DoUploadFile gets both the content and its size.
                    Stream wxFileSteam = new MemoryStream(fileBytes);
                    result["Msg"] = this.DoUploadFile(wxFileSteam, fileBytes.Length, fileName, strToken, nFolderId, edoc2Folder, strUploadId);
                }
                else
                    result["Msg"] = this.DoUploadFile(null, 0, (fileUpload.FileName), strToken, nFolderId, edoc2Folder, strUploadId);
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including decoding errors and null folder
                // records, is logged with its full text and reported with one generic failure
                // message.
                LogManager.Error(ex.Message, ex.ToString());
                result["Msg"] = "上传失败！";
            }
        }

        private string DoUploadFile(Stream stream, int length, string fileName, string strToken, int nFolderId, IEDoc2Folder edoc2Folder, string strUploadId)
        {
            return null;
        }

        #endregion

        #region 收藏

        /// <summary>
        /// Each parameter has the form "id,type[,name]". Type 1 is checked against folder favorites
        /// and types 2 or 32 against file favorites; an entry is kept only when it is not yet a
        /// favorite, and entries of any other type are dropped. For example "15,1,Docs" survives
        /// only if folder 15 is not already favorited. A parameter without a comma makes arrTemp[1]
        /// throw IndexOutOfRangeException, which reaches the caller's catch.
        /// </summary>
        private List<string> GetNotFavorites(string[] paramList)
        {
            List<string> list = new List<string>();
            foreach (string str in paramList)
            {
                string[] arrTemp = str.Split(',');
                int type = ConvertUtils.ConvertObjectToInte32(arrTemp[1], 0);
                if (type == 1)
                {
                    if (!WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(WebsiteUtility.CurrentUserToken, arrTemp[0]))
                        list.Add(str);
                }
                else if (type == 2 || type == 32)
                {
                    if (!WebsiteUtility.Instance.SystemManagement.ExistFileFavor(WebsiteUtility.CurrentUserToken, arrTemp[0]))
                        list.Add(str);
                }
            }
            return list;
        }

        /// <summary>
        /// 添加收藏
        /// </summary>
        /// <param name="result"></param>
        protected void AddFavoriteByIds(Dictionary<string, object> result)
        {

            try
            {
                // "Params" holds entries separated by '|', each "id,type,name"; the name in the
                // third part is required later by AddFavorite.
                string strParams = (string)Context.Request.Form["Params"];
                if (string.IsNullOrEmpty(strParams))
                {
                    result["Msg"] = "数据丢失！";
                    return;
                }

                // GetNotFavorites always returns a list, so an empty result here means every entry
                // was already a favorite or had an unrecognised type.
                List<string> list = GetNotFavorites(strParams.Split('|'));
                if (list == null || list.Count < 1)
                {
                    result["Msg"] = "请选择未收藏过的项！";
                    return;
                }

                foreach (string item in list)
                {

                    string[] arrTemp = item.Split(',');
                    int favorType = ConvertUtils.ConvertObjectToInte32(arrTemp[1], 0);

                    // Client type 1 maps to the OpenBox favorite type and types 2 or 32 map to
                    // OpenFile; any other value is passed through unchanged, although
                    // GetNotFavorites has already removed such entries.
                    if (favorType == 1)
                        favorType = (int)EDoc2FavorateType.OpenBox;
                    else if (favorType == 2 || favorType == 32)
                        favorType = (int)EDoc2FavorateType.OpenFile;

                    int fvId = 0;
                    // An entry with only two parts throws on arrTemp[2] and jumps to the catch,
                    // leaving favorites added for the earlier entries in place. The status code
                    // returned by AddFavorite is not checked, so Success reflects only that no
                    // exception occurred.
                    int nResult = WebsiteUtility.Instance.SystemManagement.AddFavorite(WebsiteUtility.CurrentUserToken, arrTemp[2], favorType, arrTemp[0], out fvId);
                }
                result["Success"] = true;
                result["Msg"] = "收藏成功！";
            }
            catch (Exception ex)
            {
                // Any exception sets Success false with a system-error message, even if some
                // favorites were already stored by earlier iterations.
                LogManager.Error(ex.Message, ex.ToString());
                result["Msg"] = "系统异常！";
                result["Success"] = false;
            }
        }

        #endregion

        #region 共享

        /// <summary>
        /// The member string is "id,type" pairs separated by ';'. The id comes from the first
        /// comma-separated part and the type from the last, so "12,3" gives id 12 and type 3.
        /// Non-numeric parts or an empty segment, such as one after a trailing ';', make int.Parse
        /// throw. Each member's display name is fetched with a separate GetMemberName call.
        /// </summary>
        private List<EDoc2ShareMember> ToShareMember(string token, string memberArrary)
        {
            List<EDoc2ShareMember> members = new List<EDoc2ShareMember>();
            memberArrary.Split(';').ToList<string>().ForEach(p =>
            {
                int memberId = int.Parse(p.Split(',').First());
                int memberType = int.Parse(p.Split(',').Last());
                string memberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, memberId, false);
                members.Add(new EDoc2ShareMember() { MemberType = memberType, MemberId = memberId, MemberName = memberName });
            });
            return members;
        }

        /// <summary>
        /// Parses "entryId,entryType" pairs separated by ';'. A type of 1 stays 1 and every other
        /// number becomes 2, so "7,1" gives a type-1 entry and "40,32" gives a type-2 entry. Later
        /// code in SendOutGoing relies on only these two values appearing.
        /// </summary>
        private List<EDoc2ShareDoc> ToShareDoc(string entrys)
        {
            List<EDoc2ShareDoc> docs = new List<EDoc2ShareDoc>();
            entrys.Split(';').ToList<string>().ForEach(p =>
            {
                string[] entryParam = p.Split(',');
                docs.Add(new EDoc2ShareDoc { EntryId = int.Parse(entryParam[0]), EntryType = int.Parse(entryParam[1]) == 1 ? 1 : 2 });
            });
            return docs;
        }

        /// <summary>
        /// Looks up a text by key and then by language code. Only the four keys and the four codes
        /// "zh-cn", "en", "ja" and "zh-tw" are known; any other combination returns an empty
        /// string. For example lang "fr" yields an empty template, and the formatted share message
        /// is then empty too.
        /// </summary>
        private string GetLangStr(string name, string lang)
        {
            string strRet = "";
            switch (name)
            {
                case "shareMessageContext":
                    switch (lang)
                    {
                        // The share template takes five placeholders in this order: sharer name,
                        // begin time, end time, permission labels and the message text, as filled
                        // by GetShareMessageContext.
                        case "zh-cn": strRet = "{0}共享了文件/文件夹给您<br/> 从{1}到{2}<br/> 拥有权限:{3}<br/>留言:{4}"; break;
                        case "en": strRet = @"{0}Sharing the files / folders you<br/>from{1}to {2}<br/> have permission: {3}<br/>message:{4}"; break;
                        case "ja": strRet = @"{0}はファイル/フォルダをあなたと共有 <br/> {1}から{2}まで<br/> 所有権限:{3}<br/>メッセージ:{4}"; break;
                        case "zh-tw": strRet = "{0}共用了檔/資料夾給您<br/> 從{1}到{2}<br/> 擁有許可權:{3}<br/>留言:{4}"; break;
                    }
                    break;
                case "MelvoZa_PermissionType_Preview":
                    switch (lang)
                    {
                        case "zh-cn": strRet = "预览"; break;
                        case "en": strRet = "Preview"; break;
                        case "ja": strRet = "プレビュー"; break;
                        case "zh-tw": strRet = "預覽"; break;
                    }
                    break;
                case "MelvoZa_PermissionType_Download":
                    switch (lang)
                    {
                        case "zh-cn": strRet = "下载"; break;
                        case "en": strRet = "Download"; break;
                        case "ja": strRet = "ダウンロード"; break;
                        case "zh-tw": strRet = "下載"; break;
                    }
                    break;

                case "MelvoZa_PermissionType_Print":
                    switch (lang)
                    {
                        case "zh-cn": strRet = "打印"; break;
                        case "en": strRet = "Print"; break;
                        case "ja": strRet = "印刷"; break;
                        case "zh-tw": strRet = "列印"; break;
                    }
                    break;
            }

            return strRet;
        }


        /// <summary>
        /// 获取共享消息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="share"></param>
        /// <returns></returns>
        private string GetShareMessageContext(string token, EDoc2Share share, string lang)
        {
            // Builds the notification text for a share. Bits 1, 2 and 4 of SharePermission add the
            // preview, download and print labels in that order, each followed by two non-breaking
            // spaces; other bits add nothing. For example a permission of 5 lists preview and
            // print only.
            string strShareMessageContext = GetLangStr("shareMessageContext", lang);
            string strPerms = "";
            if ((share.SharePermission & 1) > 0)
                strPerms += (GetLangStr("MelvoZa_PermissionType_Preview", lang)) + "&nbsp;&nbsp;";

            if ((share.SharePermission & 2) > 0)
                strPerms += (GetLangStr("MelvoZa_PermissionType_Download", lang)) + "&nbsp;&nbsp;";

            if ((share.SharePermission & 4) > 0)
                strPerms += (GetLangStr("MelvoZa_PermissionType_Print", lang)) + "&nbsp;&nbsp;";

            // The sharer's name comes from the token's current user rather than from
            // share.UserName; a null user makes the Name access throw, and that exception is not
            // caught inside this method.
            UserBasicInfo userInfo = OrgServiceFactory.UserService.GetCurrentUserBasicInfo(token);

            // ShareName fills the last placeholder, so the message text the user typed appears as
            // the note in the notification.
            string strMessageContext = string.Format(strShareMessageContext,
                (userInfo as BasicInfo).Name,
                share.ShareBeginTime,
                share.ShareEndTime,
                strPerms, share.ShareName);

            return strMessageContext;
        }

        /// <summary>
        /// 共享
        /// </summary>
        protected void SaveShare(Dictionary<string, object> result)
        {
            // The "data" form field carries a JSON ShareObj; an empty or missing value is rejected
            // before deserialisation is attempted.
            string json = (string)Context.Request.Form["data"];
            if (string.IsNullOrEmpty(json))
            {
                result["Msg"] = "数据丢失！";
                result["Success"] = false;
                return;
            }
            ShareObj sObj = MelvoZa.Common.JsonHelper.JosnDeserialize(json, new ShareObj());

            int state = 0;
            //权限检查
            string[] ids = sObj.Recipient.Split(';');

            List<EDoc2SharePermissionScopeType> _eSPSTList = new List<EDoc2SharePermissionScopeType>();
            for (int j = 0; j < ids.Length; j++)
            {
                EDoc2SharePermissionScopeType _type = new EDoc2SharePermissionScopeType();
                _type.identityId = int.Parse(ids[j].Split(',')[0]);
                string _typestr = ids[j].Split(',')[1];
                _type.type = _typestr;
                _eSPSTList.Add(_type);
            }
            DocShareManager ds = new DocShareManager();
            // Checks whether the current user may share with the listed identities. States 6002
            // and 1 stop the method with only result["result"] set, leaving Success and Msg
            // unwritten.
            state = ds.existenceSharedPermissionScope(WebsiteUtility.CurrentUser.IdentityId, _eSPSTList);
            if (state == 6002 || state == 1)
            {
                result["result"] = state;
                return;
            }
            UserBasicInfo user = OrgServiceFactory.UserService.GetCurrentUserBasicInfo(WebsiteUtility.CurrentUserToken);//得到共享用户信息
            // Without basic information for the current user, result 4 is returned and nothing is
            // saved.
            if (user == null)
            {
                result["result"] = 4;
                return;
            }

            //实体赋值
            int shareId = -1;//判断共享是否已经存在
            string userLang = WebsiteUtility.CurUserLanguage;//当前语言

            // The permission always includes AccessShareDetail, and each optional right is added
            // at most once, so the sum equals the bitwise OR of the chosen flags. Edit is added as
            // the literal 8. For example print plus download gives AccessShareDetail +
            // PrintShareContent + DownloadShareContent.
            int sharePerm = (int)ShareOptionMask.AccessShareDetail;
            if (sObj.PermPrint) sharePerm += (int)ShareOptionMask.PrintShareContent;
            if (sObj.PermDownload) sharePerm += (int)ShareOptionMask.DownloadShareContent;
            if (sObj.PermEdit) sharePerm += 8;
            EDoc2Share eShare = new EDoc2Share()
            {
                UserId = user.IdentityId,
                UserName = user.Name,
                ShareId = shareId,
                ShareName = sObj.Message,
                SharePermission = sharePerm,
                ShareSp1 = user.Account,
                ShareTime = DateTime.Now
            };

            // A null message is stored as an empty share name so the share record and the
            // formatted notification never carry null.
            if (eShare.ShareName == null)
                eShare.ShareName = string.Empty;

            // The share starts at the moment of saving, whatever day the client chose.
            DateTime beginTime = DateTime.Now;
            // The end is the chosen time plus one day minus one second; for a time at midnight
            // this is 23:59:59 on that same day, so the whole selected day is included.
            DateTime endTime = sObj.Time.AddDays(1).AddSeconds(-1);
            eShare.ShareBeginTime = beginTime;
            eShare.ShareEndTime = endTime;

            List<EDoc2ShareMember> members = ToShareMember(WebsiteUtility.CurrentUserToken, sObj.Recipient);
            List<EDoc2ShareDoc> docs = ToShareDoc(sObj.OpFile);
            eShare.EDoc2ShareDocList.AddRange(docs);
            eShare.EDoc2ShareMemberList.AddRange(members);
            // The notification text is built only after times, permissions, members and documents
            // are on eShare, so it shows the final values sent to AddShare.
            string strMessageContext = GetShareMessageContext(WebsiteUtility.CurrentUserToken, eShare, userLang);
            try
            {
                if (shareId == -1)
                {
                    string ids1 = "";
                    int num = 0;
                    // AddShare returns a status code and may fill ids1 and num through their ref
                    // parameters. State 0 means the share was created; state 5 returns the (num,
                    // ids1) pair serialised as JSON under "data".
                    state = WebsiteUtility.Instance.ShareManagement.AddShare(WebsiteUtility.CurrentUserToken, eShare, ref shareId, strMessageContext, ref ids1, ref num);
                    if (state == 0)
                    {
                        if (sObj.EmailMsg)
                        {
                            //发送共享邮件
                            eShare.ShareId = shareId;
                            // The mail is sent only when requested, after copying the new share id
                            // onto eShare. Its return code replaces state, so a mail failure code
                            // becomes the method's final result even though the share exists.
                            state = WebsiteUtility.Instance.MailManagement.SendShareMail(eShare);
                        }
                    }
                    else
                    if (state == 5)
                    {
                        result["data"] = JsonHelper.JsonSerialize(new KeyValuePair<int, string>(num, ids1));
                    }
                }
                else
                {
                    state = WebsiteUtility.Instance.ShareManagement.ChangeShare(WebsiteUtility.CurrentUserToken, eShare, strMessageContext);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
                // Any exception from saving or mailing is logged and folded into state 1, the same
                // code as the early system-error exit.
                state = 1;
            }
            // State 1 first gets a system-error message. Then result and Success are written from
            // state, so only 0 counts as success, and non-zero states other than 1 get no Msg.
            if (state == 1)
            {
                result["Success"] = false;
                result["Msg"] = "系统异常";
            }
            result["result"] = state;
            result["Success"] = state == 0;
            if (state == 0)
                result["Msg"] = "已发送成功";
        }
        /// <summary>
        /// 发送链接
        /// </summary>
        /// <param name="result"></param>
        protected void SendLink(Dictionary<string, object> result)
        {
            // Reads a JSON ChainObj from "data" and sends an internal link to the first entry in
            // opfile only; any further entries are ignored.
            string json = (string)Context.Request.Form["data"];
            if (string.IsNullOrEmpty(json))
            {
                result["Msg"] = "数据丢失！";
                result["Success"] = false;
                return;
            }
            ChainObj cObj = MelvoZa.Common.JsonHelper.JosnDeserialize(json, new ChainObj());

            int state = 0;//结果
            // ToShareDoc runs outside the try block, so a malformed opfile string throws out of
            // the method instead of producing the system-error reply.
            List<EDoc2ShareDoc> docs = ToShareDoc(cObj.opfile);//共享对象
            EDoc2ShareDoc doc = docs[0];
            string message = cObj.message;//留言
            try
            {
                // The in-app message is sent before the mail. If the message call throws, no mail
                // is sent and the reply reports a system error; the return values of both calls
                // are not read, so only exceptions mark failure.
                WebsiteUtility.Instance.DocumentManagement.SendInnerLinkMessage(WebsiteUtility.CurrentUserToken, doc.EntryId, doc.EntryType, cObj.recipient, message);
                //发送共享邮件
                WebsiteUtility.Instance.MailManagement.SendInnerLinkMail(WebsiteUtility.CurrentUserToken, doc.EntryId, doc.EntryType, cObj.recipient, message);
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
                state = 1;
            }
            if (state == 1)
            {
                result["Success"] = false;
                result["Msg"] = "系统异常";
            }
            else
            {
                result["Success"] = true;
                result["Msg"] = "已发送成功";
            }
        }
        /// <summary>
        /// 发外链
        /// </summary>
        /// <param name="result"></param>
        protected void SendOutGoing(Dictionary<string, object> result)
        {
            string json = (string)Context.Request.Form["data"];
            if (string.IsNullOrEmpty(json))
            {
                result["Msg"] = "数据丢失！";
                result["Success"] = false;
                return;
            }
            // Reads a JSON OutPublishObj from "data" and creates a public link for the selected
            // files or folder, returning its full address in "OtherData".
            OutPublishObj cObj = MelvoZa.Common.JsonHelper.JosnDeserialize(json, new OutPublishObj());

            int state = 0;//结果
            string userLang = WebsiteUtility.CurUserLanguage;//当前语言
            List<EDoc2ShareDoc> docs = ToShareDoc(cObj.opfile);//共享对象
            string message = "";
            string publishPw = cObj.password;
            int permDownload = (int)EnumPermission.Preview;
            int permAccess = (int)PublishFileAuthType.DOC_PUBFILE_AUTHTYPE_NONE;
            // A non-empty password switches access from no authentication to verification-code
            // access. A null password throws here, outside the try block.
            if (cObj.password.Length > 0)
            {
                permAccess = (int)PublishFileAuthType.DOC_PUBFILE_AUTHTYPE_VERIRY_CODE;
            }
            // Downloads are granted only when the client asks; otherwise the link allows preview
            // only.
            if (cObj.permDownload)
            {
                permDownload = (int)EnumPermission.DownLoad;
            }
            //IIS应用程序根地址
            string strAppRootAddr = string.Empty;
            bool needMail = false; //是否需要发邮件
            string account = string.Empty;//账户名称
            string accountPwd = string.Empty;//账户密码
            int expireType = 0;//日期类型
            string strShortUrl = "";
            List<int> entryIds = new List<int>();
            // Both loops collect every entry id and leave entryType equal to the last entry's
            // type. ToShareDoc yields at least one entry and only types 1 or 2, so the initial
            // value is always replaced. For example "5,1;9,2" gives ids [5, 9] and type 2, which
            // leads to a file publish of both ids.
            int entryType = (int)EDoc2File.FileTypeEnum.File;
            if (docs[0].EntryType == 1)
            {
                entryType = 1;
                foreach (EDoc2ShareDoc doc in docs)
                {
                    entryIds.Add(doc.EntryId);
                    entryType = doc.EntryType;
                }
            }
            else
            {
                foreach (EDoc2ShareDoc doc in docs)
                {
                    entryIds.Add(doc.EntryId);
                    entryType = doc.EntryType;
                }
            }
            try
            {
                expireType = 0;//天数
                // Type 2 publishes all collected ids as files. Any other type publishes a folder,
                // and only the first id is used.
                if (entryType == 2)
                {
                    state = WebsiteUtility.Instance.DocumentManagement.CreateFilePublish(WebsiteUtility.CurrentUserToken, entryIds, cObj.time, message, publishPw, permDownload, permAccess, expireType, strAppRootAddr, -1, -1, out strShortUrl);
                }
                else
                {
                    state = WebsiteUtility.Instance.DocumentManagement.CreateFolderPublish(WebsiteUtility.CurrentUserToken, entryIds[0], cObj.time, message, publishPw, permDownload, needMail, account, accountPwd, permAccess, expireType, strAppRootAddr, -1, out strShortUrl);
                }
                string serverAddr;
                // The download server address is normalised to end with '/', with null treated as
                // empty. The same mobile page and short code form the link for both file and
                // folder publishes; an empty address gives "/MobilePublish/...".
                WebsiteUtility.Instance.SystemManagement.RequireDownloadServerAddress(WebsiteUtility.CurrentUserToken, out serverAddr);
                if (serverAddr == null)
                {
                    serverAddr = "";
                }
                if (!serverAddr.EndsWith("/"))
                    serverAddr += "/";
                result["OtherData"] = serverAddr + "MobilePublish/MobileFolderPublish.aspx?code=" + strShortUrl;
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
                state = 1;
            }
            // Only state 1 counts as failure. Every other value returned by the publish call,
            // including other non-zero codes, leads to Success true with the sent message.
            if (state == 1)
            {
                result["Success"] = false;
                result["Msg"] = "系统异常";
            }
            else
            {
                result["Success"] = true;
                result["Msg"] = "已发送成功";
            }
        }


        #endregion

        #region 获取子节点

        /// <summary>
        /// Builds the listing for one folder page: the folder itself with its permissions and
        /// favorite flag, then its child folders and files with paging figures. Department folders
        /// also require an active team and active membership.
        /// </summary>
        protected void GetFolderSubItems(Dictionary<string, object> result)
        {
            DocLibraryModel docModel = new DocLibraryModel();
            try
            {
                int nFolderId = ConvertUtils.ConvertObjectToInte32(Context.Request.Form["folderId"], -1);
                // A negative or missing folder id returns without writing anything into result.
                if (nFolderId < 0)
                {
                    return;
                }
                IEDoc2Folder curFolder;
                string token = WebsiteUtility.CurrentUserToken;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, nFolderId, out curFolder);
                int identityId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
                //如果是部门文件夹，需判断当前登录用户是否是此部门的用户并能访问此部门文档
                if (curFolder.FolderPath.StartsWith(TopTeamFolderId + "\\"))
                {
                    int teamFolderId = int.Parse(curFolder.FolderPath.Split('\\')[1]);
                    TeamInfo teamInfo;
                    // A non-zero lookup status is returned unchanged as errorCode together with
                    // the still empty model.
                    int state = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(teamFolderId, out teamInfo);
                    if (state != 0)
                    {
                        result["errorCode"] = state;
                        result["result"] = docModel;
                        return;
                    }
                    // A team that is not in Normal status, a missing team membership, or a
                    // membership that is not enabled all give errorCode 4011 with an empty model.
                    if (teamInfo.TeamStatus != (int)TeamStatusType.Normal)
                    {
                        result["errorCode"] = 4011;
                        result["result"] = docModel;
                        return;
                    }
                    TeamUserInfo teamUserInfo;
                    WebsiteUtility.Instance.TeamManagement.GetTeamUserInfo(token, identityId, teamInfo.TeamId, out teamUserInfo);
                    if (teamUserInfo == null || teamUserInfo.UserStatus != (int)TeamUserState.Enable)
                    {
                        result["errorCode"] = 4011;
                        result["result"] = docModel;
                        return;
                    }
                }

                string curFolderNamePath;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(curFolder.FolderPath, out curFolderNamePath);

                bool isExistFavorite;
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.ExistFolderFavorite(identityId, nFolderId, out isExistFavorite);

                int permissionValue;
                // Member assignments in an object initializer run in written order, so CanUpload
                // calls GetPermissionForFolder and fills permissionValue before Permission and
                // EntryPermission read it. Moving those two above CanUpload would not compile,
                // because the local would be unassigned.
                docModel.CurrentFolder = new ItemModel()
                {
                    Id = curFolder.FolderId,
                    Name = curFolder.FolderName,
                    CreateOperator = curFolder.FolderCreateOperator,
                    CreateOperatorName = curFolder.FolderCreateOperatorName,
                    CreateTime = curFolder.FolderCreateTime,
                    CurSize = curFolder.FolderSize,
                    Type = (int)FolderType.Folder,
                    Path = curFolder.FolderPath,
                    NamePath = curFolderNamePath,
                    CanUpload = GetPermissionForFolder(token, curFolder, out permissionValue).PermUploadFile,
                    RegionUrl = string.Empty,
                    IsFavour = isExistFavorite,
                    Permission = permissionValue,
                    EntryPermission = permissionValue
                };

                // Paging and sort values come from "pageIndex", "par_pageSize", "par_OrderName"
                // and "par_OrdeRule", with page 1 and size 10 as fallbacks. An empty order name
                // means no sort clause is sent.
                int pageIndex = ConvertUtils.ConvertObjectToInte32(Context.Request.Form["pageIndex"], 1);
                int pageSize = ConvertUtils.ConvertObjectToInte32(Context.Request.Form["par_pageSize"], 10);
                string orderName = System.Convert.ToString(Context.Request.Form["par_OrderName"]);
                string orderRule = System.Convert.ToString(Context.Request.Form["par_OrdeRule"]);
                int pageNum;
                int pageSizeOut;
                int totalCountOut;
                var list = GetCurFolderSubItems(token, nFolderId, pageIndex, pageSize, orderName, orderRule, out pageNum, out pageSizeOut, out totalCountOut);
                // Positive paging values reported by the server replace the requested ones.
                // totalCount is passed as reported, which is 0 when the listing returned no
                // settings or failed.
                result["pageNum"] = pageNum > 0 ? pageNum : pageIndex; //分页
                result["pageSize"] = pageSizeOut > 0 ? pageSizeOut : pageSize; //分页
                result["totalCount"] = totalCountOut; //分页
                if (list != null)
                    docModel.ItemsList = list;
            }
            catch (Exception ex)
            {
                // On an exception errorCode becomes 1, but the model is still written below with
                // whatever was filled before the failure.
                result["errorCode"] = 1;
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["result"] = docModel;
        }

        /// <summary>
        /// 获取共享记录层级目录列表
        /// </summary>
        /// <param name="result"></param>
        public void GetShareRecordList(Dictionary<string, object> result)
        {
            // Lists shares addressed to the current user, one page at a time (page 1 and size 10
            // by default), and gives each share a summary with its sharer's name, document count
            // and a model of its first document.
            ShareManageModel shareManageModel = new ShareManageModel();
            try
            {
                string token = WebsiteUtility.CurrentUserToken;
                int nPageIndex = PageHelper.GetFormValue("pageIndex", 1);
                int nPageSize = PageHelper.GetFormValue("par_pageSize", 10);
                List<EDoc2Share> outdatalist;
                int outcount;
                WebsiteUtility.Instance.ShareManagement.GetShareToMyList(
                    token,
                    nPageIndex,
                    nPageSize,
                    out outdatalist,
                    out outcount
                    );

                //convertor
                DateTime nowDate = DateTime.Now;
                foreach (EDoc2Share item in outdatalist)
                {
                    ShareInfoModel temp = new ShareInfoModel()
                    {
                        ShareId = item.ShareId,
                        UserId = item.UserId,
                        ShareName = item.ShareName,
                        ShareTime = item.ShareTime,
                        ShareBeginTime = item.ShareBeginTime,
                        ShareEndTime = item.ShareEndTime,
                        SharePermission = item.SharePermission
                    };
                    BasicInfo dto = OrgServiceFactory.UserService.GetBasicInfo(temp.UserId);
                    if (dto != null)
                        temp.ShareUserName = dto.Name;
                    // The count covers all documents in the share, while only the first document
                    // is turned into a model.
                    temp.ShareCount = item.EDoc2ShareDocList != null ? item.EDoc2ShareDocList.Count() : 0;
                    temp.ShareTime = item.ShareTime;

                    if (item.EDoc2ShareDocList != null && item.EDoc2ShareDocList.Count > 0)
                    {
                        // FirstDocModel is built only when the first entry is a folder or a file.
                        // Other entry types leave it unassigned, and a share with no documents
                        // gets an empty ItemModel.
                        int itemType = item.EDoc2ShareDocList[0].EntryType;
                        if (itemType == (int)EDoc2ShareDocEntryType.EDoc2Folder ||
                            itemType == (int)EDoc2File.FileTypeEnum.File)
                        {
                            // The fourteen arguments end in two ints, so this goes to the overload
                            // without a permission mask. A null modify time skips the time fields,
                            // and operator -1 skips the editor-name lookup.
                            temp.FirstDocModel = CreateItemModel(
                                token,
                            item.EDoc2ShareDocList[0].EntryId,
                            item.EDoc2ShareDocList[0].EntryName,
                            -1,
                            "",
                            null,
                            -1,
                            -1,
                            -1,
                            "",
                            itemType,
                            null,
                            0,
                            0);
                        }
                    }
                    else
                    {
                        temp.FirstDocModel = new ItemModel();
                    }
                    shareManageModel.ShareInfoList.Add(temp);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only; the shares converted before the failure are still
                // returned.
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["shareManageModel"] = shareManageModel;
        }

        /// <summary>
        /// 获取共享信息
        /// </summary>
        /// <param name="result"></param>
        public void GetShareInfoById(Dictionary<string, object> result)
        {
            ShareManageModel shareManageModel = new ShareManageModel();
            try
            {
                string token = WebsiteUtility.CurrentUserToken;
                // Returns one page of a share's documents, and only while the share is active: the
                // current time must be strictly after ShareBeginTime and strictly before
                // ShareEndTime.
                int shareId = PageHelper.GetFormValue("shareId", -1);
                EDoc2Share share;
                WebsiteUtility.Instance.ShareManagement.GetShareById(token, shareId, out share);
                DateTime nowDate = DateTime.Now;
                if (share != null && share.EDoc2ShareDocList != null && share.EDoc2ShareDocList.Count > 0)
                {
                    //分页判断
                    if (nowDate.CompareTo(share.ShareBeginTime) > 0 && nowDate.CompareTo(share.ShareEndTime) < 0)
                    {
                        int pageIndex = PageHelper.GetFormValue("pageIndex", 1);
                        int pageSize = PageHelper.GetFormValue("par_pageSize", 10);
                        // The start index is (pageIndex - 1) * pageSize, so page 2 of size 10
                        // starts at entry 10. A start at or beyond the document count yields an
                        // empty list.
                        int start = (pageIndex - 1) * pageSize;
                        if (start < share.EDoc2ShareDocList.Count)
                        {
                            for (int i = start; i < share.EDoc2ShareDocList.Count; i++)
                            {
                                if (shareManageModel.ItemsList.Count >= pageSize)
                                    break;//退出
                                EDoc2ShareDoc doc = share.EDoc2ShareDocList[i];
                                // Only file entries are added, and the loop keeps scanning until
                                // pageSize files are collected. Folders in the range therefore
                                // push the page further along: with 3 folders among entries 10 to
                                // 19, page 2 ends at the 10th file found. The file record is used
                                // without a null check, so any exception ends the loop through the
                                // catch below.
                                if (doc.EntryType == (int)EDoc2File.FileTypeEnum.File)
                                {
                                    IEDoc2File file = null;
                                    WebsiteUtility.Instance.DocumentManagement.GetFileById(token, doc.EntryId, out file);
                                    shareManageModel.ItemsList.Add(
                                        CreateItemModel(
                                            token,
                                        file.FileId,
                                        file.FileName,
                                        file.FileModifyOperator,
                                        "",
                                        file.FileModifyTime,
                                        file.FileCurVerId,
                                        file.FileCurSize,
                                        file.FileLastSize,
                                        file.FileLastVerNumStr,
                                        file.FileType,
                                        nowDate,
                                        file.FileState,
                                    file.SecurityLevelId));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["list"] = shareManageModel;
        }

        public void GetShareMeSubItems(Dictionary<string, object> result)
        {
            ShareManageModel shareManageModel = new ShareManageModel();
            try
            {
                // Lists the children of a folder reached through a share. A negative id returns an
                // empty model under "list".
                int nFolderId = PageHelper.GetFormValue("folderId", -1);
                if (nFolderId < 0)
                {
                    result["list"] = shareManageModel;
                    return;
                }
                IEDoc2Folder edoc2Folder = null;
                // This lookup overload takes no token, and the folder's fields are read without a
                // null check; any resulting exception is logged and the empty model returned.
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(nFolderId, out edoc2Folder);
                string currFolderName;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(edoc2Folder.FolderPath, out currFolderName);
                shareManageModel.CurrentFolder = new ItemModel()
                {
                    Id = edoc2Folder.FolderId,
                    Name = edoc2Folder.FolderName,
                    CreateOperator = edoc2Folder.FolderCreateOperator,
                    CreateOperatorName = edoc2Folder.FolderCreateOperatorName,
                    CreateTime = edoc2Folder.FolderCreateTime,
                    CurSize = edoc2Folder.FolderSize,
                    Type = (int)FolderType.Folder,
                    Path = edoc2Folder.FolderPath,
                    NamePath = currFolderName,
                };
                DateTime nowDate = DateTime.Now; //当前时间
                int nPageIndex = PageHelper.GetFormValue("pageIndex", 1);
                int nPageSize = PageHelper.GetFormValue("par_pageSize", 10);
                List<IEDoc2Folder> folderList;
                List<IEDoc2File> fileList;
                int itemCount;
                // The page size goes by reference, so the service may change it. The total item
                // count is read into itemCount but not copied into result.
                WebsiteUtility.Instance.ShareManagement.GetFolderChildren(WebsiteUtility.CurrentUserToken,
                    nFolderId,
                    nPageIndex,
                    ref nPageSize,
                    out itemCount,
                    out folderList,
                    out fileList
                    );
                foreach (var folder in folderList)
                {
                    int folderType = (int)folder.FolderType;
                    // Only regular folders and only files or shortcuts are turned into models.
                    // Each CreateItemModel call may look up the editor's name and, for shortcuts,
                    // the shortcut target, so large pages cost one or more lookups per item.
                    if (folderType == (int)EDoc2ShareDocEntryType.EDoc2Folder)
                    {
                        var folderItemModel = CreateItemModel(
                            WebsiteUtility.CurrentUserToken,
                        folder.FolderId,
                        folder.FolderName,
                        folder.FolderModifyOperator,
                        "",
                        folder.FolderModifyTime,
                        -1,
                        -1,
                        -1,
                        "",
                        folderType,
                        nowDate,
                            folder.FolderState,
                        folder.SecurityLevelId);

                        folderItemModel.ChildFolderCount = folder.FolderChildFoldersCount;
                        folderItemModel.ChildFileCount = folder.FolderChildFilesCount;
                        shareManageModel.ItemsList.Add(folderItemModel);
                    }
                }
                foreach (var file in fileList)
                {
                    int recFileType = (int)file.FileType;
                    if (recFileType == (int)EDoc2File.FileTypeEnum.File ||
                        recFileType == (int)EDoc2File.FileTypeEnum.ShortCut)
                    {
                        var fileItemMddel = CreateItemModel(
                            WebsiteUtility.CurrentUserToken,
                        file.FileId,
                        file.FileName,
                        file.FileModifyOperator,
                        "",
                        file.FileModifyTime,
                        file.FileCurVerId,
                        file.FileCurSize,
                        file.FileLastSize,
                        file.FileLastVerNumStr,
                        recFileType,
                        nowDate,
                            file.FileState,
                        file.SecurityLevelId);

                        shareManageModel.ItemsList.Add(fileItemMddel);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["list"] = shareManageModel;
        }

        /// <summary>
        /// 取消收藏
        /// </summary>
        /// <param name="result"></param>
        public void CancelFavoriteByIds(Dictionary<string, object> result)
        {
            try
            {
                // Params uses the same "id,type" entries separated by '|' as AddFavoriteByIds.
                // GetFavorites keeps only entries that are favorites now, so nothing else is
                // deleted.
                string strParams = PageHelper.GetFormValue("Params");
                if (string.IsNullOrEmpty(strParams))
                {
                    result["Msg"] = "数据丢失！";
                    return;
                }
                var strTokne = WebsiteUtility.CurrentUserToken;
                List<string> list = GetFavorites(strTokne, strParams.Split('|'));
                if (list == null || list.Count < 1)
                {
                    result["Msg"] = "没有选择收藏过的项！";
                    return;
                }

                foreach (string item in list)
                {
                    string[] arrTemp = item.Split(',');
                    // int.Parse throws on a non-numeric type. The catch only logs, so the caller
                    // then gets no Msg or Success at all, and favorites already deleted stay
                    // deleted.
                    int type = int.Parse(arrTemp[1]);
                    if (type == 1)
                        type = (int)EDoc2FavorateType.OpenBox;
                    else if (type == 2 || type == 32)
                        type = (int)EDoc2FavorateType.OpenFile;
                    // Type 1 maps to OpenBox and 2 or 32 to OpenFile; the mapped number is sent as
                    // a string along with the id. The delete call's return value is not checked,
                    // so Success is reported regardless.
                    WebsiteUtility.Instance.SystemManagement.DeleteFavoriteByIdType(strTokne, arrTemp[0], type.ToString());
                }
                result["result"] = 0;
                result["Success"] = true;
                result["Msg"] = "取消成功！";
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
            }
        }

        /// <summary>
        /// Builds the lighter ItemsModel used by the favorite views. It fills base fields, a size
        /// fallback, modify time and age, extension, editor name and shortcut target, then asks for
        /// the user's permission mask and favorite flag for files, shortcuts and folders. Other
        /// types get permission 0 and no favorite.
        /// </summary>
        private ItemsModel CreateItemsModel(string strToken, int nId, string strName, int nModifyOperator, string strEditorName, object objModifyTime, int nCurVerId, long lCurSize, long lLastSize, string strLastVerNumStr, int nType, DateTime? dtmNowDate, bool isDeleted)
        {
            ItemsModel item = new ItemsModel()
            {
                Id = nId,
                Name = strName,
                ModifyOperator = nModifyOperator,
                ModifyOperatorName = strEditorName,
                CurSize = lCurSize,
                LastVerNumStr = strLastVerNumStr,
                Type = nType,
                IsDeleted = isDeleted
            };
            // When a plain file has no current version id (0), the size shown is the last size.
            // For example curVer 0, current size -1 and last size 2048 shows 2048.
            if (item.Type == (int)EDoc2File.FileTypeEnum.File && nCurVerId == 0)
                item.CurSize = lLastSize;
            if (objModifyTime != null && !string.IsNullOrEmpty(Convert.ToString(objModifyTime)))
            {
                item.ModifyTime = Convert.ToDateTime(objModifyTime);
                if (dtmNowDate != null)
                    item.ModifyInterval = ConvertUtils.GetDateInterval(item.ModifyTime, (DateTime)dtmNowDate);
            }

            // An extension is taken when the type is not 8 and the name has a dot after its first
            // character, lower-cased: "Report.PDF" gives ".pdf", while ".profile" has its dot at
            // index 0 and gets none.
            if (!string.IsNullOrEmpty(item.Name) && item.Type != 8 && item.Name.LastIndexOf('.') > 0)
                item.ExtName = Path.GetExtension(item.Name).ToLower();
            if (item.ModifyOperator > 0 && string.IsNullOrEmpty(item.ModifyOperatorName))
            {
                BasicInfo user = OrgServiceFactory.UserService.GetBasicInfo(item.ModifyOperator);
                if (user != null)
                    item.ModifyOperatorName = user.Name;
            }
            if (item.Type == (int)EDoc2File.FileTypeEnum.ShortCut)
            {
                Dictionary<string, object> resutltDic = new Dictionary<string, object>();
                WebsiteUtility.Instance.DocumentManagement.GetShortcut(item.Id, out resutltDic);
                // The shortcut lookup's dictionary is indexed directly, so a missing "shortcut"
                // key throws KeyNotFoundException. The target's entryType is compared as text with
                // the folder and file type values to choose the ".link_folder" or ".link_file"
                // marker.
                if (resutltDic["shortcut"] != null && resutltDic["shortcut"] is Dictionary<string, object>)
                {
                    Dictionary<string, object> shortcut = resutltDic["shortcut"] as Dictionary<string, object>;
                    if (Convert.ToString(shortcut["entryType"]) == ((int)EDoc2ShareDocEntryType.EDoc2Folder).ToString())
                        item.ExtName = ".link_folder";
                    else if (Convert.ToString(shortcut["entryType"]) == ((int)EDoc2File.FileTypeEnum.File).ToString())
                        item.ExtName = ".link_file";
                    item.ShortcutToId = Convert.ToInt32(shortcut["entryId"]);
                }
            }
            int permissionValue = 0;
            bool isExistFavorite = false;
            if (item.Type == (int)EDoc2File.FileTypeEnum.File || item.Type == (int)EDoc2File.FileTypeEnum.ShortCut)
            {
                // Favorite status is checked for CurrentUser.IdentityId, while the permission mask
                // is calculated from strToken, so both must refer to the same user for the flags
                // to agree.
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(strToken, item.Id, out permissionValue);
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.ExistFileFavorite(WebsiteUtility.CurrentUser.IdentityId, item.Id, out isExistFavorite);
            }
            else if (item.Type == (int)EDoc2ShareDocEntryType.EDoc2Folder)
            {
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(strToken, item.Id, out permissionValue);
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.ExistFolderFavorite(WebsiteUtility.CurrentUser.IdentityId, item.Id, out isExistFavorite);
            }
            item.Permission = permissionValue;
            item.IsFavour = isExistFavorite;
            return item;
        }

        /// <summary>
        /// Turns one favorite target into an ItemsModel. A negative id or any type other than
        /// OpenBox or OpenFile gives null, and so does a target that cannot be found or has an
        /// unsupported folder or file type; callers skip nulls.
        /// </summary>
        private ItemsModel GetItemsModelById(string strToken, int nId, int nType, DateTime nowDate)
        {
            ItemsModel model = null;
            //entity
            if (nId < 0)
            {
                return null;
            }
            if (nType == (int)EDoc2FavorateType.OpenBox)
            {
                IEDoc2Folder folder = null;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(strToken, nId, out folder);
                if (folder != null &&
                    folder.FolderType == (int)EDoc2ShareDocEntryType.EDoc2Folder)
                {
                    // Folders pass -1 for version and sizes, so the size fallback never applies;
                    // child counts and path are added after the shared builder runs.
                    model = CreateItemsModel(strToken, folder.FolderId, folder.FolderName, folder.FolderModifyOperator,
                        "", folder.FolderModifyTime, -1, -1, -1, "",
                        folder.FolderType, nowDate, folder.IsDeleted);
                    model.ChildFolderCount = folder.FolderChildFoldersCount;
                    model.ChildFileCount = folder.FolderChildFilesCount;
                    model.Path = folder.FolderPath;
                }
            }
            else if (nType == (int)EDoc2FavorateType.OpenFile)
            {
                IEDoc2File file = null;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(strToken, nId, out file);
                if (file != null)
                {
                    if (file.FileType == (int)EDoc2File.FileTypeEnum.File ||
                        file.FileType == (int)EDoc2File.FileTypeEnum.ShortCut)
                    {
                        model = CreateItemsModel(strToken, file.FileId, file.FileName,
                            file.FileModifyOperator, "", file.FileModifyTime, file.FileCurVerId,
                            file.FileCurSize, file.FileLastSize, file.FileLastVerNumStr,
                            file.FileType, nowDate, file.IsDeleted);
                        model.Path = file.FilePath;
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// 取得收藏列表
        /// </summary>
        /// <param name="result"></param>
        public void GetFavoritesInfoList(Dictionary<string, object> result)
        {
            WxFavoritesModel favoritesModel = new WxFavoritesModel();
            try
            {
                // A "pId" of 0 or less lists the top level; a positive value lists the children of
                // that favorite group through GetSubFavoritesList. An empty token returns the
                // empty model.
                int nParentId = PageHelper.GetFormValue("pId", 0);
                string strToken = WebsiteUtility.CurrentUserToken;
                if (!String.IsNullOrEmpty(strToken))
                {
                    if (nParentId <= 0)
                    {
                        List<Dictionary<string, object>> listDic;
                        WebsiteUtility.Instance.SystemManagement.GetTopFavorites(strToken, out listDic);
                        //img item
                        foreach (var fcdItem in from fcdItem in listDic
                                                where Convert.ToString(fcdItem["fvType"]) == ((int)EDoc2ShareDocEntryType.EDoc2Folder).ToString()
                                                select fcdItem)
                        {
                            IFavoriteEntity result_ = new MelvoZa.Data.DataEntities.DmsFavoriteDataEntity()
                            {
                                FvData = Convert.ToString(fcdItem["fvData"]),
                                FvName = Convert.ToString(fcdItem["fvName"]),
                                FvType = Convert.ToInt32(fcdItem["fvType"]),
                                FvId = Convert.ToInt32(fcdItem["fvId"])
                            };
                            favoritesModel.MapNodes.Add(result_);
                        }
                        //file and folder
                        var list = from fcdItem in listDic
                                   where Convert.ToString(fcdItem["fvType"]) != ((int)EDoc2ShareDocEntryType.EDoc2Folder).ToString()
                                   orderby fcdItem["fvType"] descending
                                   select fcdItem;
                        DateTime nowDate = DateTime.Now;
                        foreach (var fcdItem in list)
                        {
                            // This is an unboxing cast, so fvType must be stored as a boxed int;
                            // any other stored type throws InvalidCastException. The empty catch
                            // below then silently returns the partly filled model.
                            var fvType = (int)fcdItem["fvType"];
                            if (fvType == (int)EDoc2FavorateType.OpenFile ||
                                fvType == (int)EDoc2FavorateType.OpenBox)
                            {
                                ItemsModel itemModel = GetItemsModelById(strToken,
                            int.Parse(fcdItem["fvData"].ToString()), fvType, nowDate);

                            if (itemModel != null)
                                favoritesModel.ItemModel.Add(itemModel);
                            }
                        }
                    }
                    else
                    {
                        favoritesModel.ItemModel = GetSubFavoritesList(nParentId, strToken);
                    }
                    //分页
                    int pageIndex = PageHelper.GetFormValue("pageIndex", 1);
                    // The page size comes from "par_pageSize" and falls back to "par_rowCount"
                    // (default 10) when it is missing or not positive. Paging runs after the full
                    // lists are built.
                    int pageSize = PageHelper.GetFormValue("par_pageSize", 0);
                    if (pageSize <= 0)
                    {
                        pageSize = PageHelper.GetFormValue("par_rowCount", 10);
                    }
                    PagingSubFavoritesList(pageIndex, pageSize, favoritesModel);
                }
            }
            catch (Exception)
            { }
            result["list"] = favoritesModel;
        }

        /// <summary>
        /// Loads the favorites under one parent group, ordered by FvType descending, and converts
        /// each to an ItemsModel. Entries whose target is gone or unsupported are skipped; FvData
        /// must be numeric or int.Parse throws.
        /// </summary>
        private List<ItemsModel> GetSubFavoritesList(int parentId, string strToken)
        {
            List<ItemsModel> list = new List<ItemsModel>();
            if (String.IsNullOrEmpty(strToken))
                return list;
            List<IFavoriteEntity> listFavoriteEntity;
            WebsiteUtility.Instance.SystemManagement.GetFavoritesByParentId(strToken, parentId,0, out listFavoriteEntity);
            var dicFoldersList = from feItem in listFavoriteEntity
                                 orderby feItem.FvType descending
                                 select feItem;
            DateTime nowDate = DateTime.Now;
            foreach (var fcdItem in dicFoldersList)
            {
                ItemsModel itemModel = GetItemsModelById(strToken, int.Parse(fcdItem.FvData), fcdItem.FvType, nowDate);
                if (itemModel != null)
                    list.Add(itemModel);
            }
            return list;
        }

        /// <summary>
        /// Pages MapNodes and ItemModel as one joined sequence, nodes first, and replaces both
        /// lists with the page's slice. Example with 3 nodes, 10 items and page size 5: page 1
        /// takes nodes 0-2 and items 0-1, page 2 takes items 2-6, and page 4 starts at 15, beyond
        /// the 13 total, so both lists become empty.
        /// </summary>
        private void PagingSubFavoritesList(int nPageIndex, int nPageCount, WxFavoritesModel favoritesModel)
        {
            List<IFavoriteEntity> tempNode = new List<IFavoriteEntity>();
            List<ItemsModel> tempitem = new List<ItemsModel>();
            int start = (nPageIndex - 1) * nPageCount;   //起始分页压入列表位置
            if (favoritesModel != null && start < (favoritesModel.MapNodes.Count + favoritesModel.ItemModel.Count))
            {
                if (start < favoritesModel.MapNodes.Count)
                {
                    for (int i = start; i < favoritesModel.MapNodes.Count; i++)
                    {
                        IFavoriteEntity node = favoritesModel.MapNodes[i];
                        if (tempNode.Count >= nPageCount)
                            break;
                        tempNode.Add(node);
                    }
                }
                // The item start equals the overall start minus the node count, (pageIndex * count
                // - nodes - count), clamped at 0 so that a page which began among the nodes
                // continues with item 0.
                start = nPageIndex * nPageCount - favoritesModel.MapNodes.Count - nPageCount;
                start = start < 0 ? 0 : start;
                for (int i = start; i < favoritesModel.ItemModel.Count; i++)
                {
                    // The limit counts nodes and items together, so a page never exceeds
                    // nPageCount entries in total. A page size of 0 or less adds nothing.
                    if (tempNode.Count + tempitem.Count >= nPageCount)
                        break;
                    ItemsModel item = favoritesModel.ItemModel[i];
                    tempitem.Add(item);
                }
            }
            favoritesModel.MapNodes = tempNode;
            favoritesModel.ItemModel = tempitem;
        }

        /// <summary>
        /// 获取收藏文件夹子文件
        /// </summary>
        /// <param name="result"></param>
        public void GetFavoriteSubItems(Dictionary<string, object> result)
        {
            WxFavoritesModel detailModel = new WxFavoritesModel();
            try
            {
                // A negative folder id gives result -1 and no "list" entry; other paths always end
                // with result 0, even after a logged exception.
                int nFolderId = PageHelper.GetFormValue("folderId", -1);
                if (nFolderId < 0)
                {
                    result["result"] = -1;
                    return;
                }
                string token = WebsiteUtility.CurrentUserToken;
                IEDoc2Folder curFolder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, nFolderId, out curFolder);
                //解析路径
                string curFolderNamePath;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(curFolder.FolderPath, out curFolderNamePath);
                detailModel.CurrentFolder = new ItemsModel()
                {
                    Id = curFolder.FolderId,
                    Name = curFolder.FolderName,
                    CreateOperator = curFolder.FolderCreateOperator,
                    CreateOperatorName = curFolder.FolderCreateOperatorName,
                    CreateTime = curFolder.FolderCreateTime,
                    CurSize = curFolder.FolderSize,
                    Type = (int)FolderType.Folder,
                    Path = curFolder.FolderPath,
                    NamePath = curFolderNamePath
                };
                DateTime nowDate = DateTime.Now; //当前时间
                IDocListInfo folderDocListInfo;
                int nPageIndex = PageHelper.GetFormValue("pageIndex", 1);
                int nPageSize = PageHelper.GetFormValue("par_pageSize", 0);
                if (nPageSize <= 0)
                {
                    nPageSize = PageHelper.GetFormValue("par_rowCount", 10);
                }
                // Paging is sent to the service as a small XML argument. The service returns
                // folder and file records as dictionaries keyed by field name, read below with
                // Convert.
                string args = string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize></GetListArgs>", nPageIndex, nPageSize);
                WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(token, nFolderId, 0, args, out folderDocListInfo, false);
                //子目录
                foreach (IDictionary<string, object> fcdItem in folderDocListInfo.FoldersInfo)
                {
                    int itemType = Convert.ToInt32(fcdItem["folderType"]);
                    if (itemType == (int)EDoc2ShareDocEntryType.EDoc2Folder)
                    {
                        int folderId = Convert.ToInt32(fcdItem["id"]);
                        string folderName = Convert.ToString(fcdItem["name"]);
                        int modifyOperator = Convert.ToInt32(fcdItem["editorId"]);
                        string modifyOperatorName = Convert.ToString(fcdItem["editorName"]);
                        object modifyTime = fcdItem["modifyTime"];
                        ItemsModel item = CreateItemsModel(token, folderId, folderName, modifyOperator,
                            modifyOperatorName, modifyTime, -1, -1, -1, "", itemType, nowDate, false);
                        item.ChildFolderCount = Convert.ToInt32(fcdItem["childFolderCount"]);
                        item.ChildFileCount = Convert.ToInt32(fcdItem["childFileCount"]);
                        item.Path = Convert.ToString(fcdItem["path"]);
                        detailModel.ItemModel.Add(item);
                    }
                }
                //子文件
                foreach (IDictionary<string, object> fcdItem in folderDocListInfo.FilesInfo)
                {
                    // Only files and shortcuts are listed. lastVerId is passed as the current
                    // version id and the same size as both current and last size, so the builder's
                    // size fallback always shows this value.
                    int fileType = Convert.ToInt32(fcdItem["fileType"]);
                    if (fileType == (int)EDoc2File.FileTypeEnum.File ||
                            fileType == (int)EDoc2File.FileTypeEnum.ShortCut)
                    {
                        int fileID = Convert.ToInt32(fcdItem["id"]);
                        string fileName = Convert.ToString(fcdItem["name"]);
                        int editorId = Convert.ToInt32(fcdItem["editorId"]);
                        string editorName = Convert.ToString(fcdItem["editorName"]);
                        object modifyTime = fcdItem["modifyTime"];
                        int curVerId = Convert.ToInt32(fcdItem["lastVerId"]);
                        long size = Convert.ToInt64(fcdItem["size"]);
                        string lastVerNumStr = Convert.ToString(fcdItem["lastVerNumStr"]);
                        ItemsModel item = CreateItemsModel(token, fileID, fileName, editorId,
                            editorName, modifyTime, curVerId, size, size, lastVerNumStr, fileType, nowDate, false);
                        item.Path = Convert.ToString(fcdItem["path"]);
                        detailModel.ItemModel.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["result"] = 0;
            result["list"] = detailModel;
        }

        #endregion

        #region 取消收藏

        /// <summary>
        /// Mirror of GetNotFavorites for removal: keeps "id,type" entries whose folder (type 1) or
        /// file (type 2 or 32) is a favorite of the token's user now. Other types are dropped, and
        /// int.Parse throws on a non-numeric type.
        /// </summary>
        private List<string> GetFavorites(string strToken, string[] paramList)
        {
            List<string> list = new List<string>();
            foreach (string str in paramList)
            {
                string[] arrTemp = str.Split(',');
                int type = int.Parse(arrTemp[1]);
                if (type == 1)
                {
                    if (WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(strToken, arrTemp[0]))
                        list.Add(str);
                }
                else if (type == 2 || type == 32)
                {
                    if (WebsiteUtility.Instance.SystemManagement.ExistFileFavor(strToken, arrTemp[0]))
                        list.Add(str);
                }
            }
            return list;
        }

        #endregion

        #region 权限

        protected void GetPermCategoryList(Dictionary<string, object> result)
        {
            List<PermCategory> permCategories;
            string lang = WebsiteUtility.CurUserLanguage;
            // Folder categories are requested first and file categories second, and each list is
            // stored only when its call succeeds. result["result"] holds only the second call's
            // code, so a folder-side failure followed by file-side success still reports success.
            int code = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, (int)EDoc2ShareDocEntryType.EDoc2Folder, lang, out permCategories);
            if (code == (int)EDocErrorCode.Success)
                result["folderPermCategories"] = permCategories;
            code = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, (int)EDoc2File.FileTypeEnum.File, lang, out permCategories);
            if (code == (int)EDocErrorCode.Success)
                result["filePermCategories"] = permCategories;
            result["result"] = code;
        }

        #endregion

        #region 搜索


        protected void GetSearchListByKey(Dictionary<string, object> result)
        {
            string strRet = "";
            try
            {
                // Both "searchFolderId" and "searchKey" are required. The early return inside try
                // leaves the method at once, so in that case the final "result" assignment does
                // not run and result gets no entries.
                string strSearchFolderId = (string)Context.Request.Form["searchFolderId"];
                string strSearchKey = (string)Context.Request.Form["searchKey"];
                if (string.IsNullOrEmpty(strSearchFolderId) || string.IsNullOrEmpty(strSearchKey))
                {
                    strRet = ("{}");
                    return;
                }
                int nPageIndex = ConvertUtils.ConvertObjectToInte32(Context.Request.Form["pageIndex"], 1);
                // Search pages default to 15 entries, unlike the other listings; on success
                // "result" carries the empty string.
                int nPageSize = ConvertUtils.ConvertObjectToInte32(Context.Request.Form["par_pageSize"], 15);

                result["searchResult"] = GetSearchResultByParams(strSearchFolderId, strSearchKey, nPageIndex, nPageSize);
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["result"] = strRet;
        }

        /// <summary>
        /// An empty folder id is replaced with "1". Entries of DocumentList are read as
        /// dictionaries keyed "DocType", "Id", "Name" and so on; only files and shortcuts become
        /// items, built without a permission mask and with state and security level 0.
        /// </summary>
        public SearchJsonResult GetSearchResultByParams(string strFolderId,
            string strSearchKey,
            int nPageIndex,
            int nPageSize)
        {
            var nUserHostAddress = WebsiteUtility.UserHostAddress;
            var strToken = WebsiteUtility.CurrentUserToken;
            if (string.IsNullOrEmpty(strFolderId))
                strFolderId = "1";
            SearchJsonResult searchResult = MelvoZa.Common.JsonHelper.JosnDeserialize<SearchJsonResult>("", new SearchJsonResult());
            if (searchResult != null && searchResult.DocumentList != null && searchResult.DocumentList.Count > 0)
            {
                DateTime nowDate = DateTime.Now; //当前时间
                foreach (var item in searchResult.DocumentList)
                {
                    Dictionary<string, object> dicItem = item as Dictionary<string, object>;
                    int docType = System.Convert.ToInt32(dicItem["DocType"]);
                    if (docType == (int)EDoc2File.FileTypeEnum.File || docType == (int)EDoc2File.FileTypeEnum.ShortCut)
                    {//文件
                        var model = CreateItemModel(strToken,
                            System.Convert.ToInt32(dicItem["Id"]),
                            System.Convert.ToString(dicItem["Name"]),
                            System.Convert.ToInt32(dicItem["EditorId"]),
                            System.Convert.ToString(dicItem["EditorName"]),
                            System.Convert.ToString(dicItem["ModifyTime"]),
                            System.Convert.ToInt32(dicItem["CurVerId"]),
                            System.Convert.ToInt64(dicItem["CurSize"]),
                            System.Convert.ToInt64(dicItem["Size"]),
                            System.Convert.ToString(dicItem["LastVerNumStr"]),
                            docType,
                            nowDate,
                            0,
                            0);
                        searchResult.ItemsList.Add(model);
                    }
                }
            }
            return searchResult;
        }

        protected void GetSearchResultListByMobile(Dictionary<string, object> result)
        {
            // The search area defaults to "CUR", the current folder. Only the file name field is
            // searched, searchType -1 asks for folders and files mixed, and "true" asks for like
            // matching.
            string searchArea = PageHelper.GetFormValue("searchArea", "CUR");//搜索区域,分为全部及当前文件夹
            string strSearchField = "filename";//搜索的字段名称，多个用逗号分开,如filename,filecontent
            int searchType = -1;//搜索类型 1文件夹搜索   2：文件搜索  其他：文件夹及文件混合搜索
            string keyWord = PageHelper.GetFormValue("searchKey");//搜索关键词
            string strLike = "true";//是否为like搜索，即是否需要分词,true like搜索   false精确搜索
            string strSearchFolderId = PageHelper.GetFormValue("searchFolderId");
            int currentFolderId;
            // A folder id that does not parse as an int returns at once, leaving result without
            // any entries.
            if (!int.TryParse(strSearchFolderId, out currentFolderId))
            {
                return;
            }
            string strCondition = null;
            string strGetListArgs = string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize></GetListArgs>", PageHelper.GetFormValue("pageIndex", 1), PageHelper.GetFormValue("par_pageSize", 10));
            if (strGetListArgs == null)
                strGetListArgs = "";
            string lang = "0";

            bool blLike;
            if (!bool.TryParse(strLike, out blLike))
                blLike = true;
            string[] searchField;
            if (!string.IsNullOrEmpty(strSearchField))
                searchField = strSearchField.Split(',');
            else
                searchField = "filename,filecontent".Split(',');

            int startNum;
            // The value named lang is the string "0", so startNum always parses to 0 and is echoed
            // back under "startNum".
            if (!int.TryParse(lang, out startNum))
                startNum = 0;

            //搜索结果显示数目
            int resultCount = WebsiteUtility.InstanceConfig.SearchPageSize;
            int realEnd = 0;
            int resultCode = 0;
            strCondition = GetCondition(searchArea, searchField, blLike, strSearchFolderId, keyWord);
            IDocListInfo outDocListInfo = null;
            // The search returns up to SearchPageSize results from configuration. An "endNum" in
            // the returned settings replaces the realEnd value filled by the call.
            resultCode = WebsiteUtility.Instance.SearchManagement.FileSearch(WebsiteUtility.CurrentUserToken, strCondition, searchType, strGetListArgs, startNum, resultCount, ref realEnd, ref outDocListInfo, "File");
            if (outDocListInfo != null && outDocListInfo.Settings != null && ((Dictionary<string, object>)outDocListInfo.Settings).ContainsKey("endNum"))
            {
                realEnd = int.Parse(((Dictionary<string, object>)outDocListInfo.Settings)["endNum"].ToString());
            }
            #region 如果是文件夹显示公司，将PublicRoot换成multiLan中的公司，Personal换成multiLan中的个人
            if (outDocListInfo != null && outDocListInfo.FilesInfo != null)
            {
                for (int i = 0; i < outDocListInfo.FilesInfo.Count; i++)
                {
                    if (outDocListInfo.FilesInfo[i].ContainsKey("relativePath") && outDocListInfo.FilesInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        // Replace substitutes every "PublicRoot" in the path, not only the leading
                        // one, with the localised company label.
                        outDocListInfo.FilesInfo[i]["relativePath"] = outDocListInfo.FilesInfo[i]["relativePath"].ToString().Replace("PublicRoot", SR.GetString("docFuncCompany"));
                    }
                    if (outDocListInfo.FilesInfo[i].ContainsKey("relativePath") && outDocListInfo.FilesInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        outDocListInfo.FilesInfo[i]["relativePath"] = outDocListInfo.FilesInfo[i]["relativePath"].ToString().Replace("PersonalRoot", SR.GetString("docFuncPersonal"));
                        string relativePath = outDocListInfo.FilesInfo[i]["relativePath"].ToString();
                        relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                        if (relativePath.IndexOf('\\') > 0)
                        {
                            relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                            outDocListInfo.FilesInfo[i]["relativePath"] = SR.GetString("docFuncPersonal") + "\\" + relativePath;
                        }
                        else
                        {
                            outDocListInfo.FilesInfo[i]["relativePath"] = SR.GetString("docFuncPersonal");
                        }
                    }
                }
            }
            if (outDocListInfo != null && outDocListInfo.FoldersInfo != null)
            {
                for (int i = 0; i < outDocListInfo.FoldersInfo.Count; i++)
                {
                    // Unlike the file loop, folder entries are expected to have "relativePath" and
                    // "name"; a missing key throws KeyNotFoundException, which is not caught in
                    // this method.
                    if (outDocListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        outDocListInfo.FoldersInfo[i]["relativePath"] = outDocListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PublicRoot", SR.GetString("docFuncCompany"));
                    }
                    if (outDocListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        outDocListInfo.FoldersInfo[i]["relativePath"] = outDocListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PersonalRoot", SR.GetString("docFuncPersonal"));
                        string relativePath = outDocListInfo.FoldersInfo[i]["relativePath"].ToString();
                        relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                        if (relativePath.IndexOf('\\') > 0)
                        {
                            relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                            outDocListInfo.FoldersInfo[i]["relativePath"] = SR.GetString("docFuncPersonal") + "\\" + relativePath;
                        }
                        else
                        {
                            // A folder directly under a personal root shows its own name when its
                            // parent is not the caller's top personal folder; otherwise, or when
                            // the lookup fails, it shows the personal label. Missing ids parse to
                            // 0 and skip the lookup.
                            outDocListInfo.FoldersInfo[i]["relativePath"] = SR.GetString("docFuncPersonal");
                            string relativeName = string.Empty;
                            int.TryParse(outDocListInfo.FoldersInfo[i]["id"].ToString(), out int folderid);
                            int.TryParse(outDocListInfo.FoldersInfo[i]["parentFolderId"].ToString(), out int parentFolderId);
                            try
                            {
                                IEDoc2Folder pfolder = null;
                                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolder(WebsiteUtility.CurrentUserToken, ref pfolder);
                                if (parentFolderId != pfolder.FolderId && folderid > 0)
                                {
                                    IEDoc2Folder tfolder;
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderid, out tfolder);
                                    if (tfolder != null)
                                    {
                                        relativeName = tfolder.FolderName;
                                    }
                                }
                            }
                            catch (Exception ex) 
                            {
                                // A failed lookup, including a null top personal folder, is only
                                // logged and falls back to the personal label.
                                LogManager.Error(string.Empty, "GetMapSearchResultList : search folder error : " + ex.Message);
                            }
                            outDocListInfo.FoldersInfo[i]["name"] = string.IsNullOrEmpty(relativeName) ? SR.GetString("docFuncPersonal") : relativeName;
                        }
                    }
                    if (outDocListInfo.FoldersInfo[i]["name"].ToString().StartsWith("PublicRoot"))
                    {
                        outDocListInfo.FoldersInfo[i]["name"] = outDocListInfo.FoldersInfo[i]["name"].ToString().Replace("PublicRoot", SR.GetString("docFuncCompany"));
                    }
                }
            }
            #endregion
            result["docListInfo"] = outDocListInfo;
            result["endNum"] = realEnd;
            result["startNum"] = startNum;
            result["result"] = resultCode;
        }

        /// <summary>
        /// Builds the XML search condition. ALL limits the query to the company root or the
        /// caller's personal root, CUR limits it to the given folder id, and any other area adds no
        /// search string. The key is inserted into the query text and the CDATA sections as given,
        /// without escaping.
        /// </summary>
        private string GetCondition(string searchArea, string[] searchField, bool isLike, string curFolderId, string searchContent)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<?xml version=\"1.0\" encoding=\"utf - 8\"?>");

            string fileNamePart = "";
            StringBuilder searchConditionBuilder = new StringBuilder();


            switch (searchArea)
            {
                case "ALL":
                    foreach (var item in searchField)
                    {
                        // Each field adds "field:(key) OR ", with the key in double quotes for
                        // like searches, and the last three characters then remove the trailing
                        // "OR ". For example filename with key abc gives 'filename:("abc") '. At
                        // least one field is required: with none, Substring gets a negative length
                        // and throws.
                        fileNamePart += string.Format("{0}:({1}) OR ", item, isLike ? "\"" + searchContent + "\"" : searchContent);
                    }
                    fileNamePart = fileNamePart.Substring(0, fileNamePart.Length - 3);
                    int personalfolderid;
                    WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(WebsiteUtility.CurrentUserToken, out personalfolderid);
                    searchConditionBuilder.Append(string.Format("<SearchString><![CDATA[+({0})+ (filepath:({1}) OR filepath:({2}))]]></SearchString>",
                                                                fileNamePart,
                                                                WebsiteUtility.Instance.TopPublicFolderId,
                                                                personalfolderid));
                    break;
                case "CUR":
                    foreach (var item in searchField)
                    {
                        fileNamePart += string.Format("{0}:({1}) OR ", item, isLike ? "\"" + searchContent + "\"" : searchContent);
                    }
                    fileNamePart = fileNamePart.Substring(0, fileNamePart.Length - 3);
                    searchConditionBuilder.Append(string.Format("<SearchString><![CDATA[+({0})+ filepath:({1})]]></SearchString>", fileNamePart, curFolderId));
                    break;
                default: break;
            }

            StringBuilder conditionsBuilder = new StringBuilder();

            // Only "filecontent" and "filename" (any letter case) add structured conditions; other
            // field names appear in the query string only.
            foreach (var item in searchField)
            {
                switch (item.ToLower())
                {
                    case "filecontent":
                        conditionsBuilder.Append(string.Format("<condition><id>FileContent</id><type/><compare/><relation/><value1><![CDATA[{0}]]></value1><value2><![CDATA[]]></value2></condition>", searchContent));
                        break;
                    case "filename":
                        conditionsBuilder.Append(string.Format("<condition><id>FileName</id><type/><compare/><relation/><value1><![CDATA[{0}]]></value1><value2><![CDATA[]]></value2></condition>", searchContent));
                        break;
                }
            }

            searchConditionBuilder.Append("<SearchType>MixFile</SearchType>");
            searchConditionBuilder.Append("<SearchHistory>False</SearchHistory>");
            searchConditionBuilder.Append("<SearchSort>default</SearchSort>");
            searchConditionBuilder.Append("<SearchFacetField>facetfilepath,fileextname</SearchFacetField>");
            searchConditionBuilder.Append("<SearchFacetLength>2</SearchFacetLength>");
            searchConditionBuilder.Append("<SearchFacetQuery></SearchFacetQuery>");
            // The fixed settings request a mixed file search without history, default sort and two
            // facets, then search string and conditions are wrapped as
            // <Search><SearchCondition>…</SearchCondition><conditions>…</conditions></Search>.
            stringBuilder.AppendFormat("<Search><SearchCondition>{0}</SearchCondition><conditions>{1}</conditions></Search>", searchConditionBuilder, conditionsBuilder);
            return stringBuilder.ToString();
        }
        #endregion

        #region 帮助方法

        /// <summary>
        /// Fetches one page of a folder's children and converts folders, files and shortcuts into
        /// ItemModel entries with permission flags and favorite status. Page number, size and total
        /// come from the returned settings. The out values are zeroed first so they are defined
        /// even when the empty catch swallows an error.
        /// </summary>
        private List<ItemModel> GetCurFolderSubItems(string strToken, int nFolderId, int nPageIndex, int nPageSize, string strOrderName, string strOrderRule, out int pageNum, out int pageSize, out int totalCount)
        {
            List<ItemModel> docModelList = new List<ItemModel>();
            pageNum = pageSize = totalCount = 0;
            try
            {
                // The sort clause is added only when an order name is given, for example
                // "<SortInfoName>basic:name</SortInfoName><SortDesc>rule</SortDesc>"; the rule is
                // inserted as given.
                string strSortXml = string.IsNullOrEmpty(strOrderName) ? "" : "<SortInfoName>basic:" + strOrderName + "</SortInfoName><SortDesc>" + strOrderRule + "</SortDesc>";
                string strArgs = string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize>{2}</GetListArgs>", nPageIndex, nPageSize, strSortXml);
                IDocListInfo outDocListInfo;
                WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(strToken, nFolderId, 0, strArgs, out outDocListInfo, false);
                DateTime nowDate = DateTime.Now; //当前时间
                int userId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(WebsiteUtility.CurrentUserToken);

                //用户文件夹
                if (outDocListInfo != null)
                {
                    foreach (var fcdItem in outDocListInfo.FoldersInfo)
                    {
                        int itemType = System.Convert.ToInt32(fcdItem["folderType"]);
                        if (System.Convert.ToInt32(fcdItem["folderType"]) == (int)EDoc2ShareDocEntryType.EDoc2Folder)
                        {
                            // Passing the record's permission as a long and "folder" as a string
                            // selects the overload that also sets the capability flags, Permission
                            // and EntryPermission.
                            var model = CreateItemModel(WebsiteUtility.CurrentUserToken,
                                System.Convert.ToInt32(fcdItem["id"]),
                                System.Convert.ToString(fcdItem["name"]),
                                System.Convert.ToInt32(fcdItem["editorId"]),
                                System.Convert.ToString(fcdItem["editorName"]),
                                fcdItem["modifyTime"],
                                -1,
                                -1,
                                -1,
                                "",
                                itemType,
                                nowDate,
                                System.Convert.ToInt64(fcdItem["permission"]),
                                "folder",
                                System.Convert.ToInt32(fcdItem["state"]),
                                System.Convert.ToInt32(fcdItem["securityLevelId"]));

                            model.ChildFolderCount = System.Convert.ToInt32(fcdItem["childFolderCount"]);
                            model.ChildFileCount = System.Convert.ToInt32(fcdItem["childFileCount"]);

                            bool isExistFavorite;
                            // Each item costs one favorite lookup for the user resolved from the
                            // token; large pages therefore issue one extra call per row.
                            WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.ExistFolderFavorite(userId, System.Convert.ToInt32(fcdItem["id"]), out isExistFavorite);
                            model.IsFavour = isExistFavorite;

                            docModelList.Add(model);
                        }
                    }
                    //用户文件
                    foreach (var fcdItem in outDocListInfo.FilesInfo)
                    {
                        int nFileType = System.Convert.ToInt32(fcdItem["fileType"]);
                        if (nFileType == (int)EDoc2File.FileTypeEnum.File || nFileType == (int)EDoc2File.FileTypeEnum.ShortCut)
                        {
                            var model = CreateItemModel(WebsiteUtility.CurrentUserToken,
                                System.Convert.ToInt32(fcdItem["id"]),
                                System.Convert.ToString(fcdItem["name"]),
                                System.Convert.ToInt32(fcdItem["editorId"]),
                                System.Convert.ToString(fcdItem["editorName"]),
                                fcdItem["modifyTime"],
                                System.Convert.ToInt32(fcdItem["lastVerId"]),
                                System.Convert.ToInt64(fcdItem["size"]),
                                System.Convert.ToInt64(fcdItem["size"]),
                                System.Convert.ToString(fcdItem["lastVerNumStr"]),
                                nFileType,
                                nowDate,
                                System.Convert.ToInt64(fcdItem["permission"]),
                                "file",
                            System.Convert.ToInt32(fcdItem["state"]),
                                System.Convert.ToInt32(fcdItem["securityLevelId"])
                                );
                            bool isExistFavorite;
                            WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.ExistFileFavorite(userId, System.Convert.ToInt32(fcdItem["id"]), out isExistFavorite);
                            model.IsFavour = isExistFavorite;

                            //update: 查询共享权限
                            if (nFileType == (int)EDoc2File.FileTypeEnum.ShortCut)
                            {
                                int entryPermission = 0;
                                object objShortcut;
                                if (fcdItem.TryGetValue("shortcut", out objShortcut))
                                {
                                    Dictionary<string, object> dictShortcut = objShortcut as Dictionary<string, object>;
                                    object objPermission;
                                    if (dictShortcut != null && dictShortcut.TryGetValue("entryPermission", out objPermission))
                                    {
                                        int.TryParse(objPermission.ToString(), out entryPermission);
                                    }
                                }
                                model.EntryPermission = entryPermission;
                            }

                            docModelList.Add(model);
                        }
                    }

                    if (outDocListInfo.Settings != null)
                    {
                        pageNum = GetDicValue(outDocListInfo.Settings, "pageNum");
                        pageSize = GetDicValue(outDocListInfo.Settings, "pageSize");
                        totalCount = GetDicValue(outDocListInfo.Settings, "totalCount");
                    }
                }
            }
            catch (Exception)
            { }
            return docModelList;
        }

        /// <summary>
        /// Reads an integer setting: a missing key or unparsable text gives 0, so "12" gives 12 and
        /// "abc" gives 0. A null value makes ToString throw.
        /// </summary>
        private static int GetDicValue(IDictionary<string, object> dic, string key)
        {
            int val = 0;
            if (dic.ContainsKey(key))
            {
                int.TryParse(dic[key].ToString(), out val);
            }
            return val;
        }

        /// <summary>
        /// This overload is chosen when a long mask and a string follow the date. It first fills
        /// base fields through the int-only overload, which is a different method and not a
        /// recursive call, then derives capability flags from perm.
        /// </summary>
        private ItemModel CreateItemModel(string strToken, int nId, string strName, int nModifyOperator, string strEditorName, object objModifyTime, int nCurVerId, long lCurSize, long lLastSize, string strLastVerNumStr, int nType, DateTime? dtmNowDate, long perm, string type, int state = 0, int securityLevelId = 0, bool isDeleted = false)
        {
            var doc = CreateItemModel(strToken, nId, strName, nModifyOperator, strEditorName, objModifyTime,
                        nCurVerId, lCurSize, lLastSize, strLastVerNumStr, nType, dtmNowDate, state, securityLevelId);

            #region permissions
            var isAddFavorite = false;
            var isCanShare = false;
            var isCanChain = false;
            var isCanOutpublish = false;

            // Adding a favorite and sending an internal link both need ModifyProperty or
            // ViewEntry; sharing needs the DocPermission Share bit.
            if ((perm & (int)DocPermission.ModifyProperty).Equals((int)DocPermission.ModifyProperty) ||
                (perm & (int)DocPermission.ViewEntry).Equals((int)DocPermission.ViewEntry))
            {
                isAddFavorite = true;
            }

            if ((perm & (int)DocPermission.ModifyProperty).Equals((int)DocPermission.ModifyProperty) ||
                (perm & (int)DocPermission.ViewEntry).Equals((int)DocPermission.ViewEntry))
            {
                isCanChain = true;
            }

            if ((perm & (int)DocPermission.Share).Equals((int)DocPermission.Share))
            {
                isCanShare = true;
            }

            // Outgoing publishing is judged with DocPermMask, as in GetPermissionForFolder: either
            // its Share bit or its OutgoingPublish bit is enough.
            if ((perm & (int)DocPermMask.Share).Equals((int)DocPermMask.Share) ||
                (perm & (int)DocPermMask.OutgoingPublish).Equals((int)DocPermMask.OutgoingPublish))
            {
                isCanOutpublish = true;
            }

            // The long mask is cast to int, so only its low 32 bits are stored in Permission and
            // EntryPermission.
            doc.Permission = (int)perm;

            doc.EntryPermission = (int)perm;

            #endregion

            doc.CanAddFavorite = isAddFavorite;
            doc.CanShare = isCanShare;
            doc.CanChain = isCanChain;
            doc.CanOutpublish = isCanOutpublish;

            doc.IsDeleted = isDeleted;
            return doc;
        }

        /// <summary>
        /// Fills base display fields. The editor name is looked up only when a token is given, the
        /// operator id is positive and no name was passed. Sizes fall back to the last size for
        /// version-less files, and the modify time is parsed along with its age relative to
        /// dtmNowDate.
        /// </summary>
        private ItemModel CreateItemModel(string strToken, int nId, string strName, int nModifyOperator, string strEditorName, object objModifyTime, int nCurVerId, long lCurSize, long lLastSize, string strLastVerNumStr, int nType, DateTime? dtmNowDate, int state = 0, int securityLevelId = 0)
        {
            ItemModel model = new ItemModel()
            {
                Id = nId,
                Name = strName,
                ModifyOperator = nModifyOperator,
                ModifyOperatorName = strEditorName,
                CurSize = lCurSize,
                LastVerNumStr = strLastVerNumStr,
                Type = nType,
                State = state,
                SecurityLevelId = securityLevelId
            };
            if (!string.IsNullOrEmpty(strToken) && model.ModifyOperator > 0 && string.IsNullOrEmpty(model.ModifyOperatorName))
            {
                BasicInfo user = OrgServiceFactory.UserService.GetBasicInfo(model.ModifyOperator);
                if (user != null)
                    model.ModifyOperatorName = user.Name;
            }

            if (model.Type == (int)EDoc2File.FileTypeEnum.File && nCurVerId == 0)
                model.CurSize = lLastSize;
            if (objModifyTime != null && !string.IsNullOrEmpty(Convert.ToString(objModifyTime)))
            {
                model.ModifyTime = Convert.ToDateTime(objModifyTime);
                if (dtmNowDate != null)
                    model.ModifyInterval = ConvertUtils.GetDateInterval(model.ModifyTime, (DateTime)dtmNowDate);
            }
            // The readable size string is made after the fallback, so it matches the CurSize
            // finally stored.
            model.CurSizeStr = CommonFunctions.DisposeFileSize(model.CurSize);
            // Unlike CreateItemsModel, an extension is taken only for the plain file type, so
            // folders with dots in their names get none.
            if (!string.IsNullOrEmpty(model.Name) && model.Type == (int)EDoc2File.FileTypeEnum.File && model.Name.LastIndexOf('.') > 0)
                model.ExtName = System.IO.Path.GetExtension(model.Name).ToLower();

            if (model.Type == (int)EDoc2File.FileTypeEnum.ShortCut)
            {
                Dictionary<string, object> resutltDic = new System.Collections.Generic.Dictionary<string, object>();
                WebsiteUtility.Instance.DocumentManagement.GetShortcut(model.Id, out resutltDic);
                // As in CreateItemsModel, a missing "shortcut" key throws KeyNotFoundException; a
                // present entry sets the link marker and the target id.
                if (resutltDic["shortcut"] != null && resutltDic["shortcut"] is Dictionary<string, object>)
                {
                    Dictionary<string, object> shortcut = resutltDic["shortcut"] as Dictionary<string, object>;
                    if (Convert.ToString(shortcut["entryType"]) == ((int)EDoc2ShareDocEntryType.EDoc2Folder).ToString())
                        model.ExtName = ".link_folder";
                    else if (Convert.ToString(shortcut["entryType"]) == ((int)EDoc2File.FileTypeEnum.File).ToString())
                        model.ExtName = ".link_file";
                    model.ShortcutToId = Convert.ToInt32(shortcut["entryId"]);
                }
            }
            return model;
        }
        #endregion

        protected void GetFileById(Dictionary<string, object> result)
        {
            ItemModel modelReturn = null;
            // The file id is read with PageHelper.GetRequestValue, with -1 as the fallback; a
            // negative id returns errorCode 1 and a null result.
            int fileId = ConvertUtils.ConvertObjectToInte32(PageHelper.GetRequestValue("fileId"), -1);
            if (fileId < 0)
            {
                result["errorCode"] = 1;
                result["result"] = modelReturn;
                return;
            }
            try
            {
                IEDoc2File file;
                // errorCode first holds the lookup's return code; the permission check below may
                // replace it with 1.
                result["errorCode"] = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
                string token = WebsiteUtility.CurrentUserToken;
                int currentUserPermission = 0;
                try
                {
                    // A failed permission lookup is logged and treated as no permission at all,
                    // which then fails the ViewEntry test.
                    WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(token, fileId, out currentUserPermission);
                }
                catch (Exception ex)
                {
                    currentUserPermission = 0;
                    LogManager.Error(ex.Message, ex.ToString());
                }
                // Without the ViewEntry bit the caller gets errorCode 1 and null, even though the
                // file was fetched.
                if ((currentUserPermission & (int)DocPermission.ViewEntry) != (int)DocPermission.ViewEntry)
                {
                    result["errorCode"] = 1;
                    result["result"] = modelReturn;
                    return;
                }
                // The last version id and last size are used for both size arguments, and the
                // user's permission drives the capability flags through the mask-taking overload.
                modelReturn = CreateItemModel(
                    token,
                    file.FileId,
                    file.FileName,
                    file.FileModifyOperator,
                    null,
                    file.FileModifyTime,
                    file.FileLastVerId,
                    file.FileLastSize,
                    file.FileLastSize,
                    file.FileLastVerNumStr,
                    file.FileType,
                    System.DateTime.Now,
                    currentUserPermission,
                    "file",
                    file.FileState,
                    file.SecurityLevelId,
                    file.IsDeleted);

                modelReturn.Path = file.FilePath;
                UserInfo userInfo;
                // Favorite status uses the identity id from the full current-user record; a null
                // record throws, and the catch then sets errorCode 1 while still returning the
                // model built so far.
                WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(WebsiteUtility.CurrentUserToken, out userInfo, false);
                bool isFavor;
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.ExistFileFavorite(userInfo.IdentityId, fileId, out isFavor);
                modelReturn.IsFavour = isFavor;
            }
            catch (Exception ex)
            {
                result["errorCode"] = 1;
                LogManager.Error(ex.Message, ex.ToString());
            }
            result["result"] = modelReturn;
        }
    }
}
