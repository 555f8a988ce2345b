/*
 * Serves AJAX requests for a partial WebClient: each handler reads form fields, calls document,
 * organization and log services, and writes its output into the dictionary the caller supplies.
 * Publish-code and mail-code requests run under an impersonation token. On their normal path that
 * token is released with UndoImpersonate; without a code, the current user's token is used and
 * left alone. Permission entries are flattened into lists of dictionaries, with boundary dates
 * sent as null. Publish lookups create a verify code and cache it for 30 minutes against the
 * publish code, and a loadType bit mask picks which parts of a folder view are filled.
 */
using System;
using System.Collections.Generic;
using System.Web;
using MelvoZa;
using MelvoZa.Document;
using System.IO;
using MelvoZa.Common;
using MelvoZa.AppService;
using System.Linq;
using MelvoZa.Dto.Org;
using static MelvoZa.Document.DocView;
using static MelvoZa.ESProvider.Log.FileLogProvider;
using System.Diagnostics;
using MelvoZa.ESProvider.Log;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Website.WebControls;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using MelvoZa.ESProvider;
using System.Reflection.Emit;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient
    {

        #region 文档管理部分

        /// <summary>
        /// 读取文件权限
        /// </summary>
        /// <param name="result"></param>
        protected void LoadFilePermission(System.Collections.Generic.Dictionary<string, object> result)
        {
            // Both fId and loadType must parse as integers. If either fails, the method returns
            // without touching result, so the client gets no permission keys and no error code.
            int intFileId = -1;

            if (!int.TryParse((string)Context.Request.Form["fId"], out intFileId))
            {
                return;
            }

            int intLoadType = -1;

            if (!int.TryParse((string)Context.Request.Form["loadType"], out intLoadType))
            {
                return;
            }

            // loadType is a bit mask, and file permissions are read only when the D_LT_DOC_LIST
            // bit is set; other bits are ignored here.
            if ((intLoadType & (int)EDoc2LoadType.D_LT_DOC_LIST) > 0)
            {
                var perms = new List<IDocPermissionEntry>();
                var hiddenPerms = new List<IDocPermissionEntry>();


                // The service fills two lists, visible entries and hidden entries, and each is
                // converted into its own response key below.
                WebsiteUtility.Instance.EDoc2FileManagement.GetAllPermissionEntryList(GetTokenByCondition(), intFileId, out perms, out hiddenPerms);




                List<Dictionary<string, object>> filePermList = new List<Dictionary<string, object>>();

                // Visible entries are converted with the caller's loadType so the helper's
                // user-skip rule can apply. Hidden entries use D_LT_HIDDEN_PERMS, so none of them
                // is skipped.
                AddFilePermissionEntriesToDictionaryList(perms, filePermList, intLoadType);
                result["filepermissions"] = filePermList;

                filePermList = new List<Dictionary<string, object>>();
                AddFilePermissionEntriesToDictionaryList(hiddenPerms, filePermList, (int)EDoc2LoadType.D_LT_HIDDEN_PERMS);
                result["hiddenPermissions"] = filePermList;
            }
        }
        /// <summary>
        /// 添加文件权限字典
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="list"></param>
        private void AddFilePermissionEntriesToDictionaryList(List<IDocPermissionEntry> entries, List<Dictionary<string, object>> list, int LoadType = (int)EDoc2LoadType.D_LT_HIDDEN_PERMS)
        {
            // A null list adds nothing. The target list is only appended to, never cleared, which
            // is why callers hand in a fresh list each time.
            if (entries == null)
            {
                return;
            }

            // Each entry not skipped becomes one dictionary. The skip test compares LoadType for
            // equality, so it applies only when the mask equals D_LT_DOC_LIST exactly; a mask with
            // extra bits keeps that user entry.
            foreach (IDocPermissionEntry entry in entries)
            {
                //跳过隐藏角色执行者
                if (LoadType == (int)EDoc2LoadType.D_LT_DOC_LIST && entry.MemberId == 2 && entry.MemberType == (int)MemberType.User)
                {
                    continue;
                }

                var permDict = new Dictionary<string, object>();

                permDict["entryId"] = entry.EntryId;
                permDict["memberType"] = Convert.ToInt32(entry.MemberType);
                permDict["memberId"] = Convert.ToInt32(entry.MemberId);

                // parentId and parentName default to 0 and an empty string. Only department and
                // position members look up a parent, and a null parent keeps these defaults.
                int intParentId = 0;
                string strParentName = "";
                if (entry.MemberType == (int)MemberType.Department)
                {
                    var parentDepartment = OrgServiceFactory.DepartmentService.GetParentDepartmentByIdentityId(entry.MemberId);
                    if (parentDepartment != null)
                    {
                        intParentId = parentDepartment.IdentityId;
                        strParentName = parentDepartment.Name;
                    }
                }
                else if (entry.MemberType == (int)MemberType.Position)
                {
                    var parentPosition = OrgServiceFactory.PositionService.GetParentPositionByIdentityId(entry.MemberId);
                    if (parentPosition != null)
                    {
                        intParentId = parentPosition.IdentityId;
                        strParentName = parentPosition.Name;
                    }
                }

                permDict["parentId"] = Convert.ToInt32(intParentId);
                permDict["parentName"] = strParentName;

                // For user members the account is appended in parentheses; for example, member
                // name "Sales Admin" with account "sadmin" gives "Sales Admin (sadmin)". If the
                // basic-info lookup returns null, or the member is not a user, only the name is
                // sent.
                if (entry.MemberType == (int)MemberType.User)
                {
                    var userInfo = OrgServiceFactory.UserService.GetBasicInfo(entry.MemberId);
                    if (userInfo != null)
                    {
                        permDict["memberName"] = entry.MemberName + " (" + userInfo.Account + ")";
                    }
                    else
                    {
                        permDict["memberName"] = entry.MemberName;
                    }
                }
                else
                {
                    permDict["memberName"] = entry.MemberName;
                }

                // Current and Original* permission fields are sent side by side, each converted to
                // int, together with the entry state.
                permDict["perm"] = Convert.ToInt32(entry.Permission);
                permDict["permFileVers"] = Convert.ToInt32(entry.PermFileVers);
                permDict["permFileAttachs"] = Convert.ToInt32(entry.PermFileAttachs);
                permDict["permCateId"] = Convert.ToInt32(entry.PermCateId);
                permDict["origPerm"] = Convert.ToInt32(entry.OriginalPermission);
                permDict["origPermFileVers"] = Convert.ToInt32(entry.OriginalPermFileVers);
                permDict["origPermFileAttachs"] = Convert.ToInt32(entry.OriginalPermFileAttachs);
                permDict["origPermCateId"] = Convert.ToInt32(entry.OriginalPermCateId);
                permDict["state"] = (int)entry.State;

                // A start time that equals DateTime.MinValue's date, or that falls on
                // DateTime.MaxValue's date, is sent as null. MinValue is compared as a whole value
                // and MaxValue by date only, so DateTime.MaxValue itself, time part included, also
                // becomes null.
                var startTimeTmp = entry.StartTime;

                if (startTimeTmp == DateTime.MinValue.Date || startTimeTmp.Date == DateTime.MaxValue.Date)
                {
                    permDict["startTime"] = null;
                }
                else
                {
                    permDict["startTime"] = startTimeTmp;
                }

                // The original start time follows the same null rule.
                var origStartTimeTmp = entry.OriginalStartTime;

                if (origStartTimeTmp == DateTime.MinValue.Date
                    || origStartTimeTmp.Date == DateTime.MaxValue.Date)
                {
                    permDict["origStartTime"] = null;
                }
                else
                {
                    permDict["origStartTime"] = origStartTimeTmp;
                }

                // The expiry time follows the same null rule.
                var expiredTimeTmp = entry.ExpiredTime;

                if (expiredTimeTmp == DateTime.MinValue.Date || expiredTimeTmp.Date == DateTime.MaxValue.Date)
                {
                    permDict["expiredTime"] = null;
                }
                else
                {
                    permDict["expiredTime"] = expiredTimeTmp;
                }

                // The original expiry time follows the same null rule.
                var origExpiredTimeTmp = entry.OriginalExpiredTime;

                if (origExpiredTimeTmp == DateTime.MinValue.Date || origExpiredTimeTmp.Date == DateTime.MaxValue.Date)
                {
                    permDict["origExpiredTime"] = null;
                }
                else
                {
                    permDict["origExpiredTime"] = origExpiredTimeTmp;
                }
                // The dictionary is added only after all fields are set, so every list item has
                // the same set of keys.
                list.Add(permDict);
            }
        }

        /// <summary>
        /// 读取邮箱文件
        /// </summary>
        /// <param name="result"></param>
        protected void LoadMailFile(System.Collections.Generic.Dictionary<string, object> result)
        {
            // mailSendToken stays empty unless impersonation succeeds, and intResult starts as
            // DErr_Inner until a service call replaces it.
            string mailSendToken = string.Empty;
            int intResult = (int)ErrorCode.DErr_Inner;
            string strMailCode = (string)Context.Request.Form["mailCode"];
            int intFileId;
            // A fileId that does not parse returns with no "result" key at all.
            if (!int.TryParse((string)Context.Request.Form["fileId"], out intFileId))
            {
                return;
            }
            MelvoZa.Mail.SendFileAttachment fileAttachment = null;
            // mailCode is required; without it the method reports DErr_InvalidArgs and never
            // impersonates.
            if (!string.IsNullOrEmpty(strMailCode))
            {
                // ImpersonateMail receives the mail code, file id and client address, and returns
                // a status code, a token and attachment info. An empty token ends the request with
                // that status code.
                intResult = ImpersonationHelper.ImpersonateMail(strMailCode, intFileId, WebsiteUtility.UserHostAddress, out mailSendToken, out fileAttachment);
                if (string.IsNullOrEmpty(mailSendToken))
                {
                    result["result"] = intResult;
                    return;
                }
            }
            else
            {
                result["result"] = (int)ErrorCode.DErr_InvalidArgs;
                return;
            }

            // Attachment info is added before the file lookup, so it is present even when that
            // lookup fails.
            result["fileAttachment"] = fileAttachment;
            IEDoc2File eFile = null;
            intResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(mailSendToken, intFileId, out eFile);
            // The file dictionary is added only for status 0 with a non-null file whose FileId is
            // positive. "result" always carries the lookup status on this path.
            if (intResult == 0 && eFile != null && eFile.FileId > 0)
            {
                result["file"] = GetFileDict(eFile, mailSendToken);
            }

            result["result"] = intResult;

            // On this path strMailCode is non-empty, so the token is always released here; the
            // earlier returns happen before any token exists.
            if (!string.IsNullOrEmpty(strMailCode))
            {
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(mailSendToken);
            }
        }


        /// <summary>
        /// 根据发布码读取文件夹发布信息
        /// </summary>
        protected void GetFolderPublishByCode(System.Collections.Generic.Dictionary<string, object> result)
        {
            string code = (string)Context.Request.Form["code"];

            // Only a missing form value returns early; an empty string is still passed to the
            // lookup.
            if (code == null)
            {
                return;
            }
            // A non-zero status leaves result untouched. Status 0 with no folder publish record
            // falls back to the file-level lookup using the same code.
            int intResult = WebsiteUtility.Instance.DocumentManagement.GetFolderPublisInfoByCode(code, out MelvoZa.Document.IEDoc2FolderPublish folderPublish);
            if (intResult == 0)
            {
                if (folderPublish != null)
                {
                    result["publishCode"] = code;
                    result["folderId"] = folderPublish.FolderId.ToString();
                    result["publishEndTime"] = folderPublish.Publish_EndTime;
                    result["publishName"] = folderPublish.Publish_Name;
                    result["publishPermisson"] = folderPublish.Publish_Permission;
                    result["userId"] = folderPublish.UserId;
                    result["publish_Recursive"] = folderPublish.Publish_Recursive;
                    result["publish_ResfuseFileIds"] = folderPublish.Publish_RefuseFileIds;
                    result["publish_RefuseFolderIds"] = folderPublish.Publish_RefuseFolderIds;
                    result["publishState"] = folderPublish.Publish_State;
                    result["publishRemark"] = folderPublish.Publish_Remark;

                    // isOverDue is 1 when the end date is today or earlier, compared by date only.
                    // An end date on DateTime.MaxValue's date never becomes overdue. For example,
                    // an end date of today gives 1, and tomorrow gives 0.
                    int isOverDue = 0;
                    DateTime dt1 = folderPublish.Publish_EndTime;
                    if (folderPublish.Publish_EndTime.Date != DateTime.MaxValue.Date)
                    {
                        if (folderPublish.Publish_EndTime.Date <= DateTime.Now.Date)
                        {
                            isOverDue = 1;
                        }
                    }
                    result["isOverDue"] = isOverDue;

                    // A new GUID in "N" format (32 hex digits) is created on each call. It is
                    // cached for 30 minutes and mapped to the publish code only when the auth type
                    // is not 2, or when the stored password, encoded and lowercased, equals the
                    // session value from CurrentPublishPwe. Otherwise no verifyCode key is sent.
                    string verifyCode = Guid.NewGuid().ToString("N");
                    //grab_download_permission 允许客户端下载的有效期为30分钟
                    if (folderPublish.PublishAuthType != 2 || Cryptography.MD5Encode(folderPublish.Publish_Password).ToLower() == WebsiteUtility.CurrentPublishPwe(code))
                    {
                        WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, (object)code, TimeSpan.FromMinutes(30));
                        result["verifyCode"] = verifyCode;
                    }
                }
                else
                {
                    // The fallback reads the same form "code" again and adds its keys to the same
                    // dictionary.
                    this.GetFilePublishByCode(ref result);
                }
            }
        }

        /// <summary>
        /// 根据发布码读取文件发布信息
        /// </summary>
        protected void GetFilePublishByCode(ref System.Collections.Generic.Dictionary<string, object> dic)
        {
            string code = (string)Context.Request.Form["code"];
            // The code is read from the form here as well, so this works both directly and as the
            // folder lookup's fallback.
            if (code == null)
            {
                return;
            }
            MelvoZa.Document.IEDoc2FilePublish filePublision = null;
            int intResult = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out filePublision);
            // publishCode comes from the stored record, not the form. Unlike the folder case there
            // is no folderId, but publishAuthType is included.
            if (intResult == 0 && filePublision != null)
            {
                dic["publishCode"] = filePublision.Publish_Code;
                dic["publishEndTime"] = filePublision.Publish_EndTime;
                dic["publishName"] = filePublision.Publish_Name;
                dic["publishPermisson"] = filePublision.Publish_Permission;
                dic["userId"] = filePublision.UserId;
                dic["publishAuthType"] = filePublision.PublishAuthType;
                dic["publishState"] = filePublision.Publish_State;
                dic["publishRemark"] = filePublision.Publish_Remark;

                // The overdue rule is the same as for folder publishes: the end date compared by
                // date only, with DateTime.MaxValue's date never expiring.
                int isOverDue = 0;
                DateTime dt1 = filePublision.Publish_EndTime;
                if (filePublision.Publish_EndTime.Date != DateTime.MaxValue.Date)
                {
                    if (filePublision.Publish_EndTime.Date <= DateTime.Now.Date)
                    {
                        isOverDue = 1;
                    }
                }
                dic["isOverDue"] = isOverDue;

                // The verify code rule is the same as for folder publishes: it is cached against
                // the form code only if the auth type is not 2 or the session password matches.
                string verifyCode = Guid.NewGuid().ToString("N");
                //grab_download_permission 允许客户端下载的有效期为30分钟
                if (filePublision.PublishAuthType != 2 || Cryptography.MD5Encode(filePublision.Publish_Password).ToLower() == WebsiteUtility.CurrentPublishPwe(code))
                {
                    WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, (object)code, TimeSpan.FromMinutes(30));
                    dic["verifyCode"] = verifyCode;
                }
            }
        }
        /// <summary>
        /// 读取发布文件
        /// </summary>
        protected void LoadPublishFile(System.Collections.Generic.Dictionary<string, object> result)
        {
            string impersonateToken = string.Empty;

            string strCode = (string)Context.Request.Form["code"];
            int intResult = (int)ErrorCode.DErr_Inner;


            // A publish code is mandatory. If impersonation yields no token, its status code is
            // returned as the result.
            if (!string.IsNullOrEmpty(strCode))
            {
                intResult = ImpersonationHelper.ImpersonatePublish(strCode, WebsiteUtility.UserHostAddress, out impersonateToken);
                if (string.IsNullOrEmpty(impersonateToken))
                {
                    result["result"] = intResult;

                    return;
                }

                // For verify-code publishes, the stored password, encoded and lowercased, must
                // equal the session value. On a mismatch the method returns DOC_PUBFILE_ERR_PWD
                // before any listing is built.
                WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(strCode, out var filePub);
                if (filePub != null && filePub.PublishAuthType == (int)MelvoZa.Document.PublishFileAuthType.DOC_PUBFILE_AUTHTYPE_VERIRY_CODE)
                {
                    string md5Pwd = WebsiteUtility.CurrentPublishPwe(strCode);
                    if (Cryptography.MD5Encode(filePub.Publish_Password).ToLower() != md5Pwd)
                    {
                        result["result"] = (int)MelvoZa.Document.PublishFileErrCode.DOC_PUBFILE_ERR_PWD;
                        return;
                    }
                }
            }
            else
            {
                result["result"] = (int)ErrorCode.DErr_InvalidArgs;

                return;
            }

            // argsXml is URL-decoded and then set to an empty string if null, and that string is
            // passed to the listing call.
            string strArgsXml = (string)Context.Request.Form["argsXml"];
            strArgsXml = System.Net.WebUtility.UrlDecode(strArgsXml);
            if (strArgsXml == null)
            {
                strArgsXml = "";
            }



            MelvoZa.Document.IEDoc2FilePublish filePublish;
            MelvoZa.Document.IEDoc2FilePublish oriPub = null;
            MelvoZa.Document.IDocListInfo docListInfo;

            // The token-based call builds the listing and supplies the status code reported at the
            // end; the second call fetches the publish record by code alone.
            intResult = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(impersonateToken, strCode, strArgsXml, out filePublish, out docListInfo);
            WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(strCode, out oriPub);

            if (docListInfo != null)
            {
                // One verify code is cached for the whole listing, and every file item receives
                // that same code.
                string verifyCode = Guid.NewGuid().ToString("N");
                //grab_download_permission 允许客户端下载的有效期为30分钟
                WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, (object)strCode, TimeSpan.FromMinutes(30));

                foreach (Dictionary<string, object> item in docListInfo.FilesInfo)
                {

                    // Each item gets permission -1, and download and preview counts looked up by
                    // its "id" and the publish code.
                    item["permission"] = -1;

                    item["verifyCode"] = verifyCode;
                    item["nowDownloadCount"] = WebsiteUtility.Instance.LogManagement.GetPublishFileDownloadCount(Convert.ToInt32(item["id"]), strCode);
                    item["nowPreviewCount"] = WebsiteUtility.Instance.LogManagement.GetFilePublishPreviewCount(Convert.ToInt32(item["id"]), strCode);
                    // isMorePreviewTimes is false when Publish_PreviewTimes is -1; otherwise
                    // MorePublishPreviewTime decides it for that file.
                    item["isMorePreviewTimes"] = filePublish.Publish_PreviewTimes == -1 ? false : WebsiteUtility.Instance.DocumentManagement.MorePublishPreviewTime(strCode, Convert.ToInt32(item["id"]));
                }

                result["docListInfo"] = docListInfo;
            }

            // The listing status is reported even when docListInfo is null and no listing key was
            // added.
            result["result"] = intResult;

            if (!string.IsNullOrEmpty(strCode))
            {
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(impersonateToken);
            }
        }

        /// <summary>
        /// 读取子文件夹和文档列表
        /// </summary>
        /// <param name="result"></param>
        protected void LoadChildren(System.Collections.Generic.Dictionary<string, object> result)
        {

            string impersonateToken = string.Empty;
            string strCode = (string)Context.Request.Form["code"];
            // With a publish code the request runs under a publish impersonation token. Without
            // one, the current user's token is used and is not released at the end, because
            // strCode is empty.
            if (!string.IsNullOrEmpty(strCode))
            {
                ImpersonationHelper.ImpersonatePublish(strCode, WebsiteUtility.UserHostAddress, out impersonateToken);
                if (string.IsNullOrEmpty(impersonateToken))
                {
                    result["result"] = (int)ErrorCode.DErr_InvalidArgs;

                    return;
                }
            }
            else
            {
                impersonateToken = WebsiteUtility.CurrentUserToken;
            }


            string strFolderId = (string)Context.Request.Form["fId"];

            int intFolderId;
            int intLoadType = -1;

            // fId and loadType must parse, or the method returns with no result key.
            if (!int.TryParse(strFolderId, out intFolderId))
            {
                return;
            }

            if (!int.TryParse((string)Context.Request.Form["loadType"], out intLoadType))
            {
                return;
            }

            string strFolderType = (string)Context.Request.Form["folderType"];
            int folderType;

            // A missing folderType defaults to Folder, but a non-numeric one ends the request.
            if (string.IsNullOrEmpty(strFolderType))
            {
                folderType = (int)MelvoZa.Document.FolderType.Folder;
            }
            else if (!int.TryParse(strFolderType, out folderType))
            {
                return;
            }

            int intSubFolderId;
            // subFolderId and pageNum fall back to 0 when they do not parse, and pageNum is then
            // raised to at least 1; for example, "0" or "abc" both give page 1.
            int.TryParse((string)Context.Request.Form["subFolderId"], out intSubFolderId);

            string strPageNum = (string)Context.Request.Form["pageNum"];
    
            bool noCalcPerm = PageHelper.GetFormValue("noCalcPerm", false);

            int intPageNum;
            int.TryParse(strPageNum, out intPageNum);
            intPageNum = intPageNum < 1 ? 1 : intPageNum;
            intPageNum = intPageNum < 1 ? 1 : intPageNum;

            // logName is the prefix for every timing line this request writes.
            string logName = "LoadChildren>>token:" + impersonateToken + ">>fid:" + strFolderId;

            Stopwatch totalWatch = Stopwatch.StartNew();
            int intResult = (int)ErrorCode.DErr_Ok;

            // 获取指定文件夹信息
            Document.EDoc2FolderInfo eFolder = null;
            // With the D_LT_FOLDER_INFO bit set, a failed lookup or a null folder stops the whole
            // request with that status.
            if ((intLoadType & (int)EDoc2LoadType.D_LT_FOLDER_INFO) > 0)
            {
                Stopwatch thisFolderWatch = Stopwatch.StartNew();
                intResult = WebsiteUtility.Instance.DocumentManagement.GetFolderByIdForLeft(impersonateToken, intFolderId, out eFolder, noCalcPerm);
                thisFolderWatch.Stop();
                EDoc2Utility.WriteDocListLog(string.Format("{0}>>left thisFolder:{1}ms", logName, thisFolderWatch.ElapsedMilliseconds));
                if (intResult != (int)ErrorCode.DErr_Ok || eFolder == null)
                {
                    result["result"] = intResult;
                    return;
                }

                // The full folder dictionary is sent only if the READ bit is set or the permission
                // equals UNKNOWN. Otherwise a placeholder with an empty path is sent, in which
                // only the requested id and the real parent id carry values.
                if ((eFolder.Permission & (int)FilePerm.DPERM_FILE_READ) == (int)FilePerm.DPERM_FILE_READ || eFolder.Permission == (int)FilePerm.DPERM_FILE_UNKNOWN)
                {
                    result["thisFolder"] = NewGetFolderDict(eFolder, impersonateToken);
                }
                else
                {
                    var blankEDoc2Folder = new Document.EDoc2FolderInfo {
                        Path = "",
                        Id = intFolderId,
                        ParentFolderId = eFolder.ParentFolderId
                    };

                    result["thisFolder"] = NewGetFolderDict(blankEDoc2Folder, impersonateToken);
                }
            }

            if ((intLoadType & (int)EDoc2LoadType.D_LT_CHILDREN) > 0)
            {
                // The team-space folder loads team children instead of a paged folder list. The
                // page size has a floor of 10, so a configured 5 becomes 10 while 50 stays 50.
                if(intFolderId != _topTeamFolderId) //非团队空间才读子文件夹
                {
                    Stopwatch childrenFolderWatch = Stopwatch.StartNew();
                    InstanceConfigInfo configInfo = WebsiteUtility.Instance.InstanceConfiguration;

                    int pageSize = configInfo.DirectoryTreePageSize < 10 ? 10 : configInfo.DirectoryTreePageSize;

                    intResult = LoadFolderChildren(result, folderType, impersonateToken, intFolderId, intSubFolderId, intPageNum, pageSize);
                    childrenFolderWatch.Stop();
                    EDoc2Utility.WriteDocListLog(string.Format("{0}>>children folder total time:{1}ms", logName, childrenFolderWatch.ElapsedMilliseconds));
                }
                else
                {
                    intResult = LoadTeamChildren(result, impersonateToken, intFolderId);
                }
                // An error from either children branch ends the request; the doc list and
                // permissions are then not loaded.
                if (intResult != (int)ErrorCode.DErr_Ok)
                {
                    result["result"] = intResult;
                    return;
                }
            }

            // 加载文件列表
            if ((intLoadType & (int)EDoc2LoadType.D_LT_DOC_LIST) > 0)
            {
                // The paged document list is filled by LoadPagedChildren, which is given only the
                // result dictionary.
                LoadPagedChildren(result);
            }

            // 获取文件夹权限列表
            if ((intLoadType & (int)EDoc2LoadType.D_LT_PERMS) > 0)
            {

                    var perms = new List<IDocPermissionEntry>();
                    var hiddenPerms = new List<IDocPermissionEntry>();

                    WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(impersonateToken,intFolderId,out perms,out hiddenPerms);

                    var permList = new List<Dictionary<string, object>>();
                    AddFolderPermissionEntriesToDictionaryList(perms, permList, intLoadType);//普通权限
                    result["permissions"] = permList;

                    permList = new List<Dictionary<string, object>>();
                    AddFolderPermissionEntriesToDictionaryList(hiddenPerms, permList, (int)EDoc2LoadType.D_LT_HIDDEN_PERMS);
                    result["hiddenPermissions"] = permList;
    
            }

            // The token is released only when it came from publish impersonation; the current
            // user's token is left alone.
            if (!string.IsNullOrEmpty(strCode))
            {
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(impersonateToken);
            }

            totalWatch.Stop();
            // The total time covers every section that ran, and is logged only when no early
            // return happened.
            EDoc2Utility.WriteDocListLog(string.Format("{0}>>total time:{1}ms", logName, totalWatch.ElapsedMilliseconds));
        }

        /// <summary>
        /// 读取个人的子文件和文档信息
        /// </summary>
        /// <param name="result"></param>
        protected void LoadPersonChildren(System.Collections.Generic.Dictionary<string, object> result)
        {
            string impersonateToken = string.Empty;
            string strCode = (string)Context.Request.Form["code"];
            if (!string.IsNullOrEmpty(strCode))
            {
                ImpersonationHelper.ImpersonatePublish(strCode, WebsiteUtility.UserHostAddress, out impersonateToken);
                if (string.IsNullOrEmpty(impersonateToken))
                {
                    result["result"] = (int)ErrorCode.DErr_InvalidArgs;

                    return;
                }
            }
            else
            {
                impersonateToken = WebsiteUtility.CurrentUserToken;
            }

            string strFolderId = (string)Context.Request.Form["fId"];

            int intFolderId;
            int intSubFolderId;

            // fId and pageNum must parse or the method returns. Unlike LoadChildren, pageNum is
            // not raised to at least 1, and subFolderId defaults to 0.
            if (!int.TryParse(strFolderId, out intFolderId))
            {
                return;
            }

            int.TryParse((string)Context.Request.Form["subFolderId"], out intSubFolderId);

            string strPageNum = (string)Context.Request.Form["pageNum"];
            int intPageNum;

            if (!int.TryParse(strPageNum, out intPageNum))
            {
                return;
            }

            // When the shared top personal folder id is requested, it is replaced by this user's
            // own top personal folder id before anything else is loaded.
            if (intFolderId == WebsiteUtility.Instance.TopPersonalFolderId) //点击“我的文档”文件夹时改用个人顶层文件夹
            {
                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(impersonateToken, out intFolderId);
            }
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(impersonateToken, intFolderId, out Document.EDoc2FolderInfo pFolder);
            result["thisFolder"] = NewGetFolderDict(pFolder, impersonateToken);

            // The sort field and direction are read from the folder's default doc view, by loading
            // its ConfigString into a StandardDocViewInfo.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2DocViewManager.GetEntryDocViewList(intFolderId, out List<MelvoZa.Document.DocView.DocViewInfo> docView);

            var defaultDocView = docView.First(v => v.IsDefault);
            var defaultView = new StandardDocViewInfo() { ViewType = "standard" };
            defaultView.ConfigString = defaultDocView.ConfigString;

            var orderName = defaultView.Config.SortInfoName;
            var orderDesc = defaultView.Config.SortDesc;


            InstanceConfigInfo configInfo = WebsiteUtility.Instance.InstanceConfiguration;

            // The page size has the same floor of 10 as in LoadChildren.
            int pageSize = configInfo.DirectoryTreePageSize < 10 ? 10 : configInfo.DirectoryTreePageSize;

            // perm starts at -1. With the personal security strategy on, the computed permission
            // is used as-is. With it off, only a NONE result is carried over; for example, a
            // computed READ leaves perm at -1.
            int perm = -1;
            if (WebsiteUtility.Instance.InstanceConfiguration.EnablePersonalSecStrategy)
            {
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(impersonateToken, pFolder.Id, out perm);
            }
            else
            {
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(impersonateToken, pFolder.Id, out int folderPerm);
                if (folderPerm == (int)FilePerm.DPERM_FILE_NONE)
                {
                    perm = (int)FilePerm.DPERM_FILE_NONE;
                }
            }       
     
            int totalCount = 0;
            List<IEDoc2FolderSimple> folders = null;
            // Child folders are listed only when perm is not NONE, and every folder is sent with
            // that single perm value. Otherwise "folders" is absent and totalCount stays 0.
            if (perm != (int)FilePerm.DPERM_FILE_NONE)
            {
                WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderManager.GetChildFolderListByPage(intFolderId, intPageNum, pageSize, ref folders, ref totalCount);
                result["folders"] = folders.Select(x => new { x.FolderId, x.FolderName, x.FolderPath, perm, x.FolderType });

                // A subFolder entry is added only when one was requested, it is not on the current
                // page, and it loads successfully (with noCalcPerm true). This lets the client
                // expand the tree to it.
                if ( (intSubFolderId > 0) && (folders.FirstOrDefault(f => f.FolderId == intSubFolderId) == null)
                    && (WebsiteUtility.Instance.DocumentManagement.GetFolderByIdForLeft(impersonateToken, intSubFolderId, out Document.EDoc2FolderInfo subFolder, true) == (int)ErrorCode.DErr_Ok) && (subFolder != null))
                {//加载定位文件夹进行打开树展树
                    result["subFolder"] = new
                    {
                        subFolder.Id,
                        subFolder.Name,
                        subFolder.Path,
                        subFolder.Permission,
                        subFolder.FolderType
                    };
                }
            }

            // pageSize and totalCount are sent on every path that reaches this point, including
            // the no-permission case.
            result["pageSize"] = pageSize;
            result["totalCount"] = totalCount;

            // As in LoadChildren, only a publish impersonation token is released.
            if (!string.IsNullOrEmpty(strCode))
            {
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(impersonateToken);
            }
        }
        #endregion
    }
}
