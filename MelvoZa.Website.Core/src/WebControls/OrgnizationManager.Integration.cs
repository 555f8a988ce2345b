/*
 * Request handlers for an administration control. Each handler takes a shared result dictionary,
 * reads its inputs from the request or form, calls the authentication, user and department
 * services or the website's management objects, and writes a status code plus any data back into
 * that dictionary. The handlers cover testing integrated sign-in, creating and removing
 * application integrations and their tokens, reading a user's organization details, searching and
 * deleting log dumps along with their stored files, searching files, undoing file creation, and
 * paging personal folders. Across these handlers, 0 marks success, 1 marks failure and 9 marks a
 * missing integration record.
 */
using MelvoZa.Api;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Core;
using MelvoZa.Data;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Message;
using MelvoZa.PermCtrl;
using MelvoZa.Storage;
using MelvoZa.Website.Core.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MelvoZa.Website.WebControls
{
    public partial class OrgnizationManager : RichClientControl
    {
        /// <summary>
        /// 测试集成用户
        /// </summary>
        /// <param name="result"></param>
        public void TestIntegrateAuth(Dictionary<string, object> result)
        {
            // Any exception, such as a missing field in the posted JSON, is caught below and
            // reported as result 1.
            try
            {
                // The "json" request value must be an object with account, password and template
                // properties. Reading .Value on each one yields the raw string.
                dynamic json = JsonConvert.DeserializeObject(PageHelper.GetRequestValue("json"));
                string username, password, templete;
                username = json.account.Value;
                password = json.password.Value;
                templete = json.template.Value;
                int errorCode;
                string wrongCount;
                // The client's host address is passed along with the credentials. The service
                // returns an error code and fills wrongCount through the out parameter.
                errorCode = OrgServiceFactory.AuthenticationService.TestIntegrateAuth(username, password, templete, WebsiteUtility.UserHostAddress, out wrongCount);
                result["result"] = errorCode;
                result["wrongCount"] = wrongCount;
            }
            catch (Exception ex)
            {
                // On an exception the message text goes under the wrongCount key, so the caller
                // reads the error text from the same field it would otherwise read the count from.
                result["result"] = 1;
                result["wrongCount"] = ex.Message;
            }

        }
        /// <summary>
        /// 获取同步AD配置信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetSyncInfo(Dictionary<string, object> result)
        {

            // Returns the sync configuration list unchanged; no status code is written.
            var list = OrgServiceFactory.AuthenticationService.GetSyncConfigInfos();
            result["data"] = list;
        }

        /// <summary>
        /// 中断登陆用户身份
        /// </summary>
        /// <param name="result"></param>
        public void UndoImpersonate(Dictionary<string, object> result)
        {
            // Ends the impersonation tied to the posted token. Nothing is written to result.
            string token = PageHelper.GetRequestValue("token");
            WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
        }

        /// <summary>
        /// 获取集成Token
        /// </summary>
        /// <param name="result"></param>
        protected void GetIntegToken(Dictionary<string, object> result)
        {
            // "{0:0000}" pads 34 to "0034" and "N" writes the GUID as 32 hex digits with no
            // hyphens, so each token is 36 characters: "0034" followed by 32 random hex digits.
            var token = string.Format("{0:0000}{1:N}", 34, Guid.NewGuid());

            // The token is only handed to the caller here. It is stored later, when the form is
            // posted to SaveInteg.
            result["integtoken"] = token;

        }

        /// <summary>
        /// 增加集成
        /// </summary>
        /// <param name="result"></param>
        protected void SaveInteg(Dictionary<string, object> result)
        {
            // All values come from the posted form. When enableweb is absent it defaults to false.
            var token = PageHelper.GetFormValue("integtoken");
            var appid = PageHelper.GetFormValue("appid");
            var appname = PageHelper.GetFormValue("appname");
            var account = PageHelper.GetFormValue("account");
            var userid = PageHelper.GetFormValue("userid");
            var remark = PageHelper.GetFormValue("remark");
            var id = PageHelper.GetFormValue("id");
            var oldtoken = PageHelper.GetFormValue("oldtoken");
            var enableweb = PageHelper.GetFormValue("enableweb", false);
            // The current user is set as creator. On an update this is replaced with the stored
            // creator below. AppIp is always saved as an empty string.
            AppintegrationInfo appintegrationInfo = new AppintegrationInfo()
            {
                Account = account,
                Appid = appid,
                AppIp = "",
                AppName = appname,
                Creator = WebsiteUtility.CurrentUserInfo.ID,
                Remark = remark,
                Token = token,
                UserId = userid,
                EnableWeb = enableweb
            };
            try
            {
                // An empty or blank id means a new integration. Any other id updates the existing
                // record.
                if (string.IsNullOrWhiteSpace(id))
                {
                    OrgServiceFactory.AuthenticationService.CreateAppintegration(appintegrationInfo);
                }
                else
                {
                    // The existing record is loaded first so its creation time, creator and ID
                    // carry over. Without this, an update would overwrite them with the new
                    // values.
                    var appintegrationInfoOld = OrgServiceFactory.AuthenticationService.GetAppintegrationInfoById(id);
                    if (appintegrationInfoOld == null)
                    {
                        // The id no longer matches a record, so the handler stops with code 9 and
                        // does not create a new record.
                        result["result"] = 9;
                        return;
                    }
                    appintegrationInfo.CreateTime = appintegrationInfoOld.CreateTime;
                    appintegrationInfo.Creator = appintegrationInfoOld.Creator;
                    appintegrationInfo.ID = appintegrationInfoOld.ID;
                    OrgServiceFactory.AuthenticationService.UpdateAppintegration(appintegrationInfo);
                    // When the token was replaced, sessions using the previous token are signed
                    // out after the update is saved.
                    if (!string.IsNullOrWhiteSpace(oldtoken))
                    {
                        OrgServiceFactory.AuthenticationService.SignOut(oldtoken);
                    }
                }
                result["result"] = 0;
            }
            catch (Exception)
            {
                // A failure in create, lookup, update or sign-out all return the same code 1.
                result["result"] = 1;
            }
        }
        /// <summary>
        /// 获取集成信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetIntegInfo(Dictionary<string, object> result)
        {
            // Returns data only when both the integration record and its bound user exist and that
            // user's status is Normal. Every other case gives code 9.
            var id = PageHelper.GetFormValue("id");
            var appintegrationInfo = OrgServiceFactory.AuthenticationService.GetAppintegrationInfoById(id);
            if (appintegrationInfo != null)
            {
                var userinfo = OrgServiceFactory.UserService.GetUserBasicInfoById(appintegrationInfo.UserId);
                if (userinfo != null && userinfo.Status == UserStatus.Normal)
                {
                    result["data"] = appintegrationInfo;
                    result["userdata"] = userinfo;
                    result["result"] = 0;
                    return;
                }
            }
            result["result"] = 9;
        }
        /// <summary>
        /// 获取集成应用列表信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetAppIntegList(Dictionary<string, object> result)
        {
            // Returns the full integration list with no paging and no status code.
            var list = OrgServiceFactory.AuthenticationService.GetAppintegrationInfos();
            result["data"] = list;
        }

        /// <summary>
        /// 删除集成应用
        /// </summary>
        /// <param name="result"></param>
        protected void DelAppInteg(Dictionary<string, object> result)
        {
            // Both the record id and its token are needed. The token is used for the sign-out and
            // is also passed to the delete call.
            var id = PageHelper.GetFormValue("id");
            var token = PageHelper.GetFormValue("integtoken");
            // If the sign-out throws, the delete is skipped and code 1 is returned.
            try
            {
                //先踢下线
                OrgServiceFactory.AuthenticationService.SignOut(token);
                //再删集成
                OrgServiceFactory.AuthenticationService.DeleteAppintegration(id, token);
                result["result"] = 0;
            }
            catch (Exception)
            {
                result["result"] = 1;
            }
        }
        /// <summary>
        /// 获取用户组织机构信息
        /// </summary>
        /// <param name="result"></param>
        public void GetUserOrganizationInfo(Dictionary<string, object> result)
        {
            // If userId is missing it defaults to 0.
            int userId = PageHelper.GetFormValue("userId", 0);
            UserInfo userinfo;
            // The user object is filled through the out parameter and may come back null.
            WebsiteUtility.Instance.OrgnizationManagement.GetUserByIdentityId(userId, out userinfo);
            if (userinfo != null)
            {
                // The main department name is not part of the loaded user, so it is looked up
                // separately and copied onto the user before it is returned.
                DepartmentInfo depinfo = OrgServiceFactory.DepartmentService.GetDepartmentById(userinfo.MainDepartmentId);
                if (depinfo != null)
                {
                    userinfo.MainDepartmentName = depinfo.Name;
                }
            }
            UserOrganizationInfo info;
            // Organization info is fetched even when no user was found, and the result is always
            // 0, so callers must check "user" for null.
            WebsiteUtility.Instance.OrgnizationManagement.GetUserOrganizationInfo(userId, out info);
            result["result"] = 0;
            result["data"] = info;
            result["user"] = userinfo;
            return;

        }

        /// <summary>
        /// 逻辑转储备份
        /// </summary>
        /// <param name="result"></param>
        public void GetDumpByLoginName(Dictionary<string, object> result)
        {
            // The result starts as 1 and is set to 0 only after the search finishes, so any
            // exception leaves 1 and puts the exception under "message".
            result["result"] = 1;
            try
            {
                List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                LogDumpSearchInfo searchInfo = new LogDumpSearchInfo();
                string account = PageHelper.GetRequestValue("account");
                string clientType = PageHelper.GetRequestValue("clienttype");
                string lastStartTime = PageHelper.GetRequestValue("laststarttime");
                string lastEndTime = PageHelper.GetRequestValue("lastendtime");
                // Paging defaults to page 1 with 10000 rows when the values are absent.
                int pageNum = int.Parse(RequestExtend.GetUNLDAP(Context.Request, "pageNum", "1"));
                int pageSize = int.Parse(RequestExtend.GetUNLDAP(Context.Request, "pageSize", "10000"));
                UserInfo userInfo = new UserInfo();
                // An empty account searches all users. Otherwise the account is resolved to a user
                // ID for the filter.
                if (account.Length > 0)
                {
                    userInfo = OrgServiceFactory.UserService.GetUserByAccount(account);
                    searchInfo.UserId = userInfo.ID;
                }


                // The client type "10" is sent to the search as -1. Any other value is converted
                // to an integer as given.
                if (clientType.Equals("10"))
                {
                    searchInfo.ClientTypeId = -1;
                }
                else
                {
                    searchInfo.ClientTypeId = Convert.ToInt32(clientType);
                }


                // The time filter is applied only when both bounds are present. If either is
                // blank, both are cleared.
                if (string.IsNullOrWhiteSpace(lastStartTime) || string.IsNullOrWhiteSpace(lastEndTime))
                {
                    searchInfo.LastStartTime = null;
                    searchInfo.LastEndTime = null;

                }
                else
                {
                    searchInfo.LastStartTime = Convert.ToDateTime(lastStartTime);
                    searchInfo.LastEndTime = Convert.ToDateTime(lastEndTime);
                }
                searchInfo.pageNum = pageNum;
                searchInfo.pageSize = pageSize;
                int totalCount = 0;
                // totalCount is passed by reference and set by the service to the full match
                // count, which can exceed the rows on this page.
                foreach (var logDumpInfo in OrgServiceFactory.AuthenticationService.GetLogDumpInfos(searchInfo, ref totalCount))
                {
                    list.Add(GetLogDumpDict(logDumpInfo));
                }

                result["result"] = 0;
                result["data"] = list;
                result["totalCount"] = totalCount;
            }
            catch (Exception ex)
            {
                result["message"] = ex;
            }
        }

        /// <summary>
        /// 获取信息列表
        /// </summary>
        /// <param name="logDumpInfo"></param>
        /// <returns></returns>
        protected Dictionary<string, object> GetLogDumpDict(LogDumpInfo logDumpInfo)
        {
            // Flattens a dump record for the client. The user appears as "Name(Account)", with the
            // account in parentheses and no space before it.
            Dictionary<string, object> dict = new Dictionary<string, object>
            {
                ["id"] = logDumpInfo.LogDumpId,
                ["userName"] = logDumpInfo.UserName + "(" + logDumpInfo.UserAccount + ")",
                ["createTime"] = logDumpInfo.LogDumpCreateTime,
                ["logDumpType"] = logDumpInfo.LogDumType,
                ["fileName"] = logDumpInfo.FileName
            };

            return dict;
        }

        /// <summary>
        /// Deletes one log dump: the stored file first, then its record.
        /// </summary>
        public void DeleteLogDump(Dictionary<string, object> result)
        {

            try
            {
                // The id is read from the "Id" request value, with a capital I.
                string id = PageHelper.GetRequestValue("Id");
                var s = OrgServiceFactory.AuthenticationService.GetLogDump(id);
                string path = s.FilePath;
                DateTime time = s.LogDumpCreateTime;
                // The storage provider locates the file by its path together with the creation
                // time in ticks. If this throws, the record is left in place.
                WebsiteUtility.Instance.SharedStorageProvider.DeleteFile(path, time.Ticks, false);
                OrgServiceFactory.AuthenticationService.DeleteLogDump(id);
                // Only success writes a result code. A failure writes only "message".
                result["result"] = 0;
            }
            catch (Exception ex)
            {
                result["message"] = ex;
            }
        }

        /// <summary>
        /// Deletes every log dump's stored file and then all dump records.
        /// </summary>
        public void DeleteLogDumpAll(Dictionary<string, object> result)
        {

            try
            {

                // The list is loaded before anything is deleted, because the file paths and times
                // are needed to remove the stored files.
                List<LogDumpInfo> logDumpInfos = OrgServiceFactory.AuthenticationService.GetLogDumpList();
                DeleteLogDumpFile(logDumpInfos);
                // Records are cleared only after every file deletion succeeds. An exception
                // partway through leaves all records and any files not yet reached.
                OrgServiceFactory.AuthenticationService.DeleteLogDumpAll();


                result["result"] = 0;
            }
            catch (Exception ex)
            {
                result["message"] = ex;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="logDumpInfos"></param>
        public void DeleteLogDumpFile(List<LogDumpInfo> logDumpInfos)
        {
            // Uses the same path plus creation-time ticks pair as DeleteLogDump to find each
            // stored file.
            foreach(LogDumpInfo logDumpInfo in logDumpInfos)
            {
                string path = logDumpInfo.FilePath;
                DateTime time = logDumpInfo.LogDumpCreateTime;
                WebsiteUtility.Instance.SharedStorageProvider.DeleteFile(path, time.Ticks, false);
            }
        }
        /// <summary>
        /// Searches files by creator, name and creation-date range with paging and sorting,
        /// returning rows built by GetFileInfoDict.
        /// </summary>
        public void GetFileBySerach(Dictionary<string, object> result)
        {
            result["result"] = 1;
            try
            {
                List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                FileSearchInfo searchInfo = new FileSearchInfo();
                string userId = PageHelper.GetRequestValue("userId");
                string fileName = PageHelper.GetRequestValue("filename");
                string lastStartTime = PageHelper.GetRequestValue("laststarttime");
                string lastEndTime = PageHelper.GetRequestValue("lastendtime");
                // These handlers read paging through RequestExtend.Get, while the dump search uses
                // GetUNLDAP. The defaults are the same: page 1, 10000 rows.
                int pageNum = int.Parse(RequestExtend.Get(Context.Request, "pageNum", "1"));
                int pageSize = int.Parse(RequestExtend.Get(Context.Request, "pageSize", "10000"));

                string sortType = (string)Context.Request.Form["sortType"];
                // Convert.ToBoolean treats a missing sortDesc (null) as false, so sorting defaults
                // to ascending.
                bool sortDesc = Convert.ToBoolean((string)Context.Request.Form["sortDesc"]);

                UserInfo userInfo = new UserInfo();
                if (userId.Length > 0)
                {
                    searchInfo.UserId = userId;
                }


                // A blank file name is stored as null so the search applies no name filter.
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    searchInfo.FileName = null;
                }
                else
                {

                    searchInfo.FileName = fileName;
                }

                if (string.IsNullOrWhiteSpace(lastStartTime) || string.IsNullOrWhiteSpace(lastEndTime))
                {
                    searchInfo.LastStartTime = null;
                    searchInfo.LastEndTime = null;
                    
                }
                else
                {
                    searchInfo.LastStartTime = Convert.ToDateTime(lastStartTime);
                    // The end bound is moved forward one day so a date-only end value covers that
                    // whole day. For example, an end of 2020-05-03 becomes midnight at the start
                    // of 2020-05-04.
                    searchInfo.LastEndTime = Convert.ToDateTime(lastEndTime).AddDays(1);
                }
                searchInfo.pageNum = pageNum;
                searchInfo.pageSize = pageSize;
                searchInfo.sortDesc = sortDesc;
                searchInfo.sortType = sortType;
                int totalCount = 0;
                // totalCount is set by reference to the full match count.
                foreach (var fileInfo in WebsiteUtility.Instance.EDoc2FileManagement.SelectPageByfileSearchInfo(searchInfo, ref totalCount))
                {
                    
                    list.Add(GetFileInfoDict(fileInfo));
                }

                result["result"] = 0;
                result["data"] = list;
                result["totalCount"] = totalCount;
            }
            catch (Exception ex)
            {
                result["message"] = ex;
            }
        }

        /// <summary>
        /// Builds one row per file. It makes a separate user lookup for each file to show the
        /// creator.
        /// </summary>
        protected Dictionary<string, object> GetFileInfoDict(IEDoc2File fileInfo)
        {
           
            Dictionary<string, object> dict = new Dictionary<string, object>();
            var user = OrgServiceFactory.UserService.GetBasicInfo(fileInfo.FileCreateOperator);
            dict["id"] = fileInfo.FileId;
            dict["fileExtName"] = fileInfo.FileExtName;
            dict["fileName"] = fileInfo.FileName;
            // The stored file path is converted through the document manager before display.
            dict["filePath"] = WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(fileInfo.FilePath);
            dict["fileCurSize"] = fileInfo.FileCurSize;
            // Unlike the dump rows, the creator here is formatted as "Name (Account)", with a
            // space before the parenthesis.
            dict["fileCreateOperatorName"] = user.Name + " (" + user.Account + ")";
            dict["fileCreateTime"] = fileInfo.FileCreateTime;
            dict["parentFolderId"] = fileInfo.ParentFolderId;

            return dict;

        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="result"></param>
        protected void FileCalcelByFileId(Dictionary<string, object> result)
        {
            // errorCode is overwritten on each pass, so the result reports only the last file's
            // code and earlier codes are discarded.
            var errorCode = 1;
            // strFileIds is a comma-separated list of integer file IDs, for example "12,15" undoes
            // files 12 and 15 in that order.
            var fileIds = ((string)this.Context.Request.Form["strFileIds"]).Split(',');
            for (int i = 0; i < fileIds.Length ; i++)
            {
                // Each undo runs with the current user's token.
                errorCode = WebsiteUtility.Instance.DocumentManagement.UndoCreateInVerByfile(WebsiteUtility.CurrentUserToken, Convert.ToInt32(fileIds[i]));
            }
            result["result"] = errorCode;
        }

        /// <summary>
        /// 获取所有个人文件柜列表
        /// </summary>
        /// <param name="result"></param>
        public void GetAllPersonFolder(Dictionary<string, object> result)
        {
            // Both values default to 1 when absent, so a request with neither returns one folder
            // from the first page.
            var pageIndex = int.Parse(PageHelper.GetFormValue("pageIndex", "1"));
            var pageLength = int.Parse(PageHelper.GetFormValue("pageLength", "1"));
            if (pageIndex < 1 || pageLength < 1)
            {
                result["result"] = 4505;//参数错误
                return;
            }
            List<IEdoc2AllPersonFileFolder> list;
            int total;
            list = WebsiteUtility.Instance.EDoc2FileManagement.GetAllPersonFolderMapper(pageIndex, pageLength, out total);
            result["total"] = total;//总数

            // Here "result" holds the folder list itself rather than a status code, and the total
            // count is returned beside it.
            result["result"] = list;
            return;

        }

        #region 组织结构数据

        /// <summary>
        /// Cache settings for this control: name "strategyCache", append-only, with EnableCSC
        /// turned on, and entries expire after 3600 seconds (one hour).
        /// </summary>
        private EDoc2CacheManager configCache = new EDoc2CacheManager(new CacheConfig
        {
            CacheName = "strategyCache",
            Appendonly = true,
            EnableCSC = true,
            ExpiredSeconds = TimeSpan.FromHours(1).TotalSeconds
        });
        #endregion

        /// <summary>
        /// Delegate that takes a user ID, a login name and a display name.
        /// </summary>
        private delegate void PushLoginMsgDelegate(int nUserId, string strUserLoginNamge, string strName);
    }
}
