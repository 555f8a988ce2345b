/*
 * Handles browser requests for document operations: recycle-bin paging, deletion, restore, purge,
 * rename, move, copy, QR-code images and a cached team icon. Each handler reads its inputs from
 * the posted form, calls the document management service with the caller's token and writes a
 * numeric code under the "result" key of the supplied dictionary, plus any data the client needs.
 * The folder and file handlers share one pattern: comma-separated id lists are split, converted to
 * integers, and passed to an asynchronous service call whose task id goes back as "ptaskid". The
 * dissolved-team variants swap in an impersonated ticket when the current user is a system
 * administrator.
 */
#region

using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using MelvoZa.Data.DataEntities;
using MelvoZa.Website.Utils;
using MelvoZa.Team;

#endregion

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        #region 团队头像

        /// <summary>
        /// Writes a team's icon to shared storage unless a copy tagged with the icon's modify time
        /// is already there. Any failure is logged and swallowed, so callers never see an exception
        /// from this method.
        /// </summary>
        void SaveTeamIconToSharedStorage(TeamInfo team)
        {
            // The storage key depends only on the team id, so each team has one icon slot; for
            // example team 42 maps to external\teamicon\42.jpg on Windows.
            var path = System.IO.Path.Combine("external", "teamicon", team.TeamId.ToString() + ".jpg");
            try
            {
                // The modify time's ticks act as a version stamp: when the stored copy carries the
                // same ticks nothing is rewritten. A null modify time passes null to both this
                // check and the write below.
                if (!WebsiteUtility.Instance.SharedStorageProvider.Exists(path, team.TeamIconModifyTime?.Ticks))
                {
                    // An absent or zero-length icon is replaced by the site's default photo image,
                    // read whole from the web root.
                    if (team.TeamIcon == null || team.TeamIcon.Length == 0)
                    {
                        byte[] data = null;
                        var defaultFile = System.IO.Path.Combine(WebsiteUtility.WebRootPath, "Content", "images", "userinfo-photo_32.png");
                        using (var fileStream = new System.IO.FileStream(defaultFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            data = new byte[fileStream.Length];
                            fileStream.Read(data, 0, data.Length);
                        }
                        // The default bytes are assigned back onto the passed TeamInfo, so the
                        // caller's object holds them after this call.
                        team.TeamIcon = data;
                    }
                    // The last argument is passed as true to the storage write, and the same ticks
                    // used in the existence check tag the new copy.
                    WebsiteUtility.Instance.SharedStorageProvider.CreateFile(path, team.TeamIcon, team.TeamIconModifyTime?.Ticks, true);
                }
            }
            catch (Exception ex)
            {
                // Errors such as a missing default image or a storage failure end here and are
                // only written to the error log.
                LogManager.Error("", "LoadChildren Team : 团队头像生成错误 : " + ex, null);
            }
        }

        #endregion

        #region 回收站分页加载

        /// <summary>
        /// Fills result with one page of the caller's recycle bin: counts, paging values and folder
        /// and file rows as dictionaries ready for the client.
        /// </summary>
        protected void LoadPagedDocRecycle(Dictionary<string, object> result)
        {
            int pageNum, pageSize;
            // When pageNum or pageSize is missing or not an integer the method returns without
            // writing anything, not even a "result" code.
            if (!int.TryParse(Context.Request.Form["pageNum"], out pageNum))
                return;

            if (!int.TryParse(Context.Request.Form["pageSize"], out pageSize))
                return;

            // With no orderField the listing is sorted by "deleteTime"; a missing or unparsable
            // orderDesc means descending, so the newest deletions come first by default.
            var orderField = PageHelper.GetRequestValue("orderField");
            if (string.IsNullOrEmpty(orderField))
                orderField = "deleteTime";

            bool orderDesc;
            if (!bool.TryParse(PageHelper.GetRequestValue("orderDesc"), out orderDesc))
                orderDesc = true;

            var searchKey = PageHelper.GetRequestValue("searchValue");

            var pageType = (string)Context.Request.Form["pageType"];//仪表盘类型：info、open等

            List<IEDoc2Folder> folders = null;
            List<IEDoc2File> files = null;

            int totalEntryCount = 0;
            int childFolderCount = 0;
            int childFileCount = 0;


            // pageSize goes in as the requested size and is overwritten by the service's out
            // value, so the "pageSize" returned to the client is whatever the service reports.
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetPagedRecycleBin(GetTokenByCondition(), pageNum, pageSize,
                pageType, orderField, orderDesc, searchKey, out pageSize, out childFolderCount, out childFileCount, out totalEntryCount, out folders, out files);
            result["result"] = nResult;
            // On any non-success code only "result" is set; the counts and lists are left out.
            if (nResult != (int)RESULT_CODE.SUCCESS)
                return;
            result["childFolderCount"] = childFolderCount;
            result["childFileCount"] = childFileCount;
            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["totalCount"] = totalEntryCount;

            Dictionary<string, object> folder;
            List<Dictionary<string, object>> allFolders = new List<Dictionary<string, object>>();
            if (folders != null)
            {
                foreach (var item in folders)
                {
                    folder = new Dictionary<string, object>();
                    folder["id"] = item.FolderId;
                    folder["name"] = item.FolderName;
                    folder["path"] = item.FolderPath;
                    folder["createTime"] = item.FolderCreateTime;
                    folder["modifyTime"] = item.FolderModifyTime;

                    folder["size"] = item.FolderSize;
                    folder["deleteTime"] = item.FolderDeleteTime;
                    string levelname = "";
                    // The security level name is looked up per folder; if the lookup finds
                    // nothing, levelname keeps its empty default.
                    WebsiteUtility.Instance.DocumentManagement.GetSecurityLevel(item.SecurityLevelId,out levelname);
                    folder["secName"] =levelname;
                    folder["deletedBy"] = item.FolderDeleteOperatorName;
                    folder["creatorName"] = item.FolderCreateOperatorName;
                    folder["editorId"] = item.FolderModifyOperator;
                    folder["editorName"] = item.FolderModifyOperatorName;
                    string name = "";
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(item.FolderPath, out name);
                    // The name path includes the folder itself, so its last segment is cut to
                    // leave the parent's path. Example: "PublicRoot\A\B" with FolderName "B" ends
                    // with "\B" and becomes "PublicRoot\A".
                    if (name.EndsWith(@"\" + item.FolderName))
                    {
                        name = name.Substring(0, name.Length - item.FolderName.Length - 1);
                    }
                    // formatNamePath is the display form with the root segment replaced by a
                    // readable space name; namePath keeps the raw text.
                    folder["formatNamePath"] = Processingpath(name, item.FolderCreateOperator);
                    folder["namePath"] = name;
                    folder["code"] = item.FolderCode;
                    folder["folderType"] = item.FolderType;
                    folder["remark"] = item.FolderRemark;
                    allFolders.Add(folder);
                }
            }
            result["folders"] = allFolders;

            Dictionary<string, object> file;
            List<Dictionary<string, object>> allFiles = new List<Dictionary<string, object>>();
            if (files != null)
            {
                foreach (var item in files)
                {
                    file = new Dictionary<string, object>();
                    file["id"] = item.FileId;
                    file["path"] = item.FilePath;
                    file["name"] = item.FileName;
                    file["createTime"] = item.FileCreateTime;
                    file["modifyTime"] = item.FileModifyTime;
                    file["editorId"] = item.FileModifyOperator;
                    file["editorName"] = item.FileModifyOperatorName;
                    // A file with a current version id above zero reports its current size;
                    // otherwise the last recorded size is used.
                    file["size"] = item.FileCurVerId > 0 ? item.FileCurSize : item.FileLastSize;
                    file["deleteTime"] = item.FileDeleteTime;
                    file["deletedBy"] = item.FileDeleteOperatorName;
                    file["creatorName"] = item.FileCreateOperatorName;
                    file["code"] = item.FileCurCode;
                    file["state"] = item.FileState;
                    file["remark"] = item.FileRemark;
                    string levelname = "";
                    WebsiteUtility.Instance.DocumentManagement.GetSecurityLevel(item.SecurityLevelId, out levelname);
                    file["securityLevelName"] = levelname;
                    file["lastVerNumStr"] = item.FileLastVerNumStr;
                    string name = "";
                    WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(item.FilePath, out name);
                    file["formatNamePath"] = Processingpath(name, item.FileCreateOperator);
                    file["namePath"] = name;
                    file["fileType"] = item.FileType;
                    // Only files whose FileType is 32 get a "shortcut" entry, built from the
                    // shortcut record keyed by the file id.
                    if (item.FileType == 32)
                    {
                        file["shortcut"] = GetShortcutInfoByFileId(item.FileId);
                    }
                    allFiles.Add(file);
                }
            }
            result["files"] = allFiles;
        }
        /// <summary>
        /// Resolves a shortcut record into the target's id, type, name and path. An empty
        /// dictionary comes back when no shortcut record exists for the file id.
        /// </summary>
        Dictionary<string, object> GetShortcutInfoByFileId(int fileId)
        {
            var results = new Dictionary<string, object>();
            var shortcut = WebsiteUtility.Instance.DataProviderManager.DmsShortcutDataProvider.SelectByPrimaryKeys(fileId);
            if (shortcut != null)
            {
                results["entryId"] = shortcut.ScObjId;
                results["entryType"] = shortcut.ScObjType;
                results["entryName"] = "";
            }
            else
            {
                // An empty dictionary tells the caller no shortcut record was found; "entryName"
                // is otherwise always present, starting as "".
                return results;
            }

            // For ScObjType 1 the target is a folder. If the lookup by ScObjId fails or returns an
            // id below 1, a second lookup uses the shortcut's own FileId, and "entryPath" is set
            // only when one of them returns a folder.
            if (shortcut.ScObjType == 1)
            {
                IEDoc2Folder folder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(shortcut.ScObjId, out folder);
                if (folder == null || folder.FolderId < 1)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(shortcut.FileId, out folder);
                }
                if (folder != null)
                {
                    results["entryName"] = folder.FolderName;
                    results["entryPath"] = folder.FolderPath;
                }
            }
            else if (shortcut.ScObjType == 2)
            {
                // For ScObjType 2 the target is a file, with the same fallback to the shortcut's
                // FileId when the first lookup returns null; other types keep only the id, type
                // and empty name.
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(shortcut.ScObjId, out file);
                if (file == null)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(shortcut.FileId, out file);
                }
                if (file != null)
                {
                    results["entryName"] = file.FileName;
                    results["entryPath"] = file.FilePath;
                }
            }
            return results;
        }
        /// <summary>
        /// Turns a backslash path's root segment into a display name: the company name, the
        /// personal space name or the team space name. Unrecognised roots come back unchanged.
        /// </summary>
        string Processingpath(string path, int userId)
        {
            var array = path.Split('\\');
            // Example: "PublicRoot\Plans" becomes the company name followed by "\Plans".
            // string.Replace acts on every occurrence of the segment text, not only the leading
            // one.
            if (array[0] == "PublicRoot")
            {
                path = path.Replace(array[0], WebsiteUtility.GetCompanyName());
            }
            else if (array[0] == "PersonalRoot")
            {
                // For personal paths the second segment is also replaced by the display name of
                // the user given by userId, but only when the org service returns that user.
                path = path.Replace(array[0], WebsiteUtility.GetPersonalSpaceName());
                var users = OrgServiceFactory.UserService.GetBasicInfo(userId);
                if (users != null)
                {
                    path = path.Replace(array[1], users.Name);
                }
            }
            else if (array[0].ToLower() == "team")
            {
                // The "team" root is matched without regard to case, unlike the other two roots.
                path = path.Replace(array[0], WebsiteUtility.GetTeamSpaceName());
            }
            return path;
        }

        #endregion

        #region 删除文件

        /// <summary>
        /// Deletes one file by id, either into the recycle bin or not, depending on the
        /// "intorecycle" form field.
        /// </summary>
        protected void DeleteFileById(Dictionary<string, object> result)
        {
            var otherOwner = (string)Context.Request.Form["fileid"];
            var intorecycle = (string)Context.Request.Form["intorecycle"];
            var remark = (string)Context.Request.Form["remark"];
            int fileId = 0;
            bool inToRecycle = false;
            int nResult = -1;
            // An id that is missing or not an integer leaves fileId at 0, which is rejected with
            // -1 just below.
            int.TryParse(otherOwner, out fileId);
            if (fileId == 0)
            {
                result["result"] = nResult;
                return;
            }
            // Only the exact value "1" sends the file to the recycle bin; any other value, or
            // none, passes false.
            if (!string.IsNullOrEmpty(intorecycle) && intorecycle == "1")
            {
                inToRecycle = true;
            }
            // The two empty strings are passed as the service call's last two arguments.
            nResult = WebsiteUtility.Instance.DocumentManagement.DeleteFile(GetTokenByCondition(), fileId, inToRecycle, "", "");
            // An operation log entry is written whatever DeleteFile returned; here the record text
            // is empty.
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "DmsFolderDataProvider", "","Delete");
            if (nResult == (int)RESULT_CODE.SUCCESS)
            {
                result["result"] = (int)RESULT_CODE.SUCCESS;
            }
        }

        #endregion

        #region 删除目录

        /// <summary>
        /// Deletes a mixed selection of folders and files as one background task, after refusing
        /// the whole batch if any selected file is in a blocked state.
        /// </summary>
        protected void DeleteFolderFiles(Dictionary<string, object> result)
        {
            var namepath = (string)Context.Request.Form["namepath"];
            var name = (string)Context.Request.Form["name"];
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var remark = (string)Context.Request.Form["remark"];
            var isRecycleBin = (string)Context.Request.Form["isRecycleBin"];
            // A missing isRecycleBin means deletion into the recycle bin; otherwise
            // Convert.ToBoolean must see "true" or "false" in any case, and any other text throws
            // FormatException.
            bool deleteToRecycleBin = string.IsNullOrEmpty(isRecycleBin) || Convert.ToBoolean(isRecycleBin);

            string[] arrFolders;
            // An empty field yields an empty array rather than one blank id, so a request with
            // only files or only folders still converts cleanly.
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            string ptaskid;
            int nResult = -1;
            // The log text is "文件夹：" followed by namepath, a backslash and name; with no namepath
            // it is the prefix plus name alone.
            string opertatorRecordStr = "文件夹：" + (string.IsNullOrEmpty(namepath) == true ? "" : namepath + @"\") + name;
            var lFolderIds = CommonFunctions.StringArrayToIntArray(arrFolders);
            var lFileIds = CommonFunctions.StringArrayToIntArray(arrFiles);

            List<IEDoc2File> lFiles;
            // The file lookup takes the raw comma-separated string, not the parsed ids.
            nResult = WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(GetTokenByCondition(), files, out lFiles);
            if (lFiles != null)
            {
                foreach (var item in lFiles)
                {
                    // A single checked-out or StatusDwg file stops the request with code 725
                    // before anything is deleted.
                    if (item.FileState == (int)EDoc2File.FileStatus.StatusCheckout || item.FileState == (int)EDoc2File.FileStatus.StatusDwg)
                    {
                        result["result"] = 725;
                        return;
                    }
                }
            }

            // The deletion runs asynchronously; the task id the service returns is handed back so
            // the client can refer to the job.
            nResult = WebsiteUtility.Instance.DocumentManagement.DeleteAsync(GetTokenByCondition(), lFolderIds, lFileIds,
                deleteToRecycleBin, out ptaskid);
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "DmsFolderDataProvider",opertatorRecordStr, "Delete");
            if (nResult == (int)RESULT_CODE.SUCCESS)
            {
                result["folders"] = folders;
                result["files"] = files;
            }
            // "ptaskid" and "result" are written on every path past the state check; the id lists
            // are echoed back only on success.
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }
        
        /// <summary>
        /// 团队解散回收站批量永久删除文件夹和文件
        /// </summary>
        /// <param name="result"></param>
        protected void DissolveTeamDeleteFolderFiles(Dictionary<string, object> result)
        {
            // Same flow as DeleteFolderFiles, but without the file-state check and always passing
            // true as the recycle-bin flag.
            var namepath = (string)Context.Request.Form["namepath"];
            var name = (string)Context.Request.Form["name"];
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var remark = (string)Context.Request.Form["remark"];
            var teamCreatName = (string)Context.Request.Form["teamCreatName"];
            string opertatorRecordStr = "文件夹：" + namepath + @"\" + name;

            string[] arrFolders;
            string[] arrFiles;
            string ticket = GetTokenByCondition();

            // A system administrator acts as the team's creator: the ticket is replaced with one
            // obtained by impersonating the login name in teamCreatName. Anyone else keeps their
            // own token.
            if (WebsiteUtility.CurrentUserInfo?.Role == UserRole.SystemAdministrator)
            {
                AppService.CoreUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(teamCreatName, null, ImpersonateHelper.GetAccessToken(), out ticket);
            }

            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }

            string ptaskid;
            int nResult = -1;
            var lFolderIds = CommonFunctions.StringArrayToIntArray(arrFolders);
            var lFileIds = CommonFunctions.StringArrayToIntArray(arrFiles);
            // The delete runs under the possibly impersonated ticket, so permission checks in the
            // service apply to that identity.
            nResult = WebsiteUtility.Instance.DocumentManagement.DeleteAsync(ticket, lFolderIds, lFileIds,
                true, out ptaskid);
            // The log entry is written with the caller's own token, not the impersonated one.
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(GetTokenByCondition(), "DmsFolderDataProvider", opertatorRecordStr, "Delete");
            if (nResult == (int)RESULT_CODE.SUCCESS)
            {
                result["folders"] = folders;
                result["files"] = files;
            }
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        /// <summary>
        /// 清空回收站全部内容
        /// </summary>
        /// <param name="result"></param>
        void ClearRecycleBin(Dictionary<string, object> result)
        {
            // Empties the caller's whole recycle bin as one background task and returns its task
            // id together with the service code.
            string ptaskid = string.Empty;

            var nResult = WebsiteUtility.Instance.DocumentManagement.ClearAllAsync(GetTokenByCondition(), out ptaskid);
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }
        /// <summary>
        /// 清空回收站单个文件夹
        /// </summary>
        /// <param name="result"></param>
        public void ClearRecycleBinAll(Dictionary<string, object> result)
        {
            string ptaskid = string.Empty;
            // Here the scope comes from a single "path" form field instead of id lists;
            // ClearAllFileAsync receives that path as given, null included.
            var path = (string)Context.Request.Form["path"];

            // "result" and "ptaskid" are set whatever the service returned.
            var nResult = WebsiteUtility.Instance.DocumentManagement.ClearAllFileAsync(GetTokenByCondition(), path, out ptaskid);
            result["result"] = nResult;
            result["ptaskid"] = ptaskid;
        }
        
        /// <summary>
        /// Purges only the selected folders and files from the recycle bin, using the id-list
        /// convention shared by the other handlers.
        /// </summary>
        void ClearRecycleBin1(Dictionary<string, object> result)
        {
            string ptaskid = string.Empty;
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var path = (string)Context.Request.Form["path"];

            string[] arrFolders;
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }

            var lFolderIds = CommonFunctions.StringArrayToIntArray(arrFolders);
            var lFileIds = CommonFunctions.StringArrayToIntArray(arrFiles);
            // The "path" field read above is not passed to ClearAsync; only the two id arrays
            // define what is purged.
            var nResult = WebsiteUtility.Instance.DocumentManagement.ClearAsync(GetTokenByCondition(), lFolderIds, lFileIds, out ptaskid);
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        /// <summary>
        /// 所在团队解散,团队回收站清空所选
        /// </summary>
        /// <param name="result"></param>
        void DissolveTeamClearRecycleBin1(Dictionary<string, object> result)
        {
            // Dissolved-team version of ClearRecycleBin1: the same purge of selected ids, run
            // under an impersonated ticket when the caller is a system administrator.
            string ptaskid = string.Empty;
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var path = (string)Context.Request.Form["path"];
            var teamCreatName = (string)Context.Request.Form["teamCreatName"];

            string[] arrFolders;
            string[] arrFiles;
            string ticket = GetTokenByCondition();

            // Impersonation depends on teamCreatName; if the call does not produce a ticket, the
            // out parameter decides what ticket ClearAsync receives.
            if (WebsiteUtility.CurrentUserInfo?.Role == UserRole.SystemAdministrator)
            {
                AppService.CoreUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(teamCreatName, null, ImpersonateHelper.GetAccessToken(), out ticket);
            }

            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }

            var lFolderIds = CommonFunctions.StringArrayToIntArray(arrFolders);
            var lFileIds = CommonFunctions.StringArrayToIntArray(arrFiles);
            var nResult = WebsiteUtility.Instance.DocumentManagement.ClearAsync(ticket, lFolderIds, lFileIds, out ptaskid);
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }
        /// <summary>
        /// Sends the selected recycle-bin folders and files to ClearAsyncBack as a background task
        /// and returns its id.
        /// </summary>
        void DropFolderFiles(Dictionary<string, object> result)
        {
            string folders = (string)Context.Request.Form["folders"];
            string files = (string)Context.Request.Form["files"];
            string[] arrFolders;
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            string ptaskid;
            var lFolderIds = CommonFunctions.StringArrayToIntArray(arrFolders);
            var lFileIds = CommonFunctions.StringArrayToIntArray(arrFiles);
            // ClearAsyncBack receives the caller's own token; the dissolved-team variant below
            // differs only in which ticket it passes.
            var nResult = WebsiteUtility.Instance.DocumentManagement.ClearAsyncBack(GetTokenByCondition(), lFolderIds, lFileIds, out ptaskid);
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        /// <summary>
        /// 团队解散，团队回收站内对文件夹和文件进行彻底删除
        /// </summary>
        /// <param name="result"></param>
        void DropDissolvedFolderFiles(Dictionary<string, object> result)
        {
            // Dissolved-team version of DropFolderFiles; no namepath or remark is read, and no log
            // entry is written.
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var teamCreatName = (string)Context.Request.Form["teamCreatName"];

            string[] arrFolders;
            string[] arrFiles;
            string ticket = GetTokenByCondition();

            // Same rule as the other dissolved-team handlers: only a system administrator's
            // request switches to the team creator's ticket.
            if (WebsiteUtility.CurrentUserInfo?.Role == UserRole.SystemAdministrator)
            {
                AppService.CoreUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(teamCreatName, null, ImpersonateHelper.GetAccessToken(), out ticket);
            }


            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            string ptaskid;
            var lFolderIds = CommonFunctions.StringArrayToIntArray(arrFolders);
            var lFileIds = CommonFunctions.StringArrayToIntArray(arrFiles);
            var nResult = WebsiteUtility.Instance.DocumentManagement.ClearAsyncBack(ticket, lFolderIds, lFileIds, out ptaskid);
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        /// <summary>
        /// Restores selected recycle-bin items, either into a chosen folder or back to where they
        /// came from.
        /// </summary>
        void RestoreFolderFiles(Dictionary<string, object> result)
        {
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];

            string[] arrFolders;
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            var destFolderId = 0;
            // A missing or non-numeric destFolderId leaves 0, which forces the restore to original
            // locations.
            int.TryParse(Context.Request.Form["destFolderId"], out destFolderId);

            string ptaskid;
            int nResult = 0;
            // The chosen destination is used only when it is positive and exactly one folder or
            // exactly one file is selected. Example: destFolderId 15 with folders "3,4" and files
            // "9" goes here because one file is selected; with folders "3,4" and no files it takes
            // the other branch and ignores 15.
            if (destFolderId > 0 && (arrFolders.Length == 1 || arrFiles.Length == 1))
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.RestoreAsync(GetTokenByCondition(),
                CommonFunctions.StringArrayToIntArray(arrFolders), CommonFunctions.StringArrayToIntArray(arrFiles), destFolderId, false, out ptaskid);
            }
            else
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.RestoreAsync(GetTokenByCondition(),
                CommonFunctions.StringArrayToIntArray(arrFolders), CommonFunctions.StringArrayToIntArray(arrFiles), out ptaskid);
            }
            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        #endregion

        #region 文件

        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="result"></param>
        protected void RenameFile(Dictionary<string, object> result)
        {
            var id = (string)Context.Request.Form["fileId"];
            var newName = (string)Context.Request.Form["newName"];
            // Convert.ToInt32 turns a missing fileId into 0 and throws on non-numeric text.
            var fileId = Convert.ToInt32(id);
            
            //检查文件编辑权限：文件所有者或单位管理员有权限
            var user = WebsiteUtility.CurrentUserInfo;
            // Without a signed-in user the request stops with 4 written under the "nResult" key.
            if (user == null)
            {
                result["nResult"] = 4;
                return;
            }
            string ticket = WebsiteUtility.CurrentUserToken;

            // System administrators skip the permission check; everyone else is checked using the
            // current user token.
            if (user.Role != UserRole.SystemAdministrator)
            {
                int filePermission;
                WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(ticket, fileId, out filePermission);
                // The permission value is a bit mask; the rename is allowed only when the
                // ModifyMetadataPerm bit is set, and a missing bit gives 5 under "nResult".
                if ((filePermission & (int)AccessPermissionType.ModifyMetadataPerm) != (int)AccessPermissionType.ModifyMetadataPerm)
                {
                    result["nResult"] = 5;
                    return;
                }
            }
            IEDoc2File file;
            // The existing remark is read first and passed back unchanged, so renaming keeps the
            // file's remark.
            WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
            var nResult = WebsiteUtility.Instance.DocumentManagement.RenameFile(GetTokenByCondition(), fileId,
                newName,file.FileRemark);

            result["result"] = nResult;
        }

        /// <summary>
        /// 文件夹重命名
        /// </summary>
        /// <param name="result"></param>
        protected void RenameFolder(Dictionary<string, object> result)
        {
            var folderId = (string)Context.Request.Form["folderId"];
            var newName = (string)Context.Request.Form["newName"];

            // A missing folderId converts to 0 and is passed to the service as is; non-numeric
            // text throws FormatException.
            var fId = Convert.ToInt32(folderId);
            var nResult = WebsiteUtility.Instance.DocumentManagement.RenameFolder(GetTokenByCondition(), fId, newName);

            result["result"] = nResult;
        }


        #endregion

        #region 移动、复制、转移

        /// <summary>
        /// Moves selected folders and files to another folder as a background task, after rejecting
        /// blocked files and checking the destination.
        /// </summary>
        public void MoveFolderFiles(Dictionary<string, object> result)
        {
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var destFolderId = (string)Context.Request.Form["destFolderId"];

            string[] arrFolders;
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            int nResult;
            var nUserId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
            List<IEDoc2File> lstFileIDs = new List<IEDoc2File>();

            // Any checked-out or StatusDwg file aborts the move with code 4, and its state is
            // returned under "FileState" so the client can tell which case it hit.
            nResult = WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(GetTokenByCondition(), files, out lstFileIDs);
            if (lstFileIDs != null && lstFileIDs.Count > 0)
            {
                foreach (var item in lstFileIDs)
                {
                    if (item.FileState == (int)EDoc2File.FileStatus.StatusCheckout || item.FileState == (int)EDoc2File.FileStatus.StatusDwg)
                    {
                        result["ptaskid"] = "";
                        result["FileState"] = item.FileState;
                        result["result"] = 4;
                        return;
                    }
                }
            }
            // int.Parse throws when destFolderId is missing or not an integer, so the caller must
            // always send it.
            var nTargetFolderId = int.Parse(destFolderId);
            if (nTargetFolderId == 7)//团队界面已经屏蔽了同样的功能
            {
                result["ptaskid"] = "";
                result["result"] = -1;
                return;
            }
            IEDoc2Folder destFolder = null;
            // The destination must exist, not be deleted and have an id of at least 1; otherwise
            // the request fails with 2009 and no "ptaskid" is written.
            nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), nTargetFolderId, out destFolder);
            if (destFolder==null || destFolder.IsDeleted || destFolder.FolderId<1)
            {
                result["result"] = 2009;
                return;
            }
            string ptaskid;
            // The boolean passed to MoveAsync is false here, as in the dissolved-team variant.
            nResult = WebsiteUtility.Instance.DocumentManagement.MoveAsync(GetTokenByCondition(), CommonFunctions.StringArrayToIntArray(arrFolders),
                CommonFunctions.StringArrayToIntArray(arrFiles), nTargetFolderId, false, out ptaskid);

            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        /// <summary>
        /// Dissolved-team variant of MoveFolderFiles; no impersonation happens in this handler.
        /// </summary>
        public void DissolveTeamMoveFolderFiles(Dictionary<string, object> result)
        {
            var folders = (string)Context.Request.Form["folders"];
            var files = (string)Context.Request.Form["files"];
            var destFolderId = (string)Context.Request.Form["destFolderId"];

            string[] arrFolders;
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            int nResult;
            List<IEDoc2File> lstFileIDs = new List<IEDoc2File>();

            nResult = WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(GetTokenByCondition(), files, out lstFileIDs);
            if (lstFileIDs != null && lstFileIDs.Count > 0)
            {
                foreach (var item in lstFileIDs)
                {
                    // Only checked-out files block this move; StatusDwg files are let through,
                    // unlike in MoveFolderFiles.
                    if (item.FileState == (int)EDoc2File.FileStatus.StatusCheckout)
                    {
                        result["ptaskid"] = "";
                        result["FileState"] = item.FileState;
                        result["result"] = 4;
                        return;
                    }
                }
            }
            var nTargetFolderId = int.Parse(destFolderId);
            if (nTargetFolderId == 7)//团队界面已经屏蔽了同样的功能
            {
                result["ptaskid"] = "";
                result["result"] = -1;
                return;
            }
            IEDoc2Folder destFolder = null;
            nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), nTargetFolderId, out destFolder);
            if (destFolder == null || destFolder.IsDeleted || destFolder.FolderId < 1)
            {
                result["result"] = 2009;
                return;
            }
            string ptaskid;
            // The lookups above use GetTokenByCondition, while the move itself runs under
            // CurrentUserToken.
            nResult = WebsiteUtility.Instance.DocumentManagement.MoveAsync(
                WebsiteUtility.CurrentUserToken,
                CommonFunctions.StringArrayToIntArray(arrFolders),
                CommonFunctions.StringArrayToIntArray(arrFiles),
                nTargetFolderId, false, out ptaskid);

            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }

        /// <summary>
        /// Copies selected folders and files to a destination as a background task, with flags for
        /// metadata, permissions and custom events.
        /// </summary>
        void CopyFolderFiles(Dictionary<string, object> result)
        {
            var folders = (string)Context.Request.Form["folders"];
			var files = (string)Context.Request.Form["files"];
            var destFolderId = (string)Context.Request.Form["destFolderId"];
            // Convert.ToBoolean returns false for a missing field but throws on text other than
            // "true" or "false"; copyCustEvents instead uses TryParse, so bad text just leaves
            // false.
            var copyMeta = Convert.ToBoolean((string)Context.Request.Form["copyMeta"]);
            var copyPerm = Convert.ToBoolean((string)Context.Request.Form["copyPerm"]);
            // A missing shareUserId becomes 0 and is passed to CopyAsync as is.
            var shareId  = Convert.ToInt32((string)Context.Request.Form["shareUserId"]);
            bool bcopyCustEvents = false;
            bool.TryParse((string)Context.Request.Form["copyCustEvents"], out bcopyCustEvents);

            string[] arrFolders;
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[0];
            }
            else
            {
                arrFolders = folders.Split(',');
            }
            string[] arrFiles;
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[0];
            }
            else
            {
                arrFiles = files.Split(',');
            }
            int nDestFolderId = int.Parse(destFolderId);

            // Copying straight into the team root folder is refused with -1 and an empty task id.
            if (nDestFolderId == WebsiteUtility.Instance.TeamRootFolderId)
            {
                result["ptaskid"] = "";
                result["result"] = -1;
                return;
            }
            string ptaskid;
            int nResult = WebsiteUtility.Instance.DocumentManagement.CopyAsync(GetTokenByCondition(),CommonFunctions.StringArrayToIntArray(arrFolders),
                CommonFunctions.StringArrayToIntArray(arrFiles), nDestFolderId, copyMeta, copyPerm, bcopyCustEvents, shareId, out ptaskid);

            result["ptaskid"] = ptaskid;
            result["result"] = nResult;
        }
        #endregion

        #region 二维码
        /// <summary>
        /// Writes a QR-code image for one file whose content is a link back into the web client.
        /// Nothing is written to result.
        /// </summary>
        public void CreateCode_Simple(Dictionary<string, object> result)
        {
            var fileId = Convert.ToInt32((string)Context.Request.Form["id"]);
            IEDoc2File file = null;
            string ticket = GetTokenByCondition();
            WebsiteUtility.Instance.DocumentManagement.GetFileById(ticket, fileId, out file);
            // The link is the raw URL plus a hash route whose section comes from the first segment
            // of the file's path.
            string str = GetRawUrl() + "#";
            // Example: a FilePath of "1\5\9" starts with "1" and yields "#doc/enterprise/" plus
            // the file id; "2" gives the person route and any other start gives the team route.
            if (file.FilePath.Split('\\')[0] == "1")
            {
                str = str + "doc/enterprise/" + file.FileId.ToString();
            }
            else if (file.FilePath.Split('\\')[0] == "2")
            {
                str = str + "doc/person/" + file.FileId.ToString();
            }
            else
            {
                str = str + "doc/team/" + file.FileId.ToString();
            }
            IEDoc2Folder folder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out folder);
            // The image goes under static/file in the application directory, then the parent
            // folder's path, then the creation date as three directories (year\month\day), then
            // the file id with a .jpg name.
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, "static/file/") + folder.FolderPath + "\\" + file.FileCreateTime.ToString("yyyy-MM-dd").Replace("-", "\\") + "\\" + file.FileId.ToString() + ".jpg";
            QRCodeUntity.CreateCode_Simple(str, path);
        }

        /// <summary>
        /// Same as CreateCode_Simple but for a folder, with images kept under static/folder.
        /// </summary>
        public void CreateCode_Simplefolder(Dictionary<string, object> result)
        {
            var folderID = Convert.ToInt32((string)Context.Request.Form["id"]);
            IEDoc2Folder folder = null;
            string ticket = GetTokenByCondition();
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(ticket, folderID, out folder);
            string str = GetRawUrl() + "#";
            if (folder.FolderPath.Split('\\')[0] == "1")
            {
                str = str + "doc/enterprise/" + folder.FolderId.ToString();
            }
            else if (folder.FolderPath.Split('\\')[0] == "2")
            {
                str = str + "doc/person/" + folder.FolderId.ToString();
            }
            else
            {
                str = str + "doc/team/" + folder.FolderId.ToString();
            }
            IEDoc2Folder folder1;
            // The parent folder is needed only for its path, which places the image next to its
            // siblings' images.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(folder.ParentFolderId, out folder1);
            // Path layout matches the file version: parent path, creation date split into
            // year\month\day, then the folder id with a .jpg name.
            string path = System.IO.Path.Combine(AppContext.BaseDirectory , "static/folder/") + folder1.FolderPath + "\\" + folder.FolderCreateTime.ToString("yyyy-MM-dd").Replace("-", "\\") + "\\" + folder.FolderId.ToString() + ".jpg";
            QRCodeUntity.CreateCode_Simple(str, path);
        }
        #endregion
    }
}
