/*
 * Routes form-posted calls to handler classes found by reflection, and builds folder-tree and
 * folder-listing data as dictionaries that are sent back as JSON. Index reads a module name and a
 * method name and resolves a type in a fixed namespace. It stores one handler instance and the
 * matched method in two static hashtables that every request shares, then invokes the method with
 * a result dictionary that the method fills. LoadChildren and GetFolderChildren read form fields
 * and place a numeric result code and folder data in the result. The two GetFolderDict overloads
 * flatten a folder object into a dictionary and replace the display names of root, personal and
 * team folders. Login passes credentials to an authentication service.
 */
using AutoMapper;
using MelvoZa.AppService.Xss;
using MelvoZa.Core;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.LogAnalysis;
using MelvoZa.Website;
using MelvoZa.Website.Models;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Const;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using MelvoZa.Team;

namespace MelvoZa.WebApiServer.Controllers
{
    [FieldXssFilter]
    public class WebCoreController : BaseController
    {
        private int _topTeamFolderId = 7;

        public WebCoreController()
        {

        }

        /// <summary>
        /// Modules maps a module name to the single handler instance that all later requests for
        /// that module reuse. Methods maps the concatenated module and method name to its
        /// MethodInfo. Both are read without a lock and written inside lock(Methods).
        /// </summary>
        public static Hashtable Modules = new Hashtable();
        public static Hashtable Methods = new Hashtable();

        public ContentResult Index()
        {
            // The form fields module and fun choose the handler type and its method below.
            string requestModuleName = PageHelper.GetFormValue("module", "WebClient");
            string requestMethodName = PageHelper.GetFormValue("fun", "GetFileById");
            Dictionary<string, object> Result = new Dictionary<string, object>();

            try
            {
                // A non-empty key from FilterRequest is thrown as an ArgumentException, so the
                // outer catch turns it into the serialized exception result and no handler runs.
                string FilterKey = FilterRequest();
                if (!string.IsNullOrEmpty(FilterKey))
                {
                    throw new ArgumentException("非法字符串：" + FilterKey);
                }
                MethodInfo method;

                Type methodType;
                object HandleInstanece;
                // The key is a plain concatenation, e.g. "WebClient" + "GetFileById" gives
                // "WebClientGetFileById".
                string cacheKey = requestModuleName + requestMethodName;
                if (Methods.Contains(cacheKey))
                {
                    // On a cache hit the instance comes from Modules by module name alone. It was
                    // stored there in the same locked block that stored the method.
                    method = Methods[cacheKey] as MethodInfo;
                    methodType = method.DeclaringType;
                    HandleInstanece = Modules[requestModuleName];
                }
                else
                {
                    // The assembly-qualified name picks a type in namespace
                    // MelvoZa.Website.WebControls inside the MelvoZa.Website.Core assembly. If no
                    // such type exists, Type.GetType returns null and the GetMethod call throws,
                    // which the outer catch reports.
                    string TypeName = string.Format("MelvoZa.Website.WebControls.{0},MelvoZa.Website.Core", requestModuleName);
                    methodType = Type.GetType(TypeName);
                    // Only an instance method, public or non-public, whose single parameter is
                    // Dictionary<string, object> matches. Any other signature yields null.
                    method = methodType.GetMethod(requestMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Dictionary<string, object>) }, null);
                    // Each cache miss creates a new handler and overwrites the Modules entry. A
                    // method that is not found is never cached in Methods, so every such request
                    // repeats the lookup and the creation.
                    HandleInstanece = Activator.CreateInstance(methodType);
                    lock (Methods)
                    {
                        Modules[requestModuleName] = HandleInstanece;
                        if (method != null)
                            Methods[cacheKey] = method;
                    }
                }

                // An unresolved method returns an exception result built from code 5701 instead of
                // throwing.
                if (method == null)
                {
                    var ht = new Dictionary<string, object>();
                    ht["Exception"] = 5701;
                    return Content(JsonConvert.SerializeObject(WebsiteUtility.GetExceptionResult(ht)));
                }

