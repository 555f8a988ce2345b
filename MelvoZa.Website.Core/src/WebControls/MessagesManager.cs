/*
 * Serves the message-centre requests of a rich client control. Each handler reads its inputs from
 * the posted form or from PageHelper, then calls the document, message, team or data-provider
 * services reached through WebsiteUtility.Instance, and writes its outcome into the caller's
 * result dictionary, with a numeric code under "result" and any data under other keys. Service
 * rows are flattened into string-keyed dictionaries. Content carrying an XML declaration is read
 * as a serialized ShareMessage whose Base64 body is decoded. The read, unread and delete handlers
 * change state first and then call the private GetMessages, so the client gets back the refreshed
 * page built from the same form fields.
 */
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Message;
using MelvoZa.MessageContent;
using MelvoZa.Website;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Text;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 消息管理器
    /// </summary>
    public class MessagesManager : RichClientControl
    {
        /// <summary>
        /// 获取用户消息
        /// </summary>
        /// <param name="result">The result.</param>
        protected void GetMessages1(Dictionary<string, object> result)
        {
            string folderIdStr = (string)this.Context.Request.Form["folderId"];

            List<Dictionary<string, object>> msgList;
            int pageNum;
            int pageSize;
            int totalCount;
            int unReadCount;
            // GetMessages reads its own paging, read-state and filter fields from this request's
            // form. A return of 0 means success and every out value is filled.
            int retValue = GetMessages(out msgList, out pageNum, out pageSize, out totalCount, out unReadCount);
            // On failure only the code is written, so the client has to check "result" before
            // reading "messages" or the paging keys.
            if (retValue == 0)
            {
                result["messages"] = msgList;
                result["currentPageNum"] = pageNum;
                result["pageSize"] = pageSize;
                result["totalCount"] = totalCount;
                result["unReadCount"] = unReadCount;
            }
            result["result"] = retValue;
        }

        /// <summary>
        /// 获取用户mongodb db数据
        /// </summary>
        /// <param name="result">The result.</param>
        protected void GetMongoMsg(Dictionary<string, object> result)
        {
            int totalCount;
            // A missing form field casts to a null string, which Convert.ToInt32 turns into 0.
            // Non-numeric text throws FormatException and aborts the handler.
            int readState = Convert.ToInt32((string)this.Context.Request.Form["readState"]);
            int msgType = Convert.ToInt32((string)this.Context.Request.Form["msgType"]);
            int pageNum = Convert.ToInt32((string)this.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)this.Context.Request.Form["pageSize"]);
            // IsErms is false when the field is absent and is passed unchanged to the provider
            // query below.
            bool isErms = PageHelper.GetFormValue("IsErms", false);
            UserInfo user = WebsiteUtility.CurrentUser;
            // Code 4 is this class's answer for a request with no signed-in user, and nothing is
            // queried in that case.
            if (user == null)
            {
                result["result"] = 4;
                return;
            }
            var currentuserid = user.IdentityId;

            // module is derived from the license's accessory product text by substring match. For
            // example, text containing both "ERMS" and "KM" gives 3, only "EDRMS" gives 1, only
            // "KM" gives 2, and none of them leaves 0. Because "EDRMS" contains "ERMS", either
            // code alone satisfies the first half of each test.
            int module = 0;
            var product = WebsiteUtility.Instance.License.AccessoryProducts;
            if ((product.IndexOf("EDRMS") > -1 || product.IndexOf("ERMS") > -1) && product.IndexOf("KM") > -1)
            {
                module = 3; //全模块（知识中心+电子档案管理+数字文档管理）
            }
            else if (product.IndexOf("EDRMS") > -1 || product.IndexOf("ERMS") > -1)
            {
                module = 1;//电子档案管理（含DM）
            }
            else if (product.IndexOf("KM") > -1)
            {
                module = 2;//知识中心
            }
            // Runs for the current user before the paged query. Send makes the same call for the
            // recipient right after adding a message.
            WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.DeleteMessageByUserId(user.IdentityId);
            // Returns one page of rows for this user, filtered by message type and read state.
            // totalCount receives the unpaged count that the client's pager needs; module and
            // isErms are passed through as computed above.
            var list = WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.GetMessageByCondition(currentuserid,
                msgType, readState, true, pageSize, pageNum, out totalCount,isErms, module);
            List<Dictionary<string, object>> msgList = new List<Dictionary<string, object>>();
            if (list != null)
            {
                Dictionary<string, object> dicMsg;
                // Per-request cache from team id to icon modify time, so repeated AddTeammate
                // messages for the same team in one page trigger only one TeamManagement lookup.
                Dictionary<int,string> teamidicon = new Dictionary<int, string>();
                foreach (var item in list)
                {
                    //主题名称  正文内容  发送人(和消息类型满足其中之一： 回收站‖知识管理平台)  创建时间
                    var sendMessage = new EDoc2Message(WebsiteUtility.Instance, item);
                    //是否团队 团队名称 发送人 团队名称  创建时间
                    IEDoc2Folder folder;
                    IEDoc2File file;
                    bool isTeamFile = false;
                    string teamName = "";
                    dicMsg = new Dictionary<string, object>();
                    // Team creation messages get a team name. A non-empty TeamName on the row is
                    // used directly; otherwise the name is derived from the source folder or file
                    // path.
                    if (item.MsgType == (int)EDoc2MessageType.TeamCreate)
                    {
                        // Opt types whose decimal text begins with "4" (for example 4 or 41) have
                        // their source id looked up as a folder; all other opt types look it up as
                        // a file.
                        if (item.MsgOptType.ToString().IndexOf("4") == 0)
                        {
                            if (!string.IsNullOrEmpty(item.TeamName))
                            {
                                teamName = item.TeamName;
                            }
                            else
                            {
                                WebsiteUtility.Instance.DocumentManagement.GetFolderById(item.MsgOptSourceId, out folder);
                                // A path starting with "7" marks team content. For FolderPath
                                // "7\12\34" the split gives three parts, so folder 12 (the second
                                // segment) is loaded and its name becomes the team name. For
                                // "7\12" the folder's own name is used.
                                if (folder != null && folder.FolderPath.IndexOf("7") == 0)
                                {
                                    isTeamFile = true;
                                    if (folder.FolderPath.Split('\\').Length > 2)
                                    {
                                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(folder.FolderPath.Split('\\')[1]), out folder);
                                        teamName = folder.FolderName;
                                    }
                                    else
                                    {
                                        teamName = folder.FolderName;
                                    }


                                }
                            }

                        }
                        else if (!string.IsNullOrEmpty(item.TeamName))
                        {
                            teamName = item.TeamName;
                        }
                        else
                        {
                            // The file branch sets a team name only when the path has more than
                            // two segments. A file directly under a two-segment path keeps an
                            // empty teamName while isTeamFile is still true.
                            WebsiteUtility.Instance.DocumentManagement.GetFileById(item.MsgOptSourceId, out file);
                            if (file != null && file.FilePath.IndexOf("7") == 0)
                            {
                                isTeamFile = true;
                                if (file.FilePath.Split('\\').Length > 2)
                                {
                                    // The second path segment is parsed as a folder id. int.Parse
                                    // throws if that segment is not numeric.
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(file.FilePath.Split('\\')[1]), out folder);
                                    teamName = folder.FolderName;
                                }
                            }

                        }
                    }
                    // AddTeammate messages carry the team's icon timestamp so the client can build
                    // a cache-busting icon URL without another request.
                    if(item.MsgType == (int)EDoc2MessageType.AddTeammate)
                    {
                        var NotExist = true;
                        // The key scan is equivalent to ContainsKey on the same team id; NotExist
                        // stays true only for a team not yet seen in this page.
                        if (teamidicon.Count > 0)
                        {
                            foreach (var key in teamidicon.Keys)
                            {
                                if (key == item.MsgOptSourceId )
                                {
                                    NotExist = false;
                                }
                            }
                        }
                        if (NotExist)
                        {
                            // The first time a team appears its timestamp is fetched and cached;
                            // later messages for the same team reuse the cached value.
                            var time = WebsiteUtility.Instance.TeamManagement.GetTeamIconModifyTimeByTeamId(item.MsgOptSourceId);
                            teamidicon[item.MsgOptSourceId] = time;
                            dicMsg["TeamIconTimestamp"] = time;
                        }
                        else
                        {
                            dicMsg["TeamIconTimestamp"] = teamidicon[item.MsgOptSourceId];
                        }

                    }
                    // teamType is true only when a path check above matched. Rows answered from
                    // their stored TeamName report false even though a team name is present.
                    dicMsg["teamType"] = isTeamFile;
                    dicMsg["teamName"] = teamName;

                    dicMsg["messageId"] = item.MsgId;
                    // The operator name, remark, source creation data and size come from the
                    // EDoc2Message wrapper built from the row, not from the raw row fields.
                    dicMsg["optOperatorName"] = sendMessage.OperatorName;
                    dicMsg["optOperatorId"] = item.MsgOptOperatorId;
                    dicMsg["isRead"] = item.MsgRead;
                    // Times are sent as fixed "yyyy-MM-dd HH:mm:ss" text, so the client never
                    // deals with server culture formats.
                    dicMsg["optTime"] = item.MsgTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dicMsg["msgType"] = item.MsgType;
                    dicMsg["optType"] = item.MsgOptType;
                    dicMsg["optDestId"] = item.MsgOptDestId;
                    dicMsg["optDestName"] = item.MsgOptDestName;
                    dicMsg["optSourceId"] = item.MsgOptSourceId;
                    dicMsg["optSourceName"] = item.MsgOptSourceName;
                    dicMsg["optParentId"] = item.MsgOptParentId;
                    dicMsg["optParentName"] = item.MsgOptParentName;
                    dicMsg["MessageRemark"] = sendMessage.MessageRemark;
                    dicMsg["SourceCreateTime"] = sendMessage.SourceCreateTime;
                    dicMsg["SourceCreateOperatorName"] = sendMessage.SourceCreateOperatorName;
                    dicMsg["Size"] = sendMessage.Size;
                    string optContent = string.Empty;
                    // optContent stays empty when the wrapper has no content, so the key is always
                    // present in each row.
                    if (sendMessage.Content != null)
                    {
                        string content = sendMessage.Content;
                        // Content containing an XML declaration is a serialized ShareMessage. Its
                        // ShareMessageContent is Base64 of UTF-8 text, which becomes optContent,
                        // and the share details are added as extra keys.
                        if (content.Contains("<?xml version=\"1.0\" encoding"))
                        {
                            ShareMessage message = Common.XmlHelper.XmlDeserialize<ShareMessage>(content, Encoding.UTF8);
                            optContent = Encoding.UTF8.GetString(Convert.FromBase64String(message.ShareMessageContent));
                            // Only the date part of the share end time is sent here, whereas
                            // GetMessages sends the full time.
                            dicMsg["ShareEndTime"] = message.ShareEndTime.ToString("yyyy-MM-dd");
                            dicMsg["ShareMessage"] = message.ShareName;
                            dicMsg["ShareId"] = message.ShareId;
                            dicMsg["SharePermission"] = message.SharePermission;
                            // The shared document list goes out as a JSON string with a fixed date
                            // format, not as nested objects, so the client must parse it a second
                            // time.
                            string shareMgLs = JsonConvert.SerializeObject(message.ShareMessageDocList, new IsoDateTimeConverter
                            {
                                DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
                            });
                            dicMsg["ShareList"] = shareMgLs;
                        }
                        else
                        {
                            //只在内部团队中有该情况
                            if (content != "" && content.IndexOf("TeamId") > -1 && content.IndexOf("[{\"Operation\"") < 0 )
                            {
                                var teamamesg = Newtonsoft.Json.JsonConvert.DeserializeObject<MelvoZa.Core.Message.AllOperationMessage>(content);
                                int ii;
                                // When OperationObject is numeric it is taken as a user identity
                                // id. If OperationContent is empty it is filled with that user's
                                // name and the content is re-serialized, so the client shows a
                                // name instead of an id.
                                if (int.TryParse(teamamesg.OperationObject, out ii))
                                {
                                    var useri = OrgServiceFactory.UserService.GetUserByIdentityId(int.Parse(teamamesg.OperationObject));
                                    if (useri != null && string.IsNullOrEmpty(teamamesg.OperationContent))
                                    {
                                        teamamesg.OperationContent = useri.Name;
                                        content = Common.JsonHelper.JsonSerialize(teamamesg);
                                    }
                                }
                            }
                            // Any other content, or content rewritten above, is passed to the
                            // client unchanged.
                            optContent = content;
                        }
                    }
                    dicMsg["optContent"] = optContent;
                    msgList.Add(dicMsg);
                }
            }

            // totalCount is always assigned by the provider's out parameter, so it is written even
            // when the returned list is null and messages is empty.
            result["totalCount"] = totalCount;
            result["messages"] = msgList;
            result["result"] = 0;
        }

        /// <summary>
        /// 拷贝到文自动化获取
        /// </summary>
        /// <param name="result"></param>
        protected void GetMongoMsgToVd(Dictionary<string, object> result)
        {
            // Follows the same row-building flow as GetMongoMsg but adds a time cutoff from
            // latTime. It skips the module/IsErms selection, the stored TeamName shortcut, the
            // team icon timestamps and the team JSON rewrite.
            int totalCount;
            int readState = Convert.ToInt32((string)this.Context.Request.Form["readState"]);
            int msgType = Convert.ToInt32((string)this.Context.Request.Form["msgType"]);
            int pageNum = Convert.ToInt32((string)this.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)this.Context.Request.Form["pageSize"]);
            StringValues latime = this.Context.Request.Form["latTime"];
            // A fixed default timestamp is used whenever latTime is absent or empty, so the
            // provider always receives a cutoff value.
            DateTime dateTime = new DateTime(2007, 01, 01, 21, 22, 11);
            if(!string.IsNullOrEmpty(latime))
            {
                // Convert.ToDateTime parses with the current culture, and text it cannot read
                // throws FormatException.
                dateTime = Convert.ToDateTime((string)latime);
            }
            UserInfo user = WebsiteUtility.CurrentUser;
            if (user == null)
            {
                result["result"] = 4;
                return;
            }
            var currentuserid = user.IdentityId;
            // This overload takes the cutoff time. false is passed where GetMongoMsg passes
            // IsErms, and no module argument is given.
            var list = WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.GetMessageByCondition(currentuserid,
                msgType, readState, true, pageSize, pageNum, dateTime, out totalCount,false);
            List<Dictionary<string, object>> msgList = new List<Dictionary<string, object>>();
            if (list != null)
            {
                Dictionary<string, object> dicMsg;
                foreach (var item in list)
                {
                    //主题名称  正文内容  发送人(和消息类型满足其中之一： 回收站‖知识管理平台)  创建时间
                    var sendMessage = new EDoc2Message(WebsiteUtility.Instance, item);
                    //是否团队 团队名称 发送人 团队名称  创建时间
                    IEDoc2Folder folder;
                    IEDoc2File file;
                    bool isTeamFile = false;
                    string teamName = "";
                    dicMsg = new Dictionary<string, object>();
                    if (item.MsgType == (int)EDoc2MessageType.TeamCreate)
                    {
                        // Unlike GetMongoMsg, the folder or file lookup here always runs, because
                        // a stored TeamName is never consulted.
                        if (item.MsgOptType.ToString().IndexOf("4") == 0)
                        {
                            WebsiteUtility.Instance.DocumentManagement.GetFolderById(item.MsgOptSourceId, out folder);
                            if (folder != null && folder.FolderPath.IndexOf("7") == 0)
                            {
                                isTeamFile = true;
                                if (folder.FolderPath.Split('\\').Length > 2)
                                {
                                    // The team name comes from the folder named by the second path
                                    // segment, for example folder 12 for "7\12\34".
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(folder.FolderPath.Split('\\')[1]), out folder);
                                    teamName = folder.FolderName;
                                }
                                else
                                {
                                    teamName = folder.FolderName;
                                }

                            }
                        }
                        else
                        {
                            WebsiteUtility.Instance.DocumentManagement.GetFileById(item.MsgOptSourceId, out file);
                            if (file != null && file.FilePath.IndexOf("7") == 0)
                            {
                                isTeamFile = true;
                                if (file.FilePath.Split('\\').Length > 2)
                                {
                                    // As in GetMongoMsg, a file under a two-segment team path
                                    // leaves teamName empty.
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(file.FilePath.Split('\\')[1]), out folder);
                                    teamName = folder.FolderName;
                                }
                            }

                        }
                    }

                    dicMsg["teamType"] = isTeamFile;
                    dicMsg["teamName"] = teamName;

                    dicMsg["messageId"] = item.MsgId;
                    dicMsg["optOperatorName"] = sendMessage.OperatorName;
                    dicMsg["optOperatorId"] = item.MsgOptOperatorId;
                    dicMsg["isRead"] = item.MsgRead;
                    dicMsg["optTime"] = item.MsgTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dicMsg["msgType"] = item.MsgType;
                    dicMsg["optType"] = item.MsgOptType;
                    dicMsg["optDestId"] = item.MsgOptDestId;
                    dicMsg["optDestName"] = item.MsgOptDestName;
                    dicMsg["optSourceId"] = item.MsgOptSourceId;
                    dicMsg["optSourceName"] = item.MsgOptSourceName;
                    dicMsg["optParentId"] = item.MsgOptParentId;
                    dicMsg["optParentName"] = item.MsgOptParentName;
                    dicMsg["MessageRemark"] = sendMessage.MessageRemark;
                    dicMsg["SourceCreateTime"] = sendMessage.SourceCreateTime;
                    dicMsg["SourceCreateOperatorName"] = sendMessage.SourceCreateOperatorName;
                    dicMsg["Size"] = sendMessage.Size;
                    string optContent = string.Empty;
                    if (sendMessage.Content != null)
                    {
                        string content = sendMessage.Content;
                        // Share content is decoded exactly as in GetMongoMsg: Base64 UTF-8 body
                        // into optContent and share fields into extra keys.
                        if (content.Contains("<?xml version=\"1.0\" encoding"))
                        {
                            ShareMessage message = Common.XmlHelper.XmlDeserialize<ShareMessage>(content, Encoding.UTF8);
                            optContent = Encoding.UTF8.GetString(Convert.FromBase64String(message.ShareMessageContent));
                            dicMsg["ShareEndTime"] = message.ShareEndTime.ToString("yyyy-MM-dd");
                            dicMsg["ShareMessage"] = message.ShareName;
                            dicMsg["ShareId"] = message.ShareId;
                            dicMsg["SharePermission"] = message.SharePermission;
                            string shareMgLs = JsonConvert.SerializeObject(message.ShareMessageDocList, new IsoDateTimeConverter
                            {
                                DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
                            });
                            dicMsg["ShareList"] = shareMgLs;
                        }
                        else
                        {
                            optContent = content;
                        }
                    }
                    // Non-share content is sent raw; the team operation rewrite done in
                    // GetMongoMsg does not happen here.
                    dicMsg["optContent"] = optContent;
                    msgList.Add(dicMsg);
                }
            }

            // The response keys match GetMongoMsg, so the same client code can render either list.
            result["totalCount"] = totalCount;
            result["messages"] = msgList;
            result["result"] = 0;
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="result">The result.</param>
        protected void DeleteMessage(Dictionary<string, object> result)
        {
            // The token is read once and reused for every delete and for the unread count call.
            string token = WebsiteUtility.CurrentUserToken;
            // msgIds is a comma-separated list of integer ids. Empty entries are skipped, so
            // "3,5," deletes 3 and then 5.
            string[] msgList = ((string)this.Context.Request.Form["msgIds"]).Split(',');
            int msgId;
            foreach (string msgIdStr in msgList)
            {
                if (!string.IsNullOrEmpty(msgIdStr))
                {
                    msgId = int.Parse(msgIdStr);
                    // Deletion stops at the first failing id. Earlier ids stay deleted, "result"
                    // holds the failing code, and no refreshed list is returned.
                    int tmp_result = WebsiteUtility.Instance.DocumentManagement.DeleteMessage(token, msgId);
                    if (tmp_result!=EDoc2ResultCode.Successful)
                    {
                        result["result"] = tmp_result;
                        return;
                    }
                }
            }

            List<Dictionary<string, object>> msgNewList;
            int queryPageNum;
            int queryPageSize;
            int queryTotalCount;
            int queryUnReadCount;
            // After deleting, the current page is queried again with the request's paging and
            // filters so the client can redraw without a second call.
            int retValue = this.GetMessages(out msgNewList, out queryPageNum, out queryPageSize, out queryTotalCount, out queryUnReadCount);
            if (retValue == EDoc2ResultCode.Successful)
            {
                result["messages"] = msgNewList;
                result["currentPageNum"] = queryPageNum;
                result["pageSize"] = queryPageSize;
                result["totalCount"] = queryTotalCount;
                result["unReadCount"] = queryUnReadCount;
            }
            // The unread count from GetMessageCount is returned under "unreadMsgCount", separately
            // from the query's "unReadCount".
            UserInfo user = WebsiteUtility.CurrentUser;
            if (user != null)
            {
                int unreadMsgCount;
                retValue = WebsiteUtility.Instance.DocumentManagement.GetMessageCount(token, user.IdentityId, out unreadMsgCount);
                if (retValue == EDoc2ResultCode.Successful)
                {
                    result["unreadMsgCount"] = unreadMsgCount;
                }
            }
            else
            {
                // Without a signed-in user the final code is 4, whatever GetMessages returned.
                retValue = 4;
            }
            // When a user is signed in, "result" carries the code of GetMessageCount rather than
            // that of GetMessages.
            result["result"] = retValue;
        }



        /// <summary>
        /// 设置消息的阅读状态
        /// </summary>
        /// <param name="result">The result.</param>
        protected void SetMessageRead(Dictionary<string, object> result)
        {
            // Same comma-separated id rules as DeleteMessage. Each id is marked read in turn, and
            // processing stops at the first failure.
            string[] msgList = ((string)this.Context.Request.Form["msgIds"]).Split(',');
            int msgId;
            foreach (string msgIdStr in msgList)
            {
                if (!string.IsNullOrEmpty(msgIdStr))
                {
                    msgId = int.Parse(msgIdStr);
                    // true sets the read flag; SetMessageUnread makes the same call with false.
                    int tmp_result = WebsiteUtility.Instance.DocumentManagement.UpdateMessageReadStatus(WebsiteUtility.CurrentUserToken, msgId, true);
                    if (tmp_result != EDoc2ResultCode.Successful)
                    {
                        result["result"] = tmp_result;
                        return;
                    }
                }
            }

            List<Dictionary<string, object>> msgNewList;
            int queryPageNum;
            int queryPageSize;
            int queryTotalCount;
            int queryUnReadCount;
            // Returns the refreshed page so the client sees the new read states and unread count.
            int retValue = this.GetMessages(out msgNewList, out queryPageNum, out queryPageSize, out queryTotalCount, out queryUnReadCount);
            if (retValue == EDoc2ResultCode.Successful)
            {
                result["messages"] = msgNewList;
                result["currentPageNum"] = queryPageNum;
                result["pageSize"] = queryPageSize;
                result["totalCount"] = queryTotalCount;
                result["unReadCount"] = queryUnReadCount;
            }
            result["result"] = retValue;
        }


        /// <summary>
        /// 设置Mongo消息的阅读状态
        /// </summary>
        /// <param name="result">The result.</param>
        protected void SetMongoMessageRead(Dictionary<string, object> result)
        {
            int queryUnReadCount = 0;
            // Ids here are passed to the provider as trimmed strings rather than parsed integers.
            string msgList = (string)this.Context.Request.Form["msgIds"];
            string[] msgListStr = msgList.Trim().Split(',');

            UserInfo user = WebsiteUtility.CurrentUser;
            if (user == null)
            {
                result["result"] = 4;
                return;
            }
            var currentuserid = user.IdentityId;
            // An empty msgIds marks every message of the current user through UpdateByHSQL. A
            // value such as a single space is not empty, so it takes the per-id branch, where
            // every entry trims to empty and nothing is updated.
            if (msgList!="")
            {
                foreach (string msgIdStr in msgListStr)
                {
                    if (!string.IsNullOrEmpty(msgIdStr.Trim()))
                    {
                        // Entries are trimmed before use, so " a, b" updates "a" and "b".
                        WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.Update(msgIdStr.Trim());
                    }
                }
            }
            else
            {
                WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.UpdateByHSQL(currentuserid);
            }
            result["result"] = queryUnReadCount;
            var token = WebsiteUtility.CurrentUserToken;
        }

        /// <summary>
        /// 设置消息的阅读状态
        /// </summary>
        /// <param name="result">The result.</param>
        protected void SetMessageUnread(Dictionary<string, object> result)
        {
            // Mirrors SetMessageRead but clears the read flag. The first failing id ends the loop,
            // and ids already processed stay unread.
            string[] msgList = ((string)this.Context.Request.Form["msgIds"]).Split(',');
            int msgId;
            foreach (string msgIdStr in msgList)
            {
                if (!string.IsNullOrEmpty(msgIdStr))
                {
                    msgId = int.Parse(msgIdStr);
                    // false marks the message unread.
                    int tmp_result = WebsiteUtility.Instance.DocumentManagement.UpdateMessageReadStatus(WebsiteUtility.CurrentUserToken, msgId, false);
                    if (tmp_result != EDoc2ResultCode.Successful)
                    {
                        result["result"] = tmp_result;
                        return;
                    }
                }
            }

            List<Dictionary<string, object>> msgNewList;
            int queryPageNum;
            int queryPageSize;
            int queryTotalCount;
            int queryUnReadCount;
            // The refreshed page carries the new unread count for the client's badge.
            int retValue = this.GetMessages(out msgNewList, out queryPageNum, out queryPageSize, out queryTotalCount, out queryUnReadCount);
            if (retValue == EDoc2ResultCode.Successful)
            {
                result["messages"] = msgNewList;
                result["currentPageNum"] = queryPageNum;
                result["pageSize"] = queryPageSize;
                result["unReadCount"] = queryUnReadCount;
                result["totalCount"] = queryTotalCount;
            }
            result["result"] = retValue;
        }

        /// <summary>
        /// Shared query behind GetMessages1 and the read, unread and delete handlers. It builds row
        /// dictionaries from the service's messages and returns a result code. On success pageNum
        /// echoes the requested page. On failure msgList is null and pageNum is -1, while pageSize
        /// still echoes the request.
        /// </summary>
        private int GetMessages(out List<Dictionary<string, object>> msgList, out int pageNum, out int pageSize, out int totalCount, out int unReadCount)
        {



            int readState = Convert.ToInt32((string)this.Context.Request.Form["readState"]);
            // The string filters are passed through unparsed and are null when their fields are
            // absent; the service decides how to treat them.
            string queryMessageType = (string)this.Context.Request.Form["queryMessageType"];
            string queryContext = (string)this.Context.Request.Form["queryContext"];
            string queryStartDate = (string)this.Context.Request.Form["queryStartDate"];
            string queryEndDate = (string)this.Context.Request.Form["queryEndDate"];
            string queryOptType = (string)this.Context.Request.Form["queryOptType"];
            int queryPageNum = Convert.ToInt32((string)this.Context.Request.Form["pageNum"]);
            int queryPageSize = Convert.ToInt32((string)this.Context.Request.Form["pageSize"]);

            UserInfo user = WebsiteUtility.CurrentUser;
            if (user != null)
            {
                List<IEDoc2Message> messages;

                // totalCount and unReadCount are out parameters of this call, so they are set even
                // on the failure path below.
                var result = WebsiteUtility.Instance.DocumentManagement.GetMessagesByUserId(queryPageNum, queryPageSize, user.IdentityId,
                    readState, "", queryMessageType, queryContext, queryStartDate, queryEndDate, queryOptType, out messages, out totalCount, out unReadCount);
                // On a service failure its code is returned as is, and the caller writes it to
                // "result" without list data.
                if (result != EDoc2ResultCode.Successful)
                {
                    msgList = null;
                    pageNum = -1;
                    pageSize = queryPageSize;
                    return result;
                }
                msgList = new List<Dictionary<string, object>>();
                Dictionary<string, object> dicMsg;
                foreach (var item in messages)
                {
                    var optOperatorName = item.OperatorName;

                    dicMsg = new Dictionary<string, object>();
                    dicMsg["messageId"] = item.MessageId;
                    dicMsg["optOperatorName"] = optOperatorName;
                    dicMsg["optOperatorId"] = item.OptOperatorId;
                    dicMsg["isRead"] = item.IsRead;
                    dicMsg["optTime"] = item.OptTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dicMsg["msgType"] = item.MsgType;
                    dicMsg["notifyType"] = item.NotifyType;
                    dicMsg["optType"] = item.OptType;
                    dicMsg["optDestId"] = item.OptDestId;
                    dicMsg["optDestName"] = item.OptDestName;
                    dicMsg["optSourceId"] = item.OptSourceId;
                    dicMsg["optSourceName"] = item.OptSourceName;
                    dicMsg["optParentId"] = item.OptParentId;
                    dicMsg["optParentName"] = item.OptParentName;

                    // content stays empty when a message has no content, so optContent is always
                    // present.
                    string content = string.Empty;
                    if (item.Content != null)
                    {
                        if (item.Content.Contains("<?xml version=\"1.0\" encoding"))
                        {
                            ShareMessage message = Common.XmlHelper.XmlDeserialize<ShareMessage>(item.Content, Encoding.UTF8);
                            content = Encoding.UTF8.GetString(Convert.FromBase64String(message.ShareMessageContent));

                            // The share end time includes hours here, unlike the date-only form
                            // used by GetMongoMsg.
                            dicMsg["ShareEndTime"] = message.ShareEndTime.ToString("yyyy-MM-dd HH:mm:ss");
                            dicMsg["ShareMessage"] = message.ShareName;
                            // For share messages the first shared document replaces optSourceName
                            // and optSourceId and adds its creation time. Later documents in the
                            // list are not sent.
                            if (message.ShareMessageDocList.Count > 0)
                            {
                                var msgdoc = message.ShareMessageDocList[0];
                                dicMsg["optSourceName"] = msgdoc.EntryName;
                                dicMsg["optSourceId"] = msgdoc.EntryId;
                                dicMsg["optSourceCreateTime"] = msgdoc.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                        }
                        else
                        {
                            content = item.Content;
                        }
                    }
                    dicMsg["optContent"] = content;
                    msgList.Add(dicMsg);
                }

                pageNum = queryPageNum;
                pageSize = queryPageSize;

                return EDoc2ResultCode.Successful;
            }
            else
            {
                // With no signed-in user the method returns 1, totalCount 0 and unReadCount -1,
                // and it does not call the service.
                msgList = null;
                pageNum = -1;
                pageSize = queryPageSize;
                totalCount = 0;
                unReadCount = -1;
                return 1;
            }
        }


        /// <summary>
        /// Sends the specified result.
        /// </summary>
        /// <param name="result">The result.</param>
        protected void Send(Dictionary<string, object> result)
        {
            // All three integers default to 0 when their fields are absent.
            int userId = Convert.ToInt32((string)this.Context.Request.Form["userId"]);
            int optUserId = Convert.ToInt32((string)this.Context.Request.Form["optUserId"]);
            int type = Convert.ToInt32((string)this.Context.Request.Form["type"]);
            string title = (string)this.Context.Request.Form["title"];
            string content = (string)this.Context.Request.Form["content"];
            string url = (string)this.Context.Request.Form["url"];

            // Title, content and URL are packed into a CustomMessageContent and serialized to
            // JSON, which becomes the stored message content.
            var customContent = new MelvoZa.MessageContent.CustomMessageContent
            {
                title = title,
                content = content,
                url = url
            };
            string c = Newtonsoft.Json.JsonConvert.SerializeObject(customContent);

            int msgId = 0;
            try
            {
                // The message is added as a Custom type and the remaining literal arguments are
                // passed as given. The call returns the new message id, and the recipient's
                // provider entries are then cleared through DeleteMessageByUserId.
                msgId = WebsiteUtility.Instance.DocumentManagement.AddMessageToMessageList(WebsiteUtility.CurrentUserToken, userId, optUserId, type, (int)EDoc2MessageType.Custom, 1, "", 0, "", 0, "", 4, c);
                WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.DeleteMessageByUserId(userId);
            }
            catch (Exception)
            {
                // Any exception from either call is reported as 1, and the exception itself is
                // discarded.
                msgId = 1;
            }

            // On success "result" holds the new message id rather than a status code.
            result["result"] = msgId;
        }

        /// <summary>
        /// 构造消息中心消息
        /// </summary>
        /// <param name="result"></param>
        private void SendMessage(Dictionary<string, object> result)
        {
            string msgTitle = (string)this.Context.Request.Form["msgTitle"];
            string msgContent = (string)this.Context.Request.Form["msgContent"];
            int inceptManType = Convert.ToInt32((string)this.Context.Request.Form["inceptManType"]);
            string inceptMan = (string)this.Context.Request.Form["inceptMan"];
            bool isUrgent = Convert.ToBoolean((string)this.Context.Request.Form["isUrgent"]);
            // attachFiles is a pipe-separated list of "id;value" pairs. For example, "5;2|7;1"
            // becomes {5:2, 7:1}.
            string[] attachFiles = ((string)this.Context.Request.Form["attachFiles"]).Split('|');

            Dictionary<int, int> attachFileDic = new Dictionary<int, int>();
            for (int i = 0; i < attachFiles.Length; i++)
            {
                if (!string.IsNullOrEmpty(attachFiles[i]))
                {
                    var temp = attachFiles[i].Split(';');
                    // Pairs with an empty half are skipped, and a repeated first id keeps the last
                    // value because the indexer overwrites.
                    if (temp[0] != "" && temp[1] != "")
                        attachFileDic[Convert.ToInt32(temp[0])] = Convert.ToInt32(temp[1]);
                }
            }

            // The recipient string and its type are passed unparsed; MessageManagement interprets
            // them and returns the code written to "result".
            int tmpResult = WebsiteUtility.Instance.MessageManagement.SendMessage(WebsiteUtility.CurrentUserToken,
                msgTitle, inceptManType, inceptMan, isUrgent, msgContent, attachFileDic);

            result["result"] = tmpResult;
        }

        /// <summary>
        /// 获取发送消息列表
        /// </summary>
        /// <param name="result"></param>
        private void GetUserMessageListSended(Dictionary<string, object> result)
        {
            int pageSize = Convert.ToInt32((string)this.Context.Request.Form["pageSize"]);
            int pageNum = Convert.ToInt32((string)this.Context.Request.Form["pageNum"]);
            // pageCount is filled by the service through ref and returned so the client can size
            // its pager.
            int pageCount = 0;

            string senderIds = PageHelper.GetFormValue("userIds", string.Empty);
            string title = PageHelper.GetFormValue("title", string.Empty);
            // Absent start or end dates default to DateTime.MaxValue.Date, and that value is
            // passed to the service as is.
            DateTime startTime = PageHelper.GetFormValue("startTime", DateTime.MaxValue.Date);
            DateTime endTime = PageHelper.GetFormValue("endTime", DateTime.MaxValue.Date);

            List<IEDoc2SendMessage> sendMsgList = new List<IEDoc2SendMessage>();
            // sendMsgList is filled through ref. The result code decides whether it is converted
            // below.
            int result_code = WebsiteUtility.Instance.MessageManagement.GetUserMessageListSended(
                    WebsiteUtility.CurrentUserToken, pageSize, pageNum, senderIds, title, startTime,
                    endTime, ref pageCount, ref sendMsgList);

            List<Dictionary<string, object>> dicSendMsgList = new List<Dictionary<string, object>>();
            // On failure an empty list and the pageCount from the call are still returned with the
            // error code.
            if (result_code == EDoc2ResultCode.Successful)
            {
                foreach (IEDoc2SendMessage item in sendMsgList)
                {
                    Dictionary<string, object> dicItem = new Dictionary<string, object>();
                    dicItem["msgId"] = item.MsgSendId;
                    dicItem["msgInceptManType"] = item.MsgInceptManType;
                    dicItem["msgInceptManId"] = item.MsgInceptMan;
                    // The recipient id string is turned into "name|type" pairs by
                    // GetInceptManByIds, using the message's own recipient type as the default.
                    dicItem["msgInceptMan"] = this.GetInceptManByIds(item.MsgInceptMan, item.MsgInceptManType);
                    dicItem["msgIsSend"] = item.MsgIsSend;
                    string optContent = string.Empty;
                    if (item.MsgContent != null)
                    {
                        // Share-format content is decoded to its Base64 UTF-8 body; the other
                        // share fields are not sent for sent messages.
                        if (item.MsgContent.Contains("<?xml version=\"1.0\" encoding"))
                        {
                            ShareMessage message = Common.XmlHelper.XmlDeserialize<ShareMessage>(item.MsgContent, Encoding.UTF8);
                            optContent = Encoding.UTF8.GetString(Convert.FromBase64String(message.ShareMessageContent));

                        }
                        else
                        {
                            optContent = item.MsgContent;
                        }
                    }

                    dicItem["msgContent"] = optContent;
                    dicItem["msgIsUrgent"] = item.MsgIsUrgent;
                    dicItem["msgSendManId"] = item.MsgSendManId;
                    // The sender's name is resolved through the organisation service using kind
                    // code 1.
                    dicItem["msgSendMan"] = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(1, item.MsgSendManId, false);
                    dicItem["msgSendTime"] = item.MsgSendTime;
                    dicItem["msgTitle"] = item.MsgTitle;
                    List<IEDoc2SendMessageAttach> attachs= item.SendMsgAttachList ;
                    List<Dictionary<string, object>> dicattach = new List<Dictionary<string, object>>();
                    if (attachs != null)
                    {
                        foreach (IEDoc2SendMessageAttach attachItem in attachs)
                        {
                            // Attachments without an AttachFile are dropped from the response.
                            if (attachItem.AttachFile != null)
                            {
                                Dictionary<string, object> dicattachitem = new Dictionary<string, object>();
                                dicattachitem["id"] = attachItem.MsgAttachFileId;
                                // The display name is the text after the first underscore:
                                // "20_plan.docx" gives "plan.docx". A name with no underscore
                                // gives IndexOf -1, so Substring(0) keeps the whole name.
                                dicattachitem["name"] = attachItem.AttachFile.FileName.Substring(attachItem.AttachFile.FileName.IndexOf("_") + 1);
                                dicattachitem["extName"] = attachItem.AttachFile.FileExtName;
                                dicattachitem["attachType"] = attachItem.MsgAttachFileType;
                                dicattach.Add(dicattachitem);
                            }
                        }
                    }
                    dicItem["msgAttachFiles"] = dicattach;
                    dicSendMsgList.Add(dicItem);
                }
            }
            result["sendMsgList"] = dicSendMsgList;
            result["pageCount"] = pageCount;
            result["result"] = result_code;
        }

        /// <summary>
        /// Converts a recipient list such as "12|1;30|8" into "name|type" pairs joined by ";". Each
        /// entry's optional "|type" part overrides inceptManType, and the override also applies to
        /// later entries that have no type of their own, because the parameter itself is
        /// reassigned. For example, "4|2;9" with a default of 1 resolves both ids as type 2.
        /// </summary>
        private string GetInceptManByIds(string inceptMans, int inceptManType)
        {
            string retValue = string.Empty;

            // Empty segments are skipped, so a trailing ";" adds nothing.
            string[] mans = inceptMans.Split(';');
            for (int i = 0; i < mans.Length; i++)
            {
                if (!string.IsNullOrEmpty(mans[i]))
                {
                    string[] man = mans[i].Split('|');
                    if (!string.IsNullOrEmpty(man[0]))
                    {
                        // The id part must be numeric; Convert.ToInt32 throws otherwise.
                        int manId = Convert.ToInt32(man[0]);
                        if (man.Length > 1)
                        {
                            if (!string.IsNullOrEmpty(man[1]))
                            {
                                inceptManType = Convert.ToInt32(man[1]);
                            }
                        }

                        switch (inceptManType)
                        {
                            // ManAndDepartment entries add nothing to the output.
                            case (int)EDoc2InceptManType.ManAndDepartment:
                                continue;
                            case (int)EDoc2InceptManType.Man:
                                // A ";" separator is added only before the second and later names,
                                // so the result never starts with a separator.
                                if (string.IsNullOrEmpty(retValue))
                                {
                                    retValue += WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(1, manId, false) + "|" + inceptManType.ToString();
                                }
                                else
                                {
                                    retValue += ";" + WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(1, manId, false) + "|" + inceptManType.ToString();
                                }
                                continue;
                            // Each recipient kind resolves its name through GetMemberName with its
                            // own kind code; this case uses 8.
                            case (int)EDoc2InceptManType.Duty:
                                if (string.IsNullOrEmpty(retValue))
                                {
                                    retValue += WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(8, manId, false) + "|" + inceptManType.ToString();
                                }
                                else
                                {
                                    retValue += ";" + WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(8, manId, false) + "|" + inceptManType.ToString();
                                }
                                continue;
                            // The Organization case resolves names with kind code 2.
                            case (int)EDoc2InceptManType.Organization:
                                if (string.IsNullOrEmpty(retValue))
                                {
                                    retValue += WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(2, manId, false) + "|" + inceptManType.ToString();
                                }
                                else
                                {
                                    retValue += ";" + WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(2, manId, false) + "|" + inceptManType.ToString();
                                }
                                continue;
                            // The Department case resolves names with kind code 4.
                            case (int)EDoc2InceptManType.Department:
                                if (string.IsNullOrEmpty(retValue))
                                {
                                    retValue += WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(4, manId, false) + "|" + inceptManType.ToString();
                                }
                                else
                                {
                                    retValue += ";" + WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(4, manId, false) + "|" + inceptManType.ToString();
                                }
                                continue;
                            // Any unrecognised type is skipped silently.
                            default:
                                continue;
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// 获取接收消息列表
        /// </summary>
        /// <param name="result"></param>
        private void GetUserInceptMessage(Dictionary<string, object> result)
        {
            // The token is resolved to a user id. Ids below EDoc2UserMinkey mean no valid
            // signed-in user, which is answered with code 4.
            int signedInUserId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(WebsiteUtility.CurrentUserToken);
            if (signedInUserId < (int)EDoc2LimitedValue.EDoc2UserMinkey)
            {
                result["result"] = 4;
                return;
            }
            int pageSize = Convert.ToInt32((string)this.Context.Request.Form["pageSize"]);
            int pageNum = Convert.ToInt32((string)this.Context.Request.Form["pageNum"]);
            int pageCount = 0;
            string senderIds = PageHelper.GetFormValue("userIds", string.Empty);
            string title = PageHelper.GetFormValue("title", string.Empty);
            // Absent dates default to DateTime.MaxValue.Date, as in GetUserMessageListSended.
            DateTime startTime = PageHelper.GetFormValue("startTime", DateTime.MaxValue.Date);
            DateTime endTime = PageHelper.GetFormValue("endTime", DateTime.MaxValue.Date);

            List<IEDoc2InceptMessage> inceptMsgList = new List<IEDoc2InceptMessage>();
            int result_code = WebsiteUtility.Instance.MessageManagement.GetUserInceptMessageList(
                WebsiteUtility.CurrentUserToken, pageSize, pageNum, senderIds, title, startTime,
                endTime, ref pageCount, ref inceptMsgList);

            List<Dictionary<string, object>> dicInceptMsgList = new List<Dictionary<string, object>>();
            if (result_code == EDoc2ResultCode.Successful)
            {
                foreach (IEDoc2InceptMessage item in inceptMsgList)
                {
                    Dictionary<string, object> dicItem = new Dictionary<string, object>();
                    dicItem["msgId"] = item.MsgInceptId;
                    dicItem["msgInceptManType"] = item.MsgInceptManType;
                    dicItem["msgInceptManId"] = item.MsgInceptMan;
                    // The current recipient is always resolved as a person, while the old
                    // recipient uses the message's recipient type.
                    dicItem["msgInceptMan"] = this.GetInceptManByIds(item.MsgInceptMan, (int)EDoc2InceptManType.Man);
                    dicItem["msgOldInceptManId"] = item.MsgOldInceptMan;
                    dicItem["msgOldInceptMan"] = this.GetInceptManByIds(item.MsgOldInceptMan, item.MsgInceptManType);
                    dicItem["msgIsRead"] = item.MsgIsRead;
                    dicItem["msgIsUrgent"] = item.MsgIsUrgent;
                    dicItem["msgSendManId"] = item.MsgSendManId;
                    dicItem["msgSendMan"] = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(1, item.MsgSendManId, false);
                    dicItem["msgSendTime"] = item.MsgSendTime;
                    dicItem["msgTitle"] = item.MsgTitle;
                    string optContent = string.Empty;
                    if (item.MsgContent != null)
                    {
                        // Share-format content is reduced to its decoded body, just as for sent
                        // messages.
                        if (item.MsgContent.Contains("<?xml version=\"1.0\" encoding"))
                        {
                            ShareMessage message = Common.XmlHelper.XmlDeserialize<ShareMessage>(item.MsgContent, Encoding.UTF8);
                            optContent = Encoding.UTF8.GetString(Convert.FromBase64String(message.ShareMessageContent));

                        }
                        else
                        {
                            optContent = item.MsgContent;
                        }
                    }

                    dicItem["msgContent"] = optContent;
                    List<IEDoc2InceptMessageAttach> attachs = item.InceptMsgAttachList;
                    List<Dictionary<string, object>> dicattach = new List<Dictionary<string, object>>();
                    if (attachs != null)
                    {
                        foreach (IEDoc2InceptMessageAttach attachItem in attachs)
                        {
                            if (attachItem.AttachFile != null)
                            {
                                Dictionary<string, object> dicattachitem = new Dictionary<string, object>();
                                dicattachitem["id"] = attachItem.MsgAttachFileId;
                                // The attachment display name is the text after the first
                                // underscore, with the whole name kept when there is none.
                                dicattachitem["name"] = attachItem.AttachFile.FileName.Substring(attachItem.AttachFile.FileName.IndexOf("_") + 1);
                                dicattachitem["extName"] = attachItem.AttachFile.FileExtName;
                                dicattachitem["attachType"] = attachItem.MsgAttachFileType;
                                dicattach.Add(dicattachitem);
                            }
                        }
                    }
                    dicItem["msgAttachFiles"] = dicattach;
                    dicInceptMsgList.Add(dicItem);
                }

                int unReadMsgCount = 0;
                // The unread count is fetched and returned only when the list query succeeded.
                WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.GetUnRedCountByUserId(signedInUserId, ref unReadMsgCount);//未读消息
                result["unReadMsgCount"] = unReadMsgCount;
            }
            // The list and pageCount are written even on failure, with the list left empty.
            result["inceptMsgList"] = dicInceptMsgList;
            result["pageCount"] = pageCount;
            result["result"] = result_code;
        }

        /// <summary>
        /// 获取用户未读消息数量
        /// </summary>
        /// <param name="result"></param>
        private void GetUserInceptUnReadMessageCount(Dictionary<string, object> result)
        {
            // Uses the same signed-in user check as GetUserInceptMessage and returns code 4 below
            // the minimum key.
            int signedInUserId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(WebsiteUtility.CurrentUserToken);
            if (signedInUserId < (int)EDoc2LimitedValue.EDoc2UserMinkey)
            {
                result["result"] = 4;
                return;
            }

            int unReadMsgCount = 0;
            WebsiteUtility.Instance.DataProviderManager.DmsMessageDataProvider.GetUnRedCountByUserId(signedInUserId, ref unReadMsgCount);
            result["unReadMsgCount"] = unReadMsgCount;
            // After the user check passes, "result" is Successful whatever the count query did,
            // and the count is 0 if it was not filled.
            result["result"] = EDoc2ResultCode.Successful;
        }

        /// <summary>
        /// 设置消息为已阅读
        /// </summary>
        /// <param name="result"></param>
        private void SetMessageForReaded(Dictionary<string, object> result)
        {
            // Marks one received message read by its numeric id; a missing field gives id 0.
            int inceptMsgId = Convert.ToInt32((string)this.Context.Request.Form["inceptMsgId"]);
            int result_code = WebsiteUtility.Instance.MessageManagement.SetMessageForReaded(WebsiteUtility.CurrentUserToken, inceptMsgId);
            result["result"] = result_code;
        }

        /// <summary>
        /// 删除已接收消息
        /// </summary>
        /// <param name="result"></param>
        private void DeleteInceptedMessage(Dictionary<string, object> result)
        {
            string inceptMsgIds = (string)this.Context.Request.Form["inceptMsgIds"];
            // The id string is passed unparsed to the service, which does the splitting and
            // returns the code.
            int result_code = WebsiteUtility.Instance.MessageManagement.DeleteInceptedMessageByInceptMsgId(WebsiteUtility.CurrentUserToken, inceptMsgIds);
            result["result"] = result_code;
        }

        /// <summary>
        /// 删除已发送消息
        /// </summary>
        /// <param name="result"></param>
        private void DeleteSendedMessage(Dictionary<string, object> result)
        {
            string sendMsgIds = (string)this.Context.Request.Form["sendMsgIds"];
            // Same as DeleteInceptedMessage but for sent messages; the raw id string goes to the
            // service.
            int result_code = WebsiteUtility.Instance.MessageManagement.DeleteSendedMessageBySendMsgId(WebsiteUtility.CurrentUserToken, sendMsgIds);
            result["result"] = result_code;
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="result"></param>
        private void DeleteLocalAttachFile(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)this.Context.Request.Form["fileId"]);
            int method_result;
            IEDoc2File file;
            method_result = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
            // The parent folder is looked up only when the file was found, so pfolder is null for
            // a missing file.
            IEDoc2Folder pfolder = file != null ? WebsiteUtility.Instance.EDoc2FileManagement.GetParentFolder(file.ParentFolderId) : null;//判断是否属于内部消息附件
            // Deletion needs a successful lookup and a parent folder equal to the attachment root
            // folder. The same parent test then runs again before the creator check.
            if (method_result == 0 && file != null && pfolder != null && pfolder.FolderId == WebsiteUtility.AttachmentRootFolderId)
            {
                IEDoc2Folder p_pfolder = WebsiteUtility.Instance.EDoc2FileManagement.GetParentFolder(file.ParentFolderId);
                if (p_pfolder != null && p_pfolder.FolderId == WebsiteUtility.AttachmentRootFolderId)
                {
                    int userId = WebsiteUtility.CurrentUser.IdentityId;
                    // Only the user who created the attachment may delete it; any other user falls
                    // through to 2001.
                    if (file.FileCreateOperator == userId)
                    {
                        // The file is deleted with false and empty strings for the remaining
                        // arguments, and the service's code is returned directly.
                        method_result = WebsiteUtility.Instance.DocumentManagement.DeleteFile(WebsiteUtility.CurrentUserToken, fileId, false, string.Empty, string.Empty);
                        result["result"] = method_result;
                        return;
                    }
                }
            }

            // 2001 covers every case that did not delete: lookup failure, missing file, another
            // parent folder, or another creator.
            result["result"] = 2001;
        }

        #region 拷贝到界面

        /// <summary>
        /// 预览消息发送.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SendPreviewMessage(Dictionary<string, object> result)
        {
            // The token comes from the request values rather than from the signed-in session, so
            // the caller can report on another session's behalf.
            string token = PageHelper.GetRequestValue("token");
            int fileId = PageHelper.GetFormValue("fileId", 0);
            string code = PageHelper.GetFormValue("code", "");
            // The client address defaults to WebsiteUtility.UserHostAddress; the other
            // Send*Message handlers default to an empty string.
            string userHostAddress = PageHelper.GetFormValue("userHostAddress", WebsiteUtility.UserHostAddress);

            int tmp_result = WebsiteUtility.Instance.DocumentManagement.SendPreviewMessage(token, fileId, userHostAddress, code);
            result["result"] = tmp_result;
        }

        /// <summary>
        /// Sends the preview file version message.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SendPreviewFileVersionMessage(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fileId = PageHelper.GetFormValue("fileId", 0);
            // fileId and fileVerId default to 0 when absent and are passed to the service
            // unchecked.
            int fileVerId = PageHelper.GetFormValue("fileVerId", 0);
            string userHostAddress = PageHelper.GetFormValue("userHostAddress", "");

            int tmp_result = WebsiteUtility.Instance.DocumentManagement.SendPreviewFileVersionMessage(token, fileId, userHostAddress, fileVerId);
            result["result"] = tmp_result;
        }

        /// <summary>
        /// 下载消息发送.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SendDownloadMessage(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fileId = PageHelper.GetFormValue("fileId", 0);
            // isFolderObj defaults to true when the field is absent.
            bool isFolderObj = PageHelper.GetFormValue("isFolderObj", true);
            string userHostAddress = PageHelper.GetFormValue("userHostAddress", "");
            string code = PageHelper.GetFormValue("code", "");

            int tmp_result = WebsiteUtility.Instance.DocumentManagement.SendDownloadMessage(token, fileId, isFolderObj, userHostAddress, code);
            result["result"] = tmp_result;
        }

        /// <summary>
        /// 下载版本消息发
        /// </summary>
        /// <param name="result">The result.</param>
        public void SendFileVersionDownloadMessage(Dictionary<string, object> result)
        {
            int tmp_result = EDoc2ResultCode.Successful;
            string token = PageHelper.GetRequestValue("token");
            // The form field named fileId carries the file version id here.
            int fileVersionId = PageHelper.GetFormValue("fileId", 0);
            string userHostAddress = PageHelper.GetFormValue("userHostAddress", "");
            // Without an address, the overload that takes only the token and the version id is
            // called.
            if (string.IsNullOrEmpty(userHostAddress))
            {
                tmp_result = WebsiteUtility.Instance.DocumentManagement.SendFileVersionDownloadMessage(token, fileVersionId);
            }
            else
            {
                tmp_result = WebsiteUtility.Instance.DocumentManagement.SendFileVersionDownloadMessage(token, fileVersionId, userHostAddress);
            }

            result["result"] = tmp_result;
        }

        /// <summary>
        /// 发送保密版本之间转换的消息
        /// </summary>
        /// <param name="result"></param>
        public void SendFileSecPublishMessage(Dictionary<string, object> result)
        {
            int tmp_result = EDoc2ResultCode.Successful;
            int fileId = PageHelper.GetFormValue("fileId", 0);
            // expiredAt is passed as raw text together with the isExpiredAt flag, and the service
            // interprets both.
            string strtime = PageHelper.GetFormValue("expiredAt", "");
            bool isExpiredAt = PageHelper.GetFormValue("isExpiredAt", false);

            // No token is passed: the secret-version message is sent by file id alone.
            tmp_result = WebsiteUtility.Instance.DocumentManagement.SendSecpublishMessage(fileId, isExpiredAt, strtime);

            result["result"] = tmp_result;
        }


        #endregion
    }
}