                try
                {
                    if (!string.IsNullOrEmpty(requestMethodName))
                    {
                        // The token uniqueness check runs only for GetCurrentUser and
                        // GetUserByTokenInPreview, and only when the request lacks a header named
                        // outpublish.html. A non-empty check result becomes the whole response,
                        // and the handler is skipped. Any exception in this block is swallowed,
                        // and the call goes on.
                        if (!Request.Headers.ContainsKey("outpublish.html"))
                        {
                            if (requestMethodName == "GetCurrentUser" || requestMethodName == "GetUserByTokenInPreview")
                            {
                                string checkResult = WebsiteUtility.CheckTokenUnique();
                                if (!string.IsNullOrEmpty(checkResult))
                                {
                                    return Content(checkResult);
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }

                // The log model stays null unless info logging is enabled and CheckRule accepts
                // the "Type.Method" name. The later logging block tests for that null. Setup
                // failures are swallowed so that they cannot stop the call.
                LogAnalysisMessageModel logAnalysisModel = null;
                if (LogAnalysisHelper.IsInfoEnabled())
                {
                    try
                    {
                        PatternInterceptModuleEnum moduleType = PatternInterceptModuleEnum.WebAPI;
                        string methodName = GetMethodName(method, methodType);

                        if (LogAnalysisHelper.CheckRule(moduleType, methodName))
                        {
                            logAnalysisModel = new LogAnalysisMessageModel();
                            logAnalysisModel.InterceptModuleId = moduleType;
                            logAnalysisModel.MethodName = methodName;
                            logAnalysisModel.MethodArgs = PageHelper.getFormParam();
                            logAnalysisModel.CallStartTime = DateTime.Now;
                        }
                    }
                    catch
                    {

                    }
                }

                // The handler writes its output into Result in place, and its return value is
                // ignored. An exception thrown inside it arrives wrapped in
                // TargetInvocationException and is serialized by the outer catch.
                method.Invoke(HandleInstanece, new object[] { Result });

                // Dates go out in Microsoft "\/Date(...)\/" form and are converted to local time.
                string resultJson = JsonConvert.SerializeObject(Result, new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });

                if (LogAnalysisHelper.IsInfoEnabled())
                {
                    try
                    {
                        if (logAnalysisModel != null && !string.IsNullOrEmpty(logAnalysisModel.MethodName))
                        {
                            // If no start time was recorded, the start is set one minute before
                            // the end, so the logged span is one minute rather than measured from
                            // DateTime.MinValue.
                            if (logAnalysisModel.CallStartTime == default(DateTime))
                                logAnalysisModel.CallStartTime = DateTime.Now.AddMinutes(-1);
                            logAnalysisModel.CallEndTime = DateTime.Now;
                            logAnalysisModel.MethodReturn = resultJson;
                            // The serialized response is stored as MethodReturn, so the log holds
                            // exactly what the client receives.
                            LogAnalysisHelper.WriteLog(logAnalysisModel, false);
                        }
                    }
                    catch
                    {

                    }
                }

                return Content(resultJson);
            }
            catch (Exception exp)
            {
                // Any failure above, including reflection and handler exceptions, is sent back as
                // a normal content response built by GetExceptionResult, not as an HTTP error.
                var ht = new Dictionary<string, object>();
                ht["Exception"] = exp;
                return Content(JsonConvert.SerializeObject(WebsiteUtility.GetExceptionResult(ht)));
            }
        }

        /// <summary>
        /// 获取方法名称，包括类型名
        /// </summary>
        /// <param name="method"></param>
        /// <param name="methodType"></param>
        /// <returns></returns>
        protected string GetMethodName(MethodInfo method, Type methodType)
        {
            // For example, type WebClient and method GetFileById give "WebClient.GetFileById".
            // This is the name CheckRule matches against.
            return string.Format("{0}.{1}", methodType.Name, method.Name);
        }

        //文件夹树控件
        [HttpPost]
        public JsonResult LoadChildren()
        {
            // The initial code 7 is what the client receives when fId, loadType or folderType
            // fails to parse. It is overwritten with OK only once parsing succeeds.
            Dictionary<string, object> result = new Dictionary<string, object>() { { "result", 7 } };
            string CurrentUserToken = WebsiteUtility.CurrentUserToken;
            // folderId
            string inFId = (string)Request.Form["fId"];
            int fId;
            if (!int.TryParse(inFId, out fId))
                return new JsonResult(result);
            // loadType
            string inLoadType = (string)Request.Form["loadType"];
            int loadType;
            if (!int.TryParse(inLoadType, out loadType))
                return new JsonResult(result);
            // folderType
            string inFolderType = (string)Request.Form["folderType"];
            // A missing folderType falls back to OrginazitionFolder. A value that is present but
            // not numeric ends the request with the initial code.
            int folderType;
            if (string.IsNullOrEmpty(inFolderType))
                folderType = (int)DocFolderType.OrginazitionFolder;
            else
            {
                if (!int.TryParse(inFolderType, out folderType))
                    return new JsonResult(result);
            }
            try
            {
                // OK is set before any lookup. Only a failing child-list call or an exception
                // replaces it, and the return code of the single-folder lookup is ignored.
                result["result"] = (int)ErrorCodeEnum.OK;
                // 如果是读取当前文件夹，则正常
                if ((loadType & (int)DocMask.Me) > 0)
                {
                    EDoc2FolderInfo thisFolderInfo;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(CurrentUserToken, fId, out thisFolderInfo);
                    result["thisFolder"] = thisFolderInfo;
                }
                // 如果是读取下级文件夹，那么先获取当前文件夹下级文件夹，再根据当前文件夹下级文件夹的个数，判断当前文件夹是否有下级文件夹
                if ((loadType & (int)DocMask.Children) > 0)
                {
                    List<EDoc2FolderInfoLeft> folderInfos;
                    int errorCode;
                    // Public folders always list the top public children whatever fId is. Personal
                    // folders list the top personal children only when fId equals the user's top
                    // personal folder id, and otherwise list fId's children like every other type.
                    if (folderType == (int)DocFolderType.PublicFolder)
                        errorCode = WebsiteUtility.Instance.DocumentManagement.GetTopPublicChildFolderList(CurrentUserToken, out folderInfos);
                    else if (folderType == (int)DocFolderType.PersonalFolder)
                    {
                        int personalId;
                        WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(CurrentUserToken, out personalId);
                        if (fId == personalId)
                            errorCode = WebsiteUtility.Instance.DocumentManagement.GetTopPersonalChildFolderList(CurrentUserToken, out folderInfos);
                        else
                            errorCode = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(CurrentUserToken, fId, out folderInfos);
                    }
                    else
                        errorCode = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(CurrentUserToken, fId, out folderInfos);
                    // The folders key is set even when the listing call fails, alongside the
                    // failing code.
                    if (errorCode != (int)ErrorCodeEnum.OK)
                        result["result"] = errorCode;
                    result["folders"] = folderInfos;
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and reported as CommonException. Any keys already filled
                // stay in the result.
                result["result"] = (int)ErrorCodeEnum.CommonException;
                WebsiteUtility.Log.Error(exp.ToString());
            }
            return new JsonResult(result);
        }

        /// <summary>
        /// Fills the caller's result dictionary and returns nothing. The current folder, its
        /// enriched children and files, and its view list go in with a final result code.
        /// </summary>
        protected void GetFolderChildren(Dictionary<string, object> result)
        {
            // This local, read from TeamManagement on every call, is the id that all the team path
            // checks below compare against.
            int _topTeamFolderId = MelvoZa.Website.WebsiteUtility.Instance.TeamManagement.GetTopTeamFolderId();

            // nameof makes the form keys publishCode, inFId, inDocViewId and argsXml, which differ
            // from the fId key read by LoadChildren.
            string publishCode = (string)Request.Form[nameof(publishCode)];
            string token = MelvoZa.Website.WebsiteUtility.CurrentUserToken;
            if (!string.IsNullOrEmpty(publishCode))
            {
                // With a publish code, every lookup below runs under the impersonated token. An
                // empty token ends the call with ConditionCheckFailed before any folder is read.
                ImpersonationHelper.ImpersonatePublish(publishCode, WebsiteUtility.UserHostAddress, out token);
                if (string.IsNullOrEmpty(token))
                {
                    result["result"] = (int)ErrorCodeEnum.ConditionCheckFailed;
                    return;
                }
            }
            // folderId
            string inFId = (string)Request.Form[nameof(inFId)];
            int fId;
            // An unparsable folder id or view id returns with result left as the caller passed it.
            if (!int.TryParse(inFId, out fId))
                return;
            // docViewId
            string inDocViewId = (string)Request.Form[nameof(inDocViewId)];
            int docViewId;
            if (!int.TryParse(inDocViewId, out docViewId))
                return;
            string argsXml = (string)Request.Form[nameof(argsXml)];
            // A missing argsXml becomes an empty string before URL-decoding, so the listing call
            // always gets a non-null argument string.
            if (argsXml == null)
                argsXml = "";
            argsXml = WebUtility.UrlDecode(argsXml);
            // 读取文件夹信息
            IEDoc2Folder folder;
            // If the folder cannot be read, this call's code becomes the final result and no other
            // keys are added.
            int errorCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, fId, out folder);
            if (errorCode == (int)ErrorCodeEnum.OK && folder is not null)
            {
                result["thisFolder"] = GetFolderDict(folder, token);
                result["folderId"] = fId;
                result["folderName"] = folder.FolderName;
                // 如果是读取当前文件夹，则正常
                IDocListInfo docList;
                errorCode = WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(token, fId, docViewId, argsXml, out docList);
                if (errorCode == (int)ErrorCodeEnum.OK)
                {
                    if (docList is not null && docList.FoldersInfo != null)
                    {
                        foreach (var item in docList.FoldersInfo)
                        {
                            // Paths are split by PathSeparator, and a path beginning with the top
                            // team id marks the team area. Two segments mean a team's own folder,
                            // and three mean a folder directly inside it. With a top id of 12 and
                            // segments 12 and 40, folder 40 is treated as a team root.
                            string[] namePaths = item["path"].ToString().Split(PathSeparator);
                            if (item["path"].ToString().StartsWith(_topTeamFolderId.ToString()))  //团队
                            {
                                if (namePaths.Length == 2 || namePaths.Length == 3)
                                {
                                    TeamInfo team = null;
                                    // The second path segment is the team's folder id, which is
                                    // used to find the team.
                                    errorCode = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(namePaths[1]), out team);
                                    if (errorCode == (int)ErrorCodeEnum.OK && team is not null && team.TeamStatus == 1)
                                    {
                                        TeamUserInfo tuser;
                                        errorCode = WebsiteUtility.Instance.TeamManagement.GetTeamUserInfoByTeamId(token, team.TeamId, out tuser);
                                        // When the current user's team record is missing or its
                                        // status is not 1, continue skips the rest of this item,
                                        // including the namePath step below.
                                        if (errorCode != (int)ErrorCodeEnum.OK || tuser is null || tuser.UserStatus != 1)
                                            continue;
                                        // Only a team root item takes the team's name, owner,
                                        // modify time and remark. Both team roots and their direct
                                        // children receive the team* and currentTeamUser* keys.
                                        if (namePaths.Length == 2)
                                        {
                                            item["name"] = team.TeamName;
                                            item["creatorId"] = team.TeamOwner;
                                            item["creatorName"] = team.TeamOwnerName;
                                            item["modifyTime"] = team.TeamModifyTime;
                                            item["remark"] = team.TeamRemark;
                                        }
                                        item.Add("teamId", team.TeamId);
                                        item.Add("teamName", team.TeamName);
                                        item.Add("teamOwner", team.TeamOwner);
                                        item.Add("teamStatus", team.TeamStatus);
                                        item.Add("teamCreateTime", team.TeamCreateTime);
                                        item.Add("teamModifyTime", team.TeamModifyTime);
                                        item.Add("teamRemark", team.TeamRemark);
                                        item.Add("currentTeamUserType", tuser.UserType);
                                        item.Add("currentTeamUserStatus", tuser.UserStatus);
                                    }
                                }
                            }
                            // Every item below the top level gets a readable namePath built from
                            // its stored folder path. It is skipped when the folder lookup returns
                            // null.
                            if (namePaths.Length > 1)
                            {
                                IEDoc2Folder parentFolder;
                                WebsiteUtility.Instance.DocumentManagement.GetFolderById(Convert.ToInt32(item["id"]), out parentFolder);
                                string namePath;
                                if (item != null && parentFolder != null)  //部分路径为空时，parentFolder对象需值为null
                                {
                                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(parentFolder.FolderPath, out namePath);
                                    item.Add("namePath", namePath);
                                }
                            }
                        }
                    }

                    // 关联文件夹和文件夹的父文件夹名
                    if (docList is not null && docList.FilesInfo != null)
                    {
                        foreach (var item in docList.FilesInfo)
                        {
                            if (!string.IsNullOrEmpty(publishCode))
                            {
                                // With a publish code, each file carries its download count under
                                // that code.
                                item.Add("nowDownloadCount", WebsiteUtility.Instance.LogManagement.GetPublishFileDownloadCount(Convert.ToInt32(item["id"]), publishCode));
                            }

                            string[] namePaths = item["path"].ToString().Split(PathSeparator);
                            if (namePaths.Length > 1)
                            {
                                IEDoc2File file;
                                // Files below the top level get namePath, archive time and archive
                                // operator from a fresh file lookup.
                                WebsiteUtility.Instance.DocumentManagement.GetFileById(Convert.ToInt32(item["id"]), out file);
                                // 获取目录显示
                                string namePath;
                                WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out namePath);
                                item.Add("namePath", namePath);
                                item.Add("archiveTime", file.FileArchiveTime);
                                item.Add("archiveOperator", file.FileArchiveOperator);
                            }
                            // 允许下载和检查输出时，是否显示截屏控件
                            // 截屏控件使用便捷提示 IsExistThumb                            
                            string thumbID = WebsiteUtility.Instance.DocumentManagement.GetFileThumbnailByFileId((int)item["id"]);
                            // isExistThumb is 1 when a thumbnail id comes back, otherwise 0.
                            int IsExistThumb = string.IsNullOrEmpty(thumbID) ? 0 : 1;
                            item["isExistThumb"] = IsExistThumb;

                            //如果目标文件已经被删除，那么此快捷连接被认为是不可用的.
                            int fileType = -1;
                            // int.TryParse writes 0 on failure, so the -1 start value is replaced
                            // by 0 when fileType does not parse. The same applies to entryId and
                            // entryType below.
                            int.TryParse(item["fileType"].ToString(), out fileType);
                            if (fileType == (int)(EDoc2File.FileTypeEnum.ShortCut))
                            {
                                if (item["shortcut"] is Dictionary<string, object> dictionary)
                                {
                                    int entryId = -1;
                                    int entryType = (int)Shortcut.EntryTypeEnum.File;
                                    int.TryParse(dictionary["entryId"].ToString(), out entryId);
                                    int.TryParse(dictionary["entryType"].ToString(), out entryType);
                                    // A shortcut to a file checks whether that file still exists.
                                    // Any other entry type is checked as a folder. isDelete is
                                    // true exactly when the lookup returns null.
                                    if (entryType == (int)Shortcut.EntryTypeEnum.File)
                                    {
                                        IEDoc2File targetFile = null;
                                        WebsiteUtility.Instance.DocumentManagement.GetFileById(entryId, out targetFile);
                                        if (targetFile == null)
                                        {
                                            dictionary["isDelete"] = true;
                                        }
                                        else
                                        {
                                            dictionary["isDelete"] = false;
                                        }
                                    }
                                    else//folder                        
                                    {
                                        IEDoc2Folder targetFolder = null;
                                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(entryId, out targetFolder);
                                        if (targetFolder == null)
                                        {
                                            dictionary["isDelete"] = true;
                                        }
                                        else
                                        {
                                            dictionary["isDelete"] = false;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    // The enriched listing is stored after the loops, so the client sees the added
                    // and overwritten keys.
                    result["docListInfo"] = docList;

                    // 读取当前文件夹使用视图
                    List<DocView.DocViewInfo> docViewInfoList;
                    // The view-list code replaces errorCode, so after a successful listing the
                    // final result reflects this call.
                    errorCode = WebsiteUtility.Instance.DocumentManagement.GetEntyDocViewList(token, (int)EntryType.Folder, fId, out docViewInfoList);
                    result["docViewInfoList"] = docViewInfoList;
                }

            }
            // result receives the last code set: from the folder lookup, the listing, or the
            // view-list call.
            result["result"] = errorCode;

            if (!string.IsNullOrEmpty(publishCode))
            {
                // Impersonation is undone only when a publish code was supplied, and it uses the
                // impersonated token.
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
            }
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public ActionResult Login(string account, string password)
        {
            string result = "";
            try
            {
                var authInfo = new AuthenticationInfo() { Account = account, Password = password, DomainIp = string.Empty };
                var clientInfo = new AuthenticationClientInfo()
                {
                    IP = WebUtilities.UserHostAddress,
                    ClientType = AuthenticationClientType.Web,
                    ID = WebUtilities.RequestClientId
                };
                result = WebUtilities.AuthenticationService.SignIn(authInfo, clientInfo);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return new JsonResult(result);
        }

        /// <summary>
        /// 将文件夹对象，转换为一个属性的字典组
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        protected Dictionary<string, object> GetFolderDict(EDoc2FolderInfo folder, string token)
        {
            int _topTeamFolderId = MelvoZa.Website.WebsiteUtility.Instance.TeamManagement.GetTopTeamFolderId();

            TeamInfo team = null;
            if (folder is null)
                return null;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Public folders map to ClassType.PublicFolder and all other types map to
            // ClassType.Folder.
            dict["type"] = folder.FolderType == (int)EDoc2FolderInfo.FolderTypeEnum.FdPublicFolder ? (int)ClassType.PublicFolder : (int)ClassType.Folder;
            dict["id"] = folder.Id;
            string[] ss = folder.Path.Split(PathSeparator);
            // 顶级文件夹名称不允许修改
            if (folder.Id == (int)SM.FolderEnum.rootFolderId)
                dict["name"] = SR.GetString("docFuncCompany");
            else if (folder.ParentFolderId == (int)SM.FolderEnum.personalFolderId)
                dict["name"] = SR.GetString("docFuncPersonal");

            else
            {
                if (folder.Path.StartsWith(_topTeamFolderId.ToString())) //团队增加，实时获取
                {
                    // A team is fetched only for team roots and their direct children, and its id
                    // comes from the second path segment.
                    if (ss.Length == 2 || ss.Length == 3)
                    {
                        MelvoZa.Website.WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(ss[1]), out team);
                    }
                }
                // A team root with an active team (status 1) shows the team name and id. Every
                // other folder keeps its stored name.
                if (folder.Path.StartsWith(_topTeamFolderId.ToString()) && ss.Length == 2 && team is not null && team.TeamStatus == 1)
                {
                    dict["name"] = team.TeamName;
                    dict["teamId"] = team.TeamId;
                    dict["teamModifyTime"] = team.TeamModifyTime;
                }
                else
                    dict["name"] = folder.Name;
            }

            // 读取父文件夹信息
            EDoc2FolderInfo parentFolderInfo = null;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folder.ParentFolderId, out parentFolderInfo);
            if (parentFolderInfo is not null)
            {
                // A folder directly inside an active team shows the team name as its parent name.
                // A missing parent gives an empty string.
                if (folder.Path.StartsWith(_topTeamFolderId.ToString()) && ss.Length == 3 && team is not null && team.TeamStatus == 1)
                {
                    dict["parentFolderName"] = team.TeamName;
                }
                else
                    dict["parentFolderName"] = parentFolderInfo.Name;
            }
            else
            {
                dict["parentFolderName"] = "";
            }
            dict["size"] = folder.Size;
            dict["alertSize"] = folder.AlertSize;
            dict["forbiddenFileExtensions"] = folder.ForbiddenFileExtensions;
            dict["maxFolderSize"] = folder.MaxFolderSize;
            dict["maxFileSize"] = folder.MaxFileSize;
            dict["createTime"] = folder.CreateTime;
            dict["creatorId"] = folder.CreatorId;
            dict["creatorName"] = folder.CreatorName;
            dict["editorId"] = folder.EditorId;
            dict["editorName"] = folder.EditorName;
            dict["code"] = folder.Code;
            dict["state"] = folder.State;
            dict["modifyTime"] = folder.ModifyTime;
            dict["securityLevel"] = folder.SecurityLevel;
            dict["childFolderCount"] = folder.ChildFolderCount;
            dict["childFileCount"] = folder.ChildFileCount;
            dict["path"] = folder.Path;
            dict["folderType"] = folder.FolderType;
            dict["needDownloadDesc"] = folder.NeedDownloadDesc;
            dict["parentFolderId"] = folder.ParentFolderId;
            IEDoc2Folder folderObject;
            // A second lookup by id, without the token, supplies the FolderPath from which
            // namePath is built.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(folder.Id, out folderObject);
            string namePath;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folderObject.FolderPath, out namePath);
            dict["namePath"] = namePath;

            dict["remark"] = folder.Remark;

            // 读取文件夹权限
            int permission;
            // The permission is computed for the given token, which may be an impersonated one.
            WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.Id, out permission);
            dict["permission"] = permission;

            dict["uploadType"] = folder.UploadType;
            dict["isfavorite"] = folder.isfavorite;

            // 是否可见公司管理空间下的文件夹视图
            bool isCompanyManagementVisible = WebsiteUtility.Instance.DocumentManagement.IsCompanyManagementVisible();
            dict["isCompanyManagementVisible"] = isCompanyManagementVisible;

            return dict;
        }

        /// <summary>
        /// 将文件夹对象，转换为一个属性的字典组
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        protected Dictionary<string, object> GetFolderDict(IEDoc2Folder folder, string token)
        {
            int _topTeamFolderId = MelvoZa.Website.WebsiteUtility.Instance.TeamManagement.GetTopTeamFolderId();

            MelvoZa.Team.TeamInfo team = null;
            if (folder is null)
                return null;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["type"] = folder.FolderType == (int)Document.FolderTypeEnum.PublicFolder ? (int)ClassType.PublicFolder : (int)ClassType.Folder;
            dict["id"] = folder.FolderId;
            string[] ss = folder.FolderPath.Split(PathSeparator);
            // 顶级文件夹名称不允许修改
            if (folder.FolderId == (int)SM.FolderEnum.rootFolderId)
                dict["name"] = WebsiteUtility.GetCompanyName();
            else if (folder.ParentFolderId == (int)SM.FolderEnum.personalFolderId)
                dict["name"] = WebsiteUtility.GetPersonalSpaceName();
            else
            {
                if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString())) //团队增加，实时获取
                {
                    if (ss.Length == 2 || ss.Length == 3)
                    {
                        MelvoZa.Website.WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(ss[1]), out team);
                    }
                }
                if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && ss.Length == 2 && team is not null && team.TeamStatus == 1)
                {
                    dict["name"] = team.TeamName;
                    dict["teamId"] = team.TeamId;
                    dict["teamRemark"] = team.TeamRemark;
                    dict["teamModifyTime"] = team.TeamModifyTime;
                    TeamUserInfo tuser;
                    // The current user's team type and status are added only when a team user
                    // record comes back. The error code is not checked.
                    int errorCode = WebsiteUtility.Instance.TeamManagement.GetTeamUserInfoByTeamId(token, team.TeamId, out tuser);
                    if (tuser is not null)
                    {
                        dict["currentTeamUserType"] = tuser.UserType;
                        dict["currentTeamUserStatus"] = tuser.UserStatus;
                    }
                    IList<MelvoZa.Document.EDoc2StickListInfo> stickList;
                    var re = WebsiteUtility.Instance.TeamManagement.GetStickOfTeams(token, out stickList);
                    if (stickList is not null)
                    {
                        // isStick is the string "1" when any stick entry's StickObject equals the
                        // team id as text, and otherwise "0". The key is absent when the stick
                        // list is null.
                        var s = stickList.Where(m => m.StickObject == team.TeamId.ToString()).FirstOrDefault();
                        if (s is null)
                        {
                            dict["isStick"] = "0";
                        }
                        else
                        {
                            dict["isStick"] = "1";
                        }
                    }
                }
                else
                    dict["name"] = folder.FolderName;
            }

            // 读取父文件夹信息
            IEDoc2Folder parentFolderInfo = null;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folder.ParentFolderId, out parentFolderInfo);
            if (parentFolderInfo is not null)
            {
                // As in the other overload, a folder directly inside an active team reports the
                // team name as its parent.
                if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && ss.Length == 3 && team is not null && team.TeamStatus == 1)
                {
                    dict["parentFolderName"] = team.TeamName;
                }
                else
                    dict["parentFolderName"] = parentFolderInfo.FolderName;
            }
            else
            {
                dict["parentFolderName"] = "";
            }
            dict["size"] = folder.FolderSize;
            dict["alertSize"] = folder.FolderAlertSize;
            string namePath;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out namePath);
            dict["maxFolderSize"] = folder.FolderMaxFolderSize;
            dict["maxFileSize"] = folder.FolderMaxFileSize;
            dict["createTime"] = folder.FolderCreateTime;
            dict["namePath"] = namePath;
            int creatorId = folder.FolderCreateOperator;
            dict["creatorId"] = creatorId;
            dict["creatorName"] = folder.FolderCreateOperatorName;
            dict["code"] = folder.FolderCode;
            dict["state"] = folder.FolderState;
            dict["modifyTime"] = folder.FolderModifyTime;
            dict["securityLevel"] = folder.SecurityLevelId;
            dict["childFolderCount"] = folder.FolderChildFoldersCount;
            dict["childFileCount"] = folder.FolderChildFilesCount;
            dict["path"] = folder.FolderPath;
            dict["folderType"] = folder.FolderType;
            dict["isDeleted"] = folder.IsDeleted;
            dict["editorName"] = folder.FolderModifyOperatorName;
            dict["parentFolderId"] = folder.ParentFolderId;

            dict["remark"] = folder.FolderRemark;

            // 读取文件夹权限
            int permission;
            WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out permission);
            // A computed permission of 0 is raised to SF_READ, so the client never receives zero.
            if (permission == 0)
                permission = (int)EDoc2Permission.SF_READ;
            dict["permission"] = permission;

            //读取文件夹格式设置
            string strEnabledFolderTypeSet = "";
            // The folder-setting queries here use CurrentUserToken rather than the token argument,
            // so under publish impersonation they run as the caller.
            WebsiteUtility.Instance.DocumentManagement.GetFolderCfgById(WebsiteUtility.CurrentUserToken, folder.FolderId, (int)FolderCfgKind.EnabledFolderTypeSet, ref strEnabledFolderTypeSet);
            dict["enabledFolderTypeSet"] = strEnabledFolderTypeSet;
            int iFileNameRepeatDealType = 0;
            var bInit = WebsiteUtility.Instance.DocumentManagement.CheckRepeatedFileNameForbidden(WebsiteUtility.CurrentUserToken, folder.FolderId, false, ref iFileNameRepeatDealType);
            dict["repeatedFileNameForbidden"] = bInit; //文件名重复时是否禁止上传,如果是true禁止，false覆盖
                                                       //读取文件格式设置结束

            // 读取文件上传类型设置
            Document.UploadType uploadType = null;
            int parentFolderId = 0;
            // The upload type is resolved with the inheritance flag set to true. A null type is
            // reported as the id of UploadType.None.
            WebsiteUtility.Instance.DocumentManagement.GetFolderUploadType(folder.FolderId, true, ref uploadType, ref parentFolderId);
            dict["uploadType"] = uploadType == null ? (int)Document.UploadType.None : uploadType.Id;

            dict["isfavorite"] = WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(WebsiteUtility.CurrentUserToken, folder.FolderId.ToString());

            bool isSecFolder = false;
            // The security-folder query runs only when the configured ContentSafeEngine is not
            // "MelvoZa". Otherwise isSecFolder stays false.
            if (WebsiteUtility.InstanceConfig.ContentSafeEngine != "MelvoZa")
            {
                isSecFolder = WebsiteUtility.Instance.DocumentManagement.IsSecurityFolder(token, folder.FolderId);
            }
            dict["isSecFolder"] = isSecFolder;   //是否是密集型文件夹

            // Only the top team folder itself gets isCurrentTeamUserOutside. The flag starts true,
            // and GetCurrentUserType can change it through the ref argument.
            if (folder.FolderId == _topTeamFolderId)
            {
                bool tuser = true;
                WebsiteUtility.Instance.TeamManagement.GetCurrentUserType(WebsiteUtility.CurrentUserToken, ref tuser);
                dict["isCurrentTeamUserOutside"] = tuser;  //过滤团队管理是否显示    
            }

            // Every folder in the team area gets its size and its total and current child counts
            // from GetFolderSizeChildCount.
            if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()))
            {
                MelvoZa.Document.IFolderSizeChildCacheEntity folderObj = null;
                int er = WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(folder.FolderId, out folderObj, false);
                dict["folderSize"] = folderObj.FolderSize;
                dict["childFolders"] = folderObj.ChildFolders;
                dict["childFiles"] = folderObj.ChildFiles;
                dict["childFolderCurr"] = folderObj.ChildFolderCurr;
                dict["childFileCurr"] = folderObj.ChildFileCurr;
            }
            return dict;
        }
    }
}
