/*
 * Serves the permission-report requests of a web control. Each handler reads form or request
 * values, calls the document, folder, organization and report services through
 * WebsiteUtility.Instance with the current user's token, and writes its rows or totals into the
 * result dictionary the caller passes in. Folder-tree reports walk child folders to a requested
 * depth, and the shared _recursiveNum field holds the current depth, so the reset before a walk
 * and the decrement after each nested call must stay in that order. Permission values are matched
 * against a category list, fetched with 2 for file rows and 1 for folder rows, and fall back to a
 * localized "Custom" label. Folder paths are rendered relative to a chosen folder with "..\"
 * prefixes and the PublicRoot name swapped for the company name; path strings are cached per
 * folder id for 30 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Common;
using MelvoZa.Api.Document;
using MelvoZa.PermCtrl.DocPerm;
using Microsoft.AspNetCore.Http;
using MelvoZa.Website.Core.Utils;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 获取权限树
    /// </summary>
    public class RptUserPermManager : RichClientControl
    {
        /// <summary>
        /// Cache of rendered folder path names keyed by the folder id as a string;
        /// AddPermissionEntriesToDictionaryList reads it first and adds entries that expire 30
        /// seconds after insertion, so a renamed folder can show its old path for up to that long.
        /// </summary>
        public EDoc2CacheManager folderPathCacheManager = new EDoc2CacheManager("folderPathCacheManager", false);
        /// <summary>
        /// Depth counter shared by NewGetUserDirPerm, both GetUserDirPerm overloads and
        /// GetFolderDir. Each increments it on entry, descends only while recursive &gt;
        /// _recursiveNum, and decrements it after a nested call returns. Example with recursive =
        /// 2: the top call raises it to 1, descends for each child, the nested call raises it to 2
        /// and stops descending, then the caller drops it back to 1. Because it is an instance
        /// field, an entry point must set it to 0 before a walk.
        /// </summary>
        private int _recursiveNum;//递归次数

        /// <summary>
        /// 查询所有文件夹并排序分类返回
        /// </summary>
        /// <returns></returns>
        protected void GetAllFolderPermission(Dictionary<string, object> result)
        {
            // Builds one row per permission entry on the folder named by the form field "folderId"
            // and stores the list under result["permissions"].
            IEDoc2Folder folder;
            //获得所有的权限文件夹
            var thisFolderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            var retVal = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, thisFolderId, out folder);
            List<IDocPermissionEntry> dirPerms;
            List<IDocPermissionEntry> files;
            // Fills two out lists for the folder; the rows below are built from the first one,
            // dirPerms.
            WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(
                WebsiteUtility.CurrentUserToken, thisFolderId, out dirPerms, out files);
            var dirPerm = new List<Dictionary<string, object>>();
            // Each entry becomes a dictionary holding member identity, parent organization info,
            // current and original permission masks, the state as an int and four optional times.
            foreach (var fp in dirPerms)
            {
                var item = new Dictionary<string, object>();
                item.Add("entryId", fp.EntryId);//权限id
                item.Add("memberType", fp.MemberType);//类型（1是用户，2是部门，4是职位，8是角色）
                item.Add("memberId", fp.MemberId);//当前用户id
                item.Add("memberName", fp.MemberName);//当前用户姓名
                var parentId = 0;
                var parentName = "";
                // Only department (2) and position (4) members get parent data; users, roles and
                // other types keep parentId 0 and parentName "".
                if (fp.MemberType == 2)
                {
                    //查询权限的上级部门
                    DepartmentInfo info = null;
                    WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(fp.MemberId, out info);
                    if (info != null)
                    {
                        // For a department, parentId comes from ParentIdentityId while parentName
                        // is the department's own Name.
                        parentId = info.ParentIdentityId;
                        parentName = info.Name;
                    }
                }
                else if (fp.MemberType == 4)
                {
                    //查询权限的上级职位
                    var info = OrgServiceFactory.PositionService.GetParentPositionByIdentityId(fp.MemberId);
                    // For a position, both parentId and parentName come from the object
                    // GetParentPositionByIdentityId returns; a null result leaves the defaults.
                    if (info != null)
                    {
                        parentId = info.IdentityId;
                        parentName = info.Name;
                    }
                }
                item.Add("parentId", parentId);
                item.Add("parentName", parentName);
                item.Add("perm", fp.Permission);
                item.Add("origPerm", fp.OriginalPermission);
                item.Add("permFolders", fp.PermFolders);
                item.Add("origPermFolders", fp.OriginalPermFolders);
                item.Add("permFiles", fp.PermFiles);
                item.Add("origPermFiles", fp.OriginalPermFiles);
                item.Add("permFileVers", fp.PermFileVers);
                item.Add("permFileAttachs", fp.PermFileAttachs);
                item.Add("origPermFileVers", fp.OriginalPermFileVers);
                // The state enum is stored as its integer value so the client receives a number.
                item.Add("state", (int)fp.State);
                var startTime = fp.StartTime;
                // DateTime.MinValue.Date is the same instant as DateTime.MinValue, so an unset
                // time is sent as null; any other value is sent as the DateTime itself. The same
                // rule is applied to the original start time and to both expiry times below.
                if (startTime == DateTime.MinValue.Date)
                {
                    item["startTime"] = null;
                }
                else
                {
                    item["startTime"] = startTime;
                }
                var orgStartTime = fp.OriginalStartTime;
                if (orgStartTime == DateTime.MinValue.Date)
                {
                    item["origStartTime"] = null;
                }
                else
                {
                    item["origStartTime"] = orgStartTime;
                }
                var expiredTime = fp.ExpiredTime;
                if (expiredTime == DateTime.MinValue.Date)
                {
                    item["expiredTime"] = null;
                }
                else
                {
                    item["expiredTime"] = expiredTime;
                }
                var orgExpiredTime = fp.OriginalExpiredTime;
                if (orgExpiredTime == DateTime.MinValue.Date)
                {
                    item["origExpiredTime"] = null;
                }
                else
                {
                    item["origExpiredTime"] = orgExpiredTime;
                }

                dirPerm.Add(item);
            }

            // The client reads folder rows from the "permissions" key; files returned by the
            // service call are not included here.
            result["permissions"] = dirPerm;
        }

        /// <summary>
        /// 某个选定用户的文件夹权限
        /// </summary>
        /// <param name="result"></param>
        protected void GetSelectUserFolderPermission(Dictionary<string, object> result)
        {
            //获得所有的权限文件夹
            var folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            // Both ids come straight from the form; the effective permission of that user on that
            // folder is what gets returned.
            var userId = Convert.ToInt32(Context.Request.Form["userId"]);
            IEDoc2Folder folder;
            var retVal = WebsiteUtility.Instance.DocumentManagement.GetFolderById(
                WebsiteUtility.CurrentUserToken, folderId, out folder);
            int perm = 0;

            // The status code of CalculatePermissionByUserId replaces the one from GetFolderById,
            // so result["result"] reflects only the permission calculation; the computed mask goes
            // to result["perm"].
            retVal = WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermissionByUserId(WebsiteUtility.CurrentUserToken, folderId, userId, out perm, "");
            result["result"] = retVal;
            result["perm"] = perm;
        }

        /// <summary>
        /// 查询所有文件并排序分类返回
        /// </summary>
        /// <returns></returns>
        protected void GetAllFilePermission(Dictionary<string, object> result)
        {
            // Same row-building as GetAllFolderPermission but for the file named by the form field
            // "fileId"; rows land under result["filepermissions"].
            IEDoc2File file;
            var thisFileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            //获得所有的权限文件
            var retVal = WebsiteUtility.Instance.DocumentManagement.GetFileById(WebsiteUtility.CurrentUserToken, thisFileId, out file);
            List<IDocPermissionEntry> dirPerms;
            List<IDocPermissionEntry> files;
            WebsiteUtility.Instance.EDoc2FileManagement.GetAllPermissionEntryList(
                WebsiteUtility.CurrentUserToken, thisFileId, out dirPerms, out files);
            var filePerm = new List<Dictionary<string, object>>();
            // File rows carry no folder- or file-level child masks, but do carry both current and
            // original attachment masks.
            foreach (var fp in dirPerms)
            {
                var item = new Dictionary<string, object>();

                item.Add("entryId", fp.EntryId);//权限id
                item.Add("memberType", fp.MemberType);//类型（1是用户，2是部门，4是职位，8是角色）
                item.Add("memberId", fp.MemberId);//当前用户id
                var parentId = 0;
                var parentName = "";
                if (fp.MemberType == 2)
                {
                    //查询权限的上级部门
                    DepartmentInfo info = null;
                    WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(fp.MemberId, out info);
                    if (info != null)
                    {
                        // Unlike the folder version, a department's parentId here is the
                        // department's own IdentityId.
                        parentId = info.IdentityId;
                        parentName = info.Name;
                    }
                }
                else if (fp.MemberType == 4)
                {
                    //查询权限的上级职位
                    var info = OrgServiceFactory.PositionService.GetParentPositionByIdentityId(fp.MemberId);
                    if (info != null)
                    {
                        parentId = info.IdentityId;
                        parentName = info.Name;
                    }
                }
                item.Add("parentId", parentId);
                item.Add("parentName", parentName);
                // memberName is added after the parent fields here; dictionary order only matters
                // if the client relies on key order when serializing.
                item.Add("memberName", fp.MemberName);//当前用户姓名
                item.Add("perm", fp.Permission);
                item.Add("origPerm", fp.OriginalPermission);
                item.Add("permFileVers", fp.PermFileVers);
                item.Add("origPermFileVers", fp.OriginalPermFileVers);
                item.Add("permFileAttachs", fp.PermFileAttachs);
                item.Add("origPermFileAttachs", fp.OriginalPermFileAttachs);
                item.Add("state", (int)fp.State);
                var startTime = fp.StartTime;
                if (startTime == DateTime.MinValue.Date)
                {
                    item["startTime"] = null;
                }
                else
                {
                    item["startTime"] = startTime;
                }
                var orgStartTime = fp.OriginalStartTime;
                if (orgStartTime == DateTime.MinValue.Date)
                {
                    item["origStartTime"] = null;
                }
                else
                {
                    item["origStartTime"] = orgStartTime;
                }
                var expiredTime = fp.ExpiredTime;
                if (expiredTime == DateTime.MinValue.Date)
                {
                    item["expiredTime"] = null;
                }
                else
                {
                    item["expiredTime"] = expiredTime;
                }
                var orgExpiredTime = fp.OriginalExpiredTime;
                if (orgExpiredTime == DateTime.MinValue.Date)
                {
                    item["origExpiredTime"] = null;
                }
                else
                {
                    item["origExpiredTime"] = orgExpiredTime;
                }

                filePerm.Add(item);
            }

            result["filepermissions"] = filePerm;
        }

        /// <summary>
        /// 某个选定用户的文件权限
        /// </summary>
        /// <param name="result"></param>
        protected void GetSelectUserFilePermission(Dictionary<string, object> result)
        {
            var fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            // The file and user ids are read from the form; the file lookup result is overwritten
            // below.
            var userId = Convert.ToInt32(Context.Request.Form["userId"]);
            IEDoc2File file;
            var retVal = WebsiteUtility.Instance.DocumentManagement.GetFileById(
                WebsiteUtility.CurrentUserToken, fileId, out file);
            int filePerm = 0;

            // CalculatePermission takes the user and file ids without the current token; its
            // status goes to result["result"] and the computed mask to result["filePerm"].
            retVal = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(userId, fileId, out filePerm);
            result["result"] = retVal;
            result["filePerm"] = filePerm;
        }

        /// <summary>
        /// 获得指定目录权限（权限与目录名字一一对应的list）
        /// </summary>
        public void GetCurFolderPermission(Dictionary<string, object> result)
        {
            // folderId defaults to "-1" when absent, but deptId, premCateId and recursiveId
            // default to an empty string, which Convert.ToInt32 rejects with a FormatException, so
            // those three must be sent as numbers.
            var iPermFolderId = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "folderId", "-1"));
            var deptId = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "deptId", ""));
            var premCateId = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "premCateId", ""));
            var recursiveId = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "recursiveId", ""));
            // A comma-separated id list; the default "-1" is turned into null below, which passes
            // no user filter on to the report service.
            var userIdArray = RequestExtend.Get(this.Context.Request, "userIdArray", "-1").Split(',');
            if (userIdArray.Count() == 1 && userIdArray[0] == "-1")
            {
                userIdArray = null;//传过来的值(-1)
            }
            var dirPerms = new List<RptUserPermManagerGetCurFolderPermissionResultViewModel>();
            var token = WebsiteUtility.CurrentUserToken;
            int[] userIds = null;
            if (userIdArray != null)
            {
                userIds = new int[userIdArray.Length];
                // Example: "3,7" becomes [3, 7]. int.Parse throws on any element that is not a
                // plain integer, including an empty element from a trailing comma.
                for (var i = 0; i < userIdArray.Length; i++)
                {
                    userIds[i] = int.Parse(userIdArray[i]);
                }
            }
            string jsonData;
            // The report service builds the whole answer as one JSON string in the user's
            // language; this handler passes it through unchanged in result["result"].
            WebsiteUtility.Instance.EDoc2Managers.ReportManagement.UserMenuPermission(token, iPermFolderId, deptId, premCateId, recursiveId, userIds, out jsonData, WebsiteUtility.CurUserLanguage);

            result["result"] = jsonData;
        }

        public void GetReportList(Dictionary<string, object> result)
        {
            // Every parameter is parsed with int.Parse, so a missing or non-numeric value throws
            // before the service is called. The form field "pageNum" is sent as the page index.
            var reportType = int.Parse(PageHelper.GetRequestValue("reportType"));
            var status = int.Parse(PageHelper.GetRequestValue("status"));
            var operationId = int.Parse(PageHelper.GetRequestValue("operationId"));
            var pageSize = int.Parse(PageHelper.GetRequestValue("pageSize"));
            var pageIndex = int.Parse(PageHelper.GetRequestValue("pageNum"));

            var token = WebsiteUtility.CurrentUserToken;
            int totalNumber;
            List<Dictionary<string, object>> lstReport;
            WebsiteUtility.Instance.EDoc2Managers.ReportManagement.GetReportList(token, reportType, status, operationId, pageSize, pageIndex, out totalNumber, out lstReport);

            // result is set to 0 once GetReportList returns; data holds the page of report rows
            // and totalCount the service's total across all pages.
            result["result"] = 0;
            result["data"] = lstReport;
            result["totalCount"] = totalNumber;
        }

        public void DeleteReport(Dictionary<string, object> result)
        {
            var reportId = int.Parse(PageHelper.GetRequestValue("reportId"));
            var token = WebsiteUtility.CurrentUserToken;

            // result["result"] is set to 0 once DeleteReport returns without throwing.
            WebsiteUtility.Instance.EDoc2Managers.ReportManagement.DeleteReport(token, reportId);
            result["result"] = 0;
        }

        public void GetReportProgress(Dictionary<string, object> result)
        {
            var taskId = PageHelper.GetRequestValue("taskId");
            string callBack;
            // The first argument here is an empty string rather than the current user's token; the
            // progress text for taskId is returned as the service produced it.
            WebsiteUtility.Instance.EDoc2Managers.ReportManagement.GetReportProgress("", taskId, out callBack);
            result["result"] = callBack;
        }

        /// <summary>
        /// 获得二级目录的权限信息
        /// </summary>
        /// <param name="token"></param>
        /// <param name="userIds"></param>
        /// <param name="folderId"></param>
        /// <param name="recursive"></param>
        /// <param name="permCateId"></param>
        /// <returns></returns>
        private List<RptUserPermManagerGetCurFolderPermissionResultViewModel> GetUserFolderPermissions(string token, List<int> userIds, int folderId, int recursive, int permCateId)
        {
            // Builds view-model rows for each user in userIds: the chosen folder first, then its
            // subfolders down to recursive levels, filtered by permission category.
            var data = new List<RptUserPermManagerGetCurFolderPermissionResultViewModel>();
            IEDoc2Folder thisFolder;
            // An empty list is returned when the folder lookup fails (non-zero code) or when no
            // user list is given.
            if (WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out thisFolder) != 0 || userIds == null)
            {
                return data;
            }
            //共通权限分类
            List<PermCategory> permCateList;
            // The folder category list is fetched once and shared by all users and folders in this
            // call.
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(token, 1, WebsiteUtility.CurUserLanguage, out permCateList);
            string thisfolderpath;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(thisFolder.FolderPath, out thisfolderpath);
            // tempfolder is the text before the folder's own name in its name path. Example:
            // "PublicRoot\Sales\Q1" with folder "Q1" gives "PublicRoot\Sales\", which is replaced
            // by "..\" to show "..\Q1"; for a folder at the start of the path the prefix is empty
            // and the name itself is replaced by the company name. Substring needs the folder name
            // to occur in the path, since IndexOf returning -1 makes it throw.
            var tempfolder = thisfolderpath.Substring(0, thisfolderpath.IndexOf(thisFolder.FolderName));
            var thisfldnamepath = tempfolder == "" ? thisfolderpath.Replace(thisFolder.FolderName, WebsiteUtility.GetCompanyName()) : thisfolderpath.Replace(tempfolder, "..\\");
            foreach (var userId in userIds)
            {
                // Reset per user so each user's walk starts from depth 0 instead of continuing
                // from the previous user's count.
                _recursiveNum = 0;
                var listUserDirPerm = new List<Dictionary<string, object>>();
                // The chosen folder's row goes first; NewGetUserDirPerm appends its subfolders in
                // depth-first order after it.
                var folderRootPermItem = GetFolderUserPermDir(token, userId, folderId, permCateList);
                folderRootPermItem["folderNamePath"] = thisfldnamepath;
                listUserDirPerm.Add(folderRootPermItem);
                listUserDirPerm = NewGetUserDirPerm(recursive, userId, folderId, thisFolder.FolderName, listUserDirPerm, permCateList);
                // Rows are projected to view models; CateId is unboxed with (int) and ValidTime
                // cast to string, so each row needs both keys. The filter keeps every row when
                // permCateId is 0, otherwise only rows whose positive CateId equals it; example
                // permCateId 3 keeps only rows with CateId 3.
                data.AddRange(listUserDirPerm.Select(item => new RptUserPermManagerGetCurFolderPermissionResultViewModel
                {
                    DirPath = item["folderNamePath"] as string,
                    PermisionName = item["permCateName"] as string,
                    PermisionId = (int)item["CateId"],
                    UserName = item["UserName"] as string,
                    ValidTime = (string)item["ValidTime"],
                    ExpiredTime = item["ExpiredTime"].ToString(),
                    StartTime = item["StartTime"].ToString()
                }).Where(item => (item.PermisionId > 0 && item.PermisionId == permCateId) || permCateId == 0));
            }

            return data;
        }

        private List<Dictionary<string, object>> NewGetUserDirPerm(int recursive, int userId, int folderId, string rootFolderName, List<Dictionary<string, object>> listUserDirPerm, List<PermCategory> permCateList)
        {
            // Counts this level; see _recursiveNum for how the increment pairs with the caller's
            // decrement.
            _recursiveNum++;
            List<IEDoc2Folder> parentFolderList;
            var token = WebsiteUtility.CurrentUserToken;
            // Child folders are listed for the identity of the current token holder, not for the
            // userId whose permissions are reported.
            var userIdentityId = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserIdentityId(token);
            var retVal = WebsiteUtility.Instance.DocumentManagement.GetChildFolderListByUserId(token, folderId, userIdentityId,
                out parentFolderList);
            if (retVal == 0)
            {
                foreach (var folder in parentFolderList)
                {
                    string folderNamePath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out folderNamePath);
                    // For the PublicRoot tree the first 10 characters, the length of "PublicRoot",
                    // are dropped and the company name put in front, so "PublicRoot\A\B" becomes
                    // company name plus "\A\B".
                    if (rootFolderName == "PublicRoot")
                    {
                        folderNamePath = WebsiteUtility.GetCompanyName() + folderNamePath.Remove(0, 10);
                    }
                    else
                    {
                        // For any other root the path is cut to start at the root folder's name
                        // and given a "..\" prefix; example "X\Root\A" with root "Root" becomes
                        // "..\Root\A".
                        folderNamePath = @"..\" + folderNamePath.Remove(0, folderNamePath.IndexOf(rootFolderName));
                    }
                    // Each child row uses the same category list passed down from
                    // GetUserFolderPermissions, so no extra category lookups happen during the
                    // walk.
                    var folderPermItem = GetFolderUserPermDir(WebsiteUtility.CurrentUserToken, userId, folder.FolderId, permCateList);
                    folderPermItem["folderNamePath"] = folderNamePath;
                    listUserDirPerm.Add(folderPermItem);
                    // Descends into this child before moving to the next sibling, giving
                    // depth-first order; the decrement afterwards restores the count for the
                    // remaining siblings.
                    if (recursive > _recursiveNum)
                    {
                        listUserDirPerm = NewGetUserDirPerm(recursive, userId, folder.FolderId, rootFolderName, listUserDirPerm, permCateList);
                        _recursiveNum--;
                    }
                }
            }

            return listUserDirPerm;
        }

        /// <summary>
        /// Builds one report row for a user on a folder: validity span, start and expiry dates,
        /// user name and the matched permission category.
        /// </summary>
        private Dictionary<string, object> GetFolderUserPermDir(string token, int userId, int folderId, List<PermCategory> permCateList)
        {
            var folderUserPermDir = new Dictionary<string, object>();
            int perm;
            int permFolders;
            int permFiles;
            int permFileVers;
            DateTime beginDate;
            DateTime endDate;
            // This overload also returns the begin and end dates of the user's permission on the
            // folder.
            WebsiteUtility.Instance.DocumentManagement.GetPermEntryInfoByUserId(token, folderId, userId, out perm,
                out permFolders, out permFiles, out permFileVers, out beginDate, out endDate);
            // The span end minus begin is rendered by the TimeSpan overload; a zero or negative
            // span yields the localized "no defined permission" text.
            folderUserPermDir["ValidTime"] = GetTimeStrByDateTimeObj((endDate - beginDate));
            // Both DateTime.MinValue and any time on DateTime.MaxValue's date count as no limit
            // and show as ""; other dates are formatted yyyy-MM-dd.
            if ((endDate == DateTime.MinValue.Date) || (endDate.Date == DateTime.MaxValue.Date))
            {
                folderUserPermDir["ExpiredTime"] = "";
            }
            else
            {
                folderUserPermDir["ExpiredTime"] = endDate.ToString("yyyy-MM-dd");
            }
            if ((beginDate == DateTime.MinValue.Date) || (beginDate.Date == DateTime.MaxValue.Date))
            {
                folderUserPermDir["StartTime"] = "";
            }
            else
            {
                folderUserPermDir["StartTime"] = beginDate.ToString("yyyy-MM-dd");
            }
            folderUserPermDir["UserName"] = GetUserName(userId);
            folderUserPermDir["UserId"] = userId;
            // Only bit 1 of each of the four masks is tested; if none has it, the row gets the
            // localized "no permission" label with CateId 1.
            if ((perm & 1) > 0 || (permFolders & 1) > 0 || (permFiles & 1) > 0 || (permFileVers & 1) > 0)
            {
                for (int i = 0; i < permCateList.Count; i++)
                {
                    //所拥有的权限是否能再权限分类中找到
                    if (permCateList[i].Perm == perm && permCateList[i].PermFolders == permFolders && permCateList[i].PermFiles == permFiles && permCateList[i].PermFileVers == permFileVers)
                    {
                        folderUserPermDir["permCateName"] = permCateList[i].Name;
                        folderUserPermDir["permCateSummary"] = permCateList[i].Summary;
                        folderUserPermDir["CateId"] = permCateList[i].CateId;
                        break;
                    }
                    else
                    {
                        // Reaching the last category without a match sets the localized Custom
                        // label with CateId 5; with an empty list the loop never runs and no
                        // category keys are set.
                        if (i == permCateList.Count - 1)
                        {
                            //没找到，则显示自定义
                            folderUserPermDir["permCateName"] = SR.GetString("Custom");
                            folderUserPermDir["permCateSummary"] = SR.GetString("Custom");
                            folderUserPermDir["CateId"] = 5;
                        }
                    }
                }
            }
            else
            {
                folderUserPermDir["permCateName"] = SR.GetString("RptUserPrem_NoPrem");
                folderUserPermDir["permCateSummary"] = SR.GetString("RptUserPrem_NoPrem");
                folderUserPermDir["CateId"] = 1;
            }

            return folderUserPermDir;
        }

        /// <summary>
        /// 获取文件夹的共通权限
        /// </summary>
        /// <param name="result"></param>
        public void GetPermList(Dictionary<string, object> result)
        {
            List<PermCategory> permCateList;
            var langCode = WebsiteUtility.CurUserLanguage;
            // Folder categories (argument 1) are fetched in the user's language and the service
            // status is returned under "nResult".
            var retVal = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, langCode, out permCateList);
            // A Custom entry with CateId 5 is appended so the client can offer it next to the
            // service's categories; that CateId matches the fallback used when building rows.
            permCateList.Add(new PermCategory { Name = SR.GetString("Custom"), CateId = 5 });
            result["permCategories"] = permCateList;
            result["nResult"] = retVal;
        }

        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <param name="nUserId"></param>
        /// <returns></returns>
        private string GetUserName(int nUserId)
        {
            // Zero or negative ids and ids with no basic info both produce an empty name.
            if (nUserId > 0)
            {
                var user = OrgServiceFactory.UserService.GetBasicInfo(nUserId);
                if (user != null)
                {
                    return user.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// 根据权限分类Id，获取权限名称
        /// </summary>
        /// <param name="CateId">权限分类Id</param>
        /// <returns>权限名称</returns>
        private string GetPermNameByPermCate(int CateId)
        {
            List<PermCategory> permCateList;
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out permCateList);
            // First throws InvalidOperationException when no folder category has the given id, so
            // CateId must be one the service returns.
            var thiscate = permCateList.First(x => x.CateId == CateId);
            return thiscate.Name;
        }

        /// <summary>
        /// 将DateTime对象转换为 天，时，分转换成字符串返回
        /// </summary>
        /// <param name="curDate"></param>
        /// <returns></returns>
        private string GetTimeStrByDateTimeObj(DateTime curDate)
        {
            // The DateTime's ticks are read as a duration from DateTime.MinValue; zero ticks
            // yields the "no defined permission" text, anything else is formatted like the
            // TimeSpan overload.
            TimeSpan timesp = new TimeSpan(curDate.Ticks);
            if (timesp == TimeSpan.Zero)
            {
                return SR.GetString("RptNoDefinPermission"); //"无定义权限";
            }
            return timesp.Days.ToString() + SR.GetString("TimeDay") + timesp.Hours.ToString() + SR.GetString("TimeHour") + timesp.Minutes.ToString() + SR.GetString("TimeMin") + timesp.Seconds.ToString() + SR.GetString("TimeSec");
        }

        /// <summary>
        /// 将TimeSpan对象转换为 天，时，分转换成字符串返回
        /// </summary>
        /// <param name="timesp"></param>
        /// <returns></returns>
        private string GetTimeStrByDateTimeObj(TimeSpan timesp)
        {
            // A zero or negative span yields the localized "no defined permission" text. Otherwise
            // days, hours, minutes and seconds are joined with localized unit words; example 1 day
            // 2 h 3 min 4 s gives "1" TimeDay "2" TimeHour "3" TimeMin "4" TimeSec. Days can
            // exceed 30, hours stay 0 to 23.
            if (timesp <= TimeSpan.Zero)
            {
                return SR.GetString("RptNoDefinPermission"); //"无定义权限";
            }
            return timesp.Days.ToString() + SR.GetString("TimeDay") + timesp.Hours.ToString() + SR.GetString("TimeHour") + timesp.Minutes.ToString() + SR.GetString("TimeMin") + timesp.Seconds.ToString() + SR.GetString("TimeSec");
        }

        /// <summary>
        /// 根据文件夹Id获取文件夹
        /// </summary>
        /// <param name="FolderId"></param>
        /// <returns></returns>
        private IEDoc2Folder GetFolderById(int FolderId)
        {
            IEDoc2Folder folder;
            // Looks the folder up with the current token and returns whatever the service placed
            // in the out value.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, FolderId, out folder);
            return folder;
        }

        /// <summary>
        /// 根据文件夹Id查询用户的文件夹权限
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="folderId"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        private Dictionary<string, object> GetAllFolderOfCurUserPermByTopFolder(int userId, int folderId, int recursive)
        {
            // Builds the report for one user from a top folder: one row for the folder itself,
            // then subfolder rows appended by the userId overload of GetUserDirPerm, returned
            // under "listUserDirPerm".
            var result = new Dictionary<string, object>();
            // Despite the name, this holds the current user's token and is passed wherever a token
            // is expected.
            var currentUserName = WebsiteUtility.CurrentUserToken;
            IEDoc2Folder thisFolder;
            var errorFolderIds = new List<int>();
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(currentUserName, folderId, out thisFolder);
            List<Dictionary<string, object>> listItems = new List<Dictionary<string, object>>();
            Dictionary<string, object> item = new Dictionary<string, object>();
            //获取完整路径名称
            string fileName;
            // The same relative-path rule as in GetUserFolderPermissions: text before the folder's
            // name becomes "..\", or the name becomes the company name when nothing precedes it.
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(thisFolder.FolderPath, out fileName);
            var tempfolder = fileName.Substring(0, fileName.IndexOf(thisFolder.FolderName));
            item["folderNamePath"] = tempfolder == "" ? fileName.Replace(thisFolder.FolderName, WebsiteUtility.GetCompanyName()) : fileName.Replace(tempfolder, "..\\");
            //用户权限信息
            int userPerm;
            int permFolders;
            int permFiles;
            int permFileVers;
            // This overload returns only the four masks, without begin and end dates.
            WebsiteUtility.Instance.DocumentManagement.GetPermEntryInfoByUserId(currentUserName, folderId, userId, out userPerm, out permFolders, out permFiles, out permFileVers);
            if ((userPerm & 1) > 0 || (permFolders & 1) > 0 || (permFiles & 1) > 0 || (permFileVers & 1) > 0)
            {
                try
                {
                    List<IDocPermissionEntry> dirPerms;
                    List<IDocPermissionEntry> files;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(
                        currentUserName, folderId, out dirPerms, out files);
                    // The first permission entry on this folder whose MemberId equals the user id
                    // supplies the dates, span and display name.
                    var userEntryPerm = dirPerms.FirstOrDefault(x => x.MemberId == userId);
                    if (userEntryPerm != null)
                    {
                        item["ValidTime"] = GetTimeStrByDateTimeObj(userEntryPerm.ExpiredTime - userEntryPerm.StartTime);
                        if ((userEntryPerm.ExpiredTime == DateTime.MinValue.Date) || (userEntryPerm.ExpiredTime.Date == DateTime.MaxValue.Date))
                        {
                            item["ExpiredTime"] = "";
                        }
                        else
                        {
                            item["ExpiredTime"] = userEntryPerm.ExpiredTime.ToString("yyyy-MM-dd");
                        }
                        if ((userEntryPerm.StartTime == DateTime.MinValue.Date) || (userEntryPerm.StartTime.Date == DateTime.MaxValue.Date))
                        {
                            item["StartTime"] = "";
                        }
                        else
                        {
                            item["StartTime"] = userEntryPerm.StartTime.ToString("yyyy-MM-dd");
                        }
                        item["UserName"] = userEntryPerm.MemberName;
                        item["UserId"] = userEntryPerm.MemberId;
                    }
                    else
                    {
                        item["UserName"] = GetUserName(userId);
                        item["UserId"] = userId;
                        item["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                        item["ExpiredTime"] = "";
                        item["StartTime"] = "";
                    }

                    List<PermCategory> permCateList;
                    //获取权限分类列表
                    if (WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(currentUserName, 1, WebsiteUtility.CurUserLanguage, out permCateList) == 0)//用户
                    {
                        if (permCateList != null)
                        {
                            for (int i = 0; i < permCateList.Count; i++)
                            {
                                //所拥有的权限是否能再权限分类中找到
                                if (permCateList[i].Perm == userPerm && permCateList[i].PermFolders == permFolders && permCateList[i].PermFiles == permFiles && permCateList[i].PermFileVers == permFileVers)
                                {
                                    item["permCateName"] = permCateList[i].Name;
                                    item["permCateSummary"] = permCateList[i].Summary;
                                    item["CateId"] = permCateList[i].CateId;
                                    break;
                                }
                                else
                                {
                                    if (i == permCateList.Count - 1)
                                    {
                                        //没找到，则显示自定义
                                        item["permCateName"] = SR.GetString("Custom");
                                        item["permCateSummary"] = SR.GetString("Custom");
                                        item["CateId"] = 5;
                                    }
                                }
                            }
                        }
                    }

                    listItems.Add(item);
                }
                catch (Exception)
                {
                    errorFolderIds.Add(thisFolder.FolderId);
                    throw;
                }
            }
            else
            {
                item["UserName"] = GetUserName(userId);
                item["UserId"] = userId;
                item["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                item["ExpiredTime"] = "";
                item["StartTime"] = "";
                item["permCateName"] = SR.GetString("RptUserPrem_NoPrem");
                item["permCateSummary"] = SR.GetString("RptUserPrem_NoPrem");
                item["CateId"] = 1;
                listItems.Add(item);
            }

            // Subfolder rows are appended after the top folder's row; depth counting continues
            // from the current _recursiveNum value.
            listItems = GetUserDirPerm(recursive, userId, folderId, thisFolder.FolderName, listItems);
            result["listUserDirPerm"] = listItems;
            result["result"] = 0;
            result["userId"] = userId;
            return result;
        }

        /// <summary>
        /// 根据文件夹父子关系获得大权限信息
        /// </summary>
        /// <param name="_folderId"></param>
        /// <param name="folderRecursive"></param>
        /// <returns></returns>
        private List<RptUserPermManagerGetCurFolderPermissionResultViewModel> GetAllFolderPermByTopFolder(int _folderId, int folderRecursive)
        {
            // Builds rows for every permission entry on a top folder, for all members rather than
            // one user, then appends rows for the entries on its subfolders.
            var listPerms = new List<RptUserPermManagerGetCurFolderPermissionResultViewModel>();
            var rootFolderId = _folderId;
            //循环迭代文件夹权限下所有的文件权限（子文件夹）
            var recursive = folderRecursive;
            IEDoc2Folder thisFolder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, rootFolderId, out thisFolder);
            List<IDocPermissionEntry> folderPerms;
            List<IDocPermissionEntry> files;
            var listItems = new List<Dictionary<string, object>>();
            WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(
                WebsiteUtility.CurrentUserToken, rootFolderId, out folderPerms, out files);
            foreach (var row in folderPerms)
            {
                //获取完整路径名称
                string fileName;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(thisFolder.FolderPath, out fileName);
                Dictionary<string, object> item = new Dictionary<string, object>();
                var tempfolder = fileName.Substring(0, fileName.IndexOf(thisFolder.FolderName));
                // Each entry's row shows the top folder's relative path, computed with the same
                // prefix rule as the other report methods.
                item["folderNamePath"] = tempfolder == "" ? fileName.Replace(thisFolder.FolderName, WebsiteUtility.GetCompanyName()) : fileName.Replace(tempfolder, "..\\");

                // Non-null entries supply dates, span, member name and member id; a null entry
                // gets empty dates and no name keys.
                if (row != null)
                {
                    item["ValidTime"] = GetTimeStrByDateTimeObj(row.ExpiredTime - row.StartTime);
                    if ((row.ExpiredTime == DateTime.MinValue.Date) || (row.ExpiredTime.Date == DateTime.MaxValue.Date))
                    {
                        item["ExpiredTime"] = "";
                    }
                    else
                    {
                        item["ExpiredTime"] = row.ExpiredTime.ToString("yyyy-MM-dd");
                    }
                    if ((row.StartTime == DateTime.MinValue.Date) || (row.StartTime.Date == DateTime.MaxValue.Date))
                    {
                        item["StartTime"] = "";
                    }
                    else
                    {
                        item["StartTime"] = row.StartTime.ToString("yyyy-MM-dd");
                    }
                    item["UserName"] = row.MemberName;
                    item["UserId"] = row.MemberId;
                }
                else
                {
                    item["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                    item["ExpiredTime"] = "";
                    item["StartTime"] = "";
                }
                List<PermCategory> permCateList;
                var currentUserName = WebsiteUtility.CurrentUserToken;
                //获取权限分类列表
                if (WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(currentUserName, 1, WebsiteUtility.CurUserLanguage, out permCateList) == 0)//用户
                {
                    if (permCateList != null)
                    {
                        for (int i = 0; i < permCateList.Count; i++)
                        {
                            //所拥有的权限是否能再权限分类中找到
                            if (permCateList[i].CateId == row.PermCateId)
                            {
                                item["permCateName"] = permCateList[i].Name;
                                item["permCateSummary"] = permCateList[i].Summary;
                                item["CateId"] = permCateList[i].CateId;
                                break;
                            }
                            else
                            {
                                if (i == permCateList.Count - 1)
                                {
                                    //没找到，则显示自定义
                                    item["permCateName"] = SR.GetString("Custom");
                                    item["permCateSummary"] = SR.GetString("Custom");
                                    item["CateId"] = 5;
                                }
                            }
                        }
                    }
                }
                listItems.Add(item);
            }
            // The depth counter is reset before the walk so recursive counts levels below this top
            // folder.
            _recursiveNum = 0;
            listItems = GetUserDirPerm(recursive, rootFolderId, thisFolder.FolderName, listItems);

            listPerms.AddRange(listItems.Select(item => new RptUserPermManagerGetCurFolderPermissionResultViewModel
            {
                DirPath = item["folderNamePath"] as string,
                PermisionName = item["permCateName"] as string,
                PermisionId = (int)item["CateId"],
                UserName = item.ContainsKey("UserName") ? item["UserName"] as string : "",
                ValidTime = (string)item["ValidTime"],
                ExpiredTime = item["ExpiredTime"].ToString(),
                StartTime = item["StartTime"].ToString()
            }));

            return listPerms;
        }

        /// <summary>
        /// 获取文件夹下的用户权限
        /// </summary>
        /// <param name="recursive">递归次数</param>
        /// <param name="folderId">文件夹Id</param>
        /// <param name="listUserDirPerm">权限列表</param>
        /// <returns>文件夹下的用户权限</returns>
        private List<Dictionary<string, object>> GetUserDirPerm(int recursive, int userId, int folderId, string rootFolderName, List<Dictionary<string, object>> listUserDirPerm)
        {
            // Per-user subfolder walk: one row per visible child folder showing the user's entry
            // dates and a mask-matched category, descending depth-first.
            ++_recursiveNum;
            List<IEDoc2Folder> parentFolderList;
            var currentUserName = WebsiteUtility.CurrentUserToken;
            var userIdentityId = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserIdentityId(currentUserName);
            // Children are listed for the identity of the current token holder, as in
            // NewGetUserDirPerm.
            int retVal = WebsiteUtility.Instance.DocumentManagement.GetChildFolderListByUserId(currentUserName, folderId, userIdentityId, out parentFolderList);
            List<int> errorFolderIds = new List<int> { };
            if (retVal == 0)
            {
                foreach (var _folder in parentFolderList)
                {
                    Dictionary<string, object> item = new Dictionary<string, object>();
                    //根据文件夹的ID获得该文件及相应的所属的子文件夹
                    string folderNamePath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(_folder.FolderPath, out folderNamePath);
                    // Same path rendering as NewGetUserDirPerm: strip the 10-character PublicRoot
                    // prefix and add the company name, or cut at the root name and prefix "..\".
                    if (rootFolderName == "PublicRoot")
                    {
                        folderNamePath = WebsiteUtility.GetCompanyName() + folderNamePath.Remove(0, 10);
                    }
                    else
                    {
                        folderNamePath = @"..\" + folderNamePath.Remove(0, folderNamePath.IndexOf(rootFolderName));
                    }
                    item["folderNamePath"] = folderNamePath;
                    int userPerm = 0;
                    int permFolders = 0;
                    int permFiles = 0;
                    int permFileVers = 0;
                    WebsiteUtility.Instance.DocumentManagement.GetPermEntryInfoByUserId(WebsiteUtility.CurrentUserToken, folderId, userId, out userPerm, out permFolders, out permFiles, out permFileVers);

                    List<IDocPermissionEntry> folderPerms;
                    List<IDocPermissionEntry> files;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(
                        WebsiteUtility.CurrentUserToken, _folder.FolderId, out folderPerms, out files);

                    // The user's own permission entry on the child folder, if any, supplies dates,
                    // span and display name.
                    Func<IDocPermissionEntry,bool> func = (x => x.MemberId == userId);
                    var row = folderPerms.FirstOrDefault(func);

                    if (row != null)
                    {
                        item["ValidTime"] = GetTimeStrByDateTimeObj(row.ExpiredTime - row.StartTime);
                        if ((row.ExpiredTime == DateTime.MinValue.Date) || (row.ExpiredTime.Date == DateTime.MaxValue.Date))
                        {
                            item["ExpiredTime"] = "";
                        }
                        else
                        {
                            item["ExpiredTime"] = row.ExpiredTime.ToString("yyyy-MM-dd");
                        }
                        if ((row.StartTime == DateTime.MinValue.Date) || (row.StartTime.Date == DateTime.MaxValue.Date))
                        {
                            item["StartTime"] = "";
                        }
                        else
                        {
                            item["StartTime"] = row.StartTime.ToString("yyyy-MM-dd");
                        }
                        item["UserName"] = row.MemberName;
                        item["UserId"] = row.MemberId;
                    }
                    else
                    {
                        item["UserName"] = GetUserName(userId);
                        item["UserId"] = userId;
                        item["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                        item["ExpiredTime"] = "";
                        item["StartTime"] = "";
                    }
                    List<PermCategory> permCateList;
                    //获取权限分类列表
                    if (WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out permCateList) == 0)//用户
                    {
                        if (permCateList != null)
                        {
                            for (int i = 0; i < permCateList.Count; i++)
                            {
                                //所拥有的权限是否能再权限分类中找到
                                if (permCateList[i].Perm == userPerm && permCateList[i].PermFolders == permFolders && permCateList[i].PermFiles == permFiles && permCateList[i].PermFileVers == permFileVers)
                                {
                                    item["permCateName"] = permCateList[i].Name;
                                    item["permCateSummary"] = permCateList[i].Summary;
                                    item["CateId"] = permCateList[i].CateId;
                                    break;
                                }
                                else
                                {
                                    if (i == permCateList.Count - 1)
                                    {
                                        //没找到，则显示自定义
                                        item["permCateName"] = SR.GetString("Custom");
                                        item["permCateSummary"] = SR.GetString("Custom");
                                        item["CateId"] = 5;
                                    }
                                }
                            }
                        }
                    }
                    listUserDirPerm.Add(item);
                    // Depth check as in NewGetUserDirPerm; each descent is paired with a decrement
                    // once it returns.
                    if (recursive > _recursiveNum)
                    {
                        listUserDirPerm = GetUserDirPerm(recursive, userId, _folder.FolderId, rootFolderName, listUserDirPerm);
                        _recursiveNum--;
                    }
                }
            }
            return listUserDirPerm;
        }

        /// <summary>
        /// 获取文件夹下的用户权限
        /// </summary>
        /// <param name="recursive">递归次数</param>
        /// <param name="folderId">文件夹Id</param>
        /// <param name="listUserDirPerm">权限列表</param>
        /// <returns>文件夹下的用户权限</returns>
        private List<Dictionary<string, object>> GetUserDirPerm(int recursive, int folderId, string rootFolderName, List<Dictionary<string, object>> listUserDirPerm)
        {
            // All-member subfolder walk: for each child folder, one row per permission entry with
            // its category matched by PermCateId, then descent while under the depth limit.
            ++_recursiveNum;
            List<IEDoc2Folder> childFolderList;
            // Children are listed with the token only, without a per-user filter.
            int retVal = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out childFolderList);
            List<RptupmFolderEntity> parentFolderList = new List<RptupmFolderEntity>();
            // Each child is wrapped in an RptupmFolderEntity, whose FolderNamePath supplies the
            // text used for the relative path below.
            foreach (var data in childFolderList)
            {
                parentFolderList.Add(new RptupmFolderEntity().InitFolder(data));
            }

            if (retVal == 0)
            {
                foreach (var folder in parentFolderList)
                {
                    var row = GetFolderById(folder.FolderId);
                    List<IDocPermissionEntry> folderPerms;
                    List<IDocPermissionEntry> files;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(
                        WebsiteUtility.CurrentUserToken, folder.FolderId, out folderPerms, out files);
                    foreach (var item in folderPerms)
                    {
                        Dictionary<string, object> item2 = new Dictionary<string, object>();
                        // Text before the root name becomes "..\"; when the path starts with the
                        // root name, the name is replaced by the company name.
                        var tempfolder = folder.FolderNamePath.Substring(0, folder.FolderNamePath.IndexOf(rootFolderName));
                        item2["folderNamePath"] = tempfolder == "" ? folder.FolderNamePath.Replace(rootFolderName, WebsiteUtility.GetCompanyName()) : folder.FolderNamePath.Replace(tempfolder, "..\\");
                        if (item != null)
                        {
                            item2["ValidTime"] = GetTimeStrByDateTimeObj(item.ExpiredTime - item.StartTime);
                            if ((item.ExpiredTime == DateTime.MinValue.Date) || (item.ExpiredTime.Date == DateTime.MaxValue.Date))
                            {
                                item2["ExpiredTime"] = "";
                            }
                            else
                            {
                                item2["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                            }
                            if ((item.StartTime == DateTime.MinValue.Date) || (item.StartTime.Date == DateTime.MaxValue.Date))
                            {
                                item2["StartTime"] = "";
                            }
                            else
                            {
                                item2["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                            }
                            item2["UserName"] = item.MemberName;
                            item2["UserId"] = item.MemberId;
                        }
                        else
                        {
                            item2["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                            item2["ExpiredTime"] = "";
                            item2["StartTime"] = "";
                        }
                        List<PermCategory> permCateList;
                        // retVal is reused for the category lookup; the loop over child folders
                        // was already entered on the earlier status, so this only controls whether
                        // the row gets category keys.
                        retVal = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out permCateList);
                        if (retVal == 0)//用户
                        {
                            if (permCateList != null)
                            {
                                for (int i = 0; i < permCateList.Count; i++)
                                {
                                    //所拥有的权限是否能再权限分类中找到
                                    if (permCateList[i].CateId == item.PermCateId)
                                    {
                                        item2["permCateName"] = permCateList[i].Name;
                                        item2["permCateSummary"] = permCateList[i].Summary;
                                        item2["CateId"] = permCateList[i].CateId;
                                        break;
                                    }
                                    else
                                    {
                                        if (i == permCateList.Count - 1)
                                        {
                                            //没找到，则显示自定义
                                            item2["permCateName"] = SR.GetString("Custom");
                                            item2["permCateSummary"] = SR.GetString("Custom");
                                            item2["CateId"] = 5;
                                        }
                                    }
                                }
                            }
                        }
                        listUserDirPerm.Add(item2);
                    }

                    // Descent happens after all entries of this child are added, so a folder's
                    // rows come before its subfolders' rows.
                    if (recursive > _recursiveNum)
                    {
                        listUserDirPerm = GetUserDirPerm(recursive, folder.FolderId, rootFolderName, listUserDirPerm);
                        _recursiveNum--;
                    }
                }
            }
            return listUserDirPerm;
        }

        /// <summary>
        /// 循环回调迭代文件夹下的子文件夹,构建文件夹数列集合
        /// </summary>
        /// <param name="recursive"></param>
        /// <param name="folderId"></param>
        /// <param name="folderEntryList"></param>
        /// <param name="TopFolderName"></param>
        /// <returns></returns>
        private List<RptupmFolderEntity> GetFolderDir(int recursive, int folderId, List<RptupmFolderEntity> folderEntryList, string TopFolderName)
        {
            // Builds a flat list of folder entities with rewritten relative paths, level by level
            // within each folder, descending while under the depth limit.
            ++_recursiveNum;
            List<IEDoc2Folder> childFolderList;
            WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out childFolderList);
            List<RptupmFolderEntity> parentFolderList = new List<RptupmFolderEntity>();
            foreach (var data in childFolderList)
            {
                parentFolderList.Add(new RptupmFolderEntity().InitFolder(data));
            }
            foreach (var folder in parentFolderList)
            {
                // An empty TopFolderName is taken from the first child's parent name and then kept
                // for the siblings and for nested calls.
                TopFolderName = TopFolderName == "" ? folder.ParentFolderName : TopFolderName;
                var tempfolder = folder.FolderNamePath.Substring(0, folder.FolderNamePath.IndexOf(TopFolderName));
                // Example: "Root\Top\A" with TopFolderName "Top" has prefix "Root\", which becomes
                // "..\" giving "..\Top\A"; with no prefix the top name itself is replaced by
                // "..\".
                folder.FolderNamePath = tempfolder == "" ? folder.FolderNamePath.Replace(TopFolderName, @"..\") : folder.FolderNamePath.Replace(tempfolder, @"..\");
                folderEntryList.Add(folder);
            }
            // All children of this folder are added in the first loop before any descent, so the
            // list is breadth-first inside one folder and depth-first across folders.
            foreach (var folder in parentFolderList)
            {
                if (recursive > _recursiveNum)
                {
                    folderEntryList = GetFolderDir(recursive, folder.FolderId, folderEntryList, TopFolderName);
                    _recursiveNum--;
                }
            }
            return folderEntryList;
        }

        /// <summary>
        /// 获取指定目录所有文件夹权限
        /// </summary>
        /// <param name="result"></param>
        public void GetAllFolderPermissionList(Dictionary<string, object> result)
        {
            //获得所有的权限文件夹
            var thisFolderId = Convert.ToInt32(PageHelper.GetFormValue("folderId", 1).ToString());
            // Defaults when absent: folderId 1, recursive 1, permCateId and userId -1, pageNum 1,
            // pageSize 10000, no sort, sortDesc false.
            var recursive = Convert.ToInt32(PageHelper.GetFormValue("recursive", 1).ToString());
            var permCateId = Convert.ToInt32(PageHelper.GetFormValue("permCateId", -1).ToString());
            var userId = Convert.ToInt32(PageHelper.GetFormValue("userId", -1).ToString());
            var pageNum = Convert.ToInt32(PageHelper.GetFormValue("pageNum", "1"));
            var pageSize = Convert.ToInt32(PageHelper.GetFormValue("pageSize", "10000"));
            var sortFolde = Convert.ToString(PageHelper.GetFormValue("sortFolde", ""));
            var sortDesc = Convert.ToBoolean(PageHelper.GetFormValue("sortDesc", false));
            int toolCounet = 0;

            var currentUserName = WebsiteUtility.CurrentUserToken;
            var service = WebsiteUtility.Instance.DocumentManagement;
            IEDoc2Folder thisfolder;
            service.GetFolderById(currentUserName, thisFolderId, out thisfolder);
            var listPerm = new List<Dictionary<string, object>>();
            var totalpermforedit = new List<Dictionary<string, object>>();
            int topfolderId;
            service.GetTopPublicFolderId(currentUserName, out topfolderId);
            var folderids = "";
            // Fills folderids by ref with the descendant folders of thisFolderId down to recursive
            // levels, in the string form GetAllPermissionEntryListRecord expects.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderOperationManager.GetFolderChildrenByDepth(thisFolderId, recursive, ref folderids);
            // Page numbers below 1 are raised to 1 before the service call.
            if (pageNum < 1)
                pageNum = 1;
            List<MelvoZa.PermCtrl.DocPerm.DocPermissionEntry> dirPerms;
            // The service applies the paging and filters and returns the total count through
            // toolCounet, which is sent back unchanged.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderOperationManager.GetAllPermissionEntryListRecord(sortFolde,pageNum, pageSize, thisFolderId, folderids, userId, permCateId, ref toolCounet, out dirPerms);

            // userId -1 keeps user entries for every member; a specific id keeps only that user's
            // entries and group entries whose members include that user.
            AddPermissionEntriesToDictionaryList(thisfolder, topfolderId, userId, false, dirPerms, listPerm);
            // permCateId -1 keeps every row. A non-negative value keeps rows whose permCateId
            // equals it; 0 also keeps rows whose permCateName equals the literal "自定义".
            if (permCateId >= 0)
            {
                foreach (var item in listPerm)
                {
                    if (Convert.ToInt32(item["permCateId"]) == permCateId)
                    {
                        totalpermforedit.Add(item);
                    }
                    else if (permCateId == 0 && item["permCateName"].ToString() == "自定义")
                    {
                        totalpermforedit.Add(item);
                    }
                }
            }
            else
            {
                totalpermforedit.AddRange(listPerm);
            }
            // Sorting uses the value stored under the sortFolde key, so that key must exist in
            // every row; sortDesc true applies OrderBy and false OrderByDescending.
            if (!string.IsNullOrEmpty(sortFolde))
            {
                if (sortDesc == true)
                {
                    totalpermforedit = totalpermforedit.OrderBy(a => a[sortFolde]).ToList();
                }
                else
                {
                    totalpermforedit = totalpermforedit.OrderByDescending(a => a[sortFolde]).ToList();
                }
            }

            result["folderPermList"] = totalpermforedit;
            result["toolCounet"] = toolCounet;
        }

        //单引号被自动转译的问题，导致反序列化时报错，特此重写ToMap函数
        public static Dictionary<String, Object> ToMap(Object o)
        {
            // Copies each public instance property with a public getter into a dictionary keyed by
            // property name, using reflection instead of a serializer so string values are passed
            // on unchanged.
            Dictionary<String, Object> ret = new Dictionary<String, Object>();
            var ifDesc = o.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

            //方法成员
            foreach (var pi in ifDesc)
            {
                var getter = pi.GetGetMethod();
                // Properties without a public getter are skipped; values are read with Invoke and
                // no arguments.
                if (getter != null && getter.IsPublic)
                {
                    ret.Add(pi.Name, getter.Invoke(o, null));
                }
            }
            return ret;
        }

        /// <summary>
        /// 某个选定用户的文件夹权限
        /// </summary>
        /// <param name="result"></param>
        protected void GetSelectUserFolderPermissionList(Dictionary<string, object> result)
        {
            var currentUserName = WebsiteUtility.CurrentUserToken;
            var thisFolderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            var thisUserId = Convert.ToInt32(Context.Request.Form["userId"]);
            var recursive = Convert.ToInt32(Context.Request.Form["recursive"]);
            var service = WebsiteUtility.Instance.DocumentManagement;
            IEDoc2Folder retfolder;
            int permCateType = -1;
            Dictionary<string, object> item;
            List<PermCategory> permListObject;
            var result1 = new List<Dictionary<string, object>>();
            var listUserFolderPerm = new List<Dictionary<string, object>>();
            var retVal = service.GetFolderById(currentUserName, thisFolderId, out retfolder);

            // The selected folder is listed first; GetChildFodlers adds recursive - 1 further
            // levels. Example recursive 1 gives only the folder, 2 adds its direct children.
            List<IEDoc2Folder> dirPerms = new List<IEDoc2Folder> { retfolder };
            GetChildFodlers(thisFolderId, recursive - 1, 0, ref dirPerms);
            int TopFolderId = 1;
            service.GetTopPublicFolderId(currentUserName, out TopFolderId);
            service.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out permListObject);
            foreach (var fp in dirPerms)
            {
                item = new Dictionary<string, object>();
                int userPerm;
                int permFolders;
                int permFiles;
                int permFileVers;
                service.GetPermEntryInfoByUserId(currentUserName, fp.FolderId, thisUserId, out userPerm, out permFolders, out permFiles, out permFileVers);
                // The user's category is the first whose four masks all equal the user's masks, or
                // -1 when none matches or no list was returned.
                var userCate = permListObject == null ? null : permListObject.FirstOrDefault(x => x.Perm == userPerm && x.PermFolders == permFolders && x.PermFiles == permFiles && x.PermFileVers == permFileVers);
                permCateType = userCate != null ? userCate.CateId : -1;
                if (permListObject != null)
                {
                    for (int i = 0; i < permListObject.Count; i++)
                    {
                        //找到共通权限
                        if (permListObject[i].CateId == permCateType)
                        {
                            item["permCateName"] = permListObject[i].Name;
                            item["permCateSummary"] = permListObject[i].Summary;
                            item["CateId"] = permListObject[i].CateId;
                            break;
                        }
                        else
                        {
                            // An unmatched folder gets the Custom label with CateId 0 here, unlike
                            // the CateId 5 used by the other row builders.
                            if (i == permListObject.Count - 1)
                            {
                                //没找到，则显示自定义
                                item["permCateName"] = SR.GetString("Custom");
                                item["permCateSummary"] = SR.GetString("Custom");
                                item["CateId"] = 0;
                            }
                        }
                    }
                }
                // Paths are rendered relative to the selected folder, with the public top folder's
                // name handled by ReplacetopFolderName.
                string folderPathName = GetPathFolderNameByFolder(fp, retfolder, TopFolderId);
                item["folderPathName"] = folderPathName;
                item["permCateId"] = permCateType;
                item["expiredTime"] = "";
                listUserFolderPerm.Add(item);
            }

            //无权限分类
            var permC = Convert.ToInt32(Context.Request.Form["permCateId"]);
            if (permC >= 0)
            {
                foreach (var item2 in listUserFolderPerm)
                {
                    if (Convert.ToInt32(item2["permCateId"]) == permC)
                    {
                        result1.Add(item2);
                    }
                }
            }
            else
            {
                result1.AddRange(listUserFolderPerm);
            }

            //翻页
            var toolCount = result1.Count;
            // Paging skips (pageNum - 1) * pageSize rows; example pageNum 2 with pageSize 20 skips
            // 20 and takes 20. Skip treats a negative count as 0.
            int pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            string sortFolde = Convert.ToString((string)Context.Request.Form["sortFolde"]);
            bool sortDesc = Convert.ToBoolean((string)Context.Request.Form["sortDesc"]);
            sortFolde = sortFolde == "" ? "folderPathName" : sortFolde;
            // Sorting and paging run only for the four known sort keys and only when the filtered
            // list is non-empty; any other sortFolde returns the whole filtered list unsorted.
            if (pageNum >= 0 && pageSize >= 0 && toolCount > 0)
            {
                if (sortFolde == "folderPathName")
                {
                    result1 = sortDesc == true ? result1.OrderBy(x => x["folderPathName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : result1.OrderByDescending(x => x["folderPathName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                }
                else if (sortFolde == "memberName")
                {
                    result1 = sortDesc == true ? result1.OrderBy(x => x["memberName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : result1.OrderByDescending(x => x["memberName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                }
                else if (sortFolde == "permCateName")
                {
                    result1 = sortDesc == true ? result1.OrderBy(x => x["permCateName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : result1.OrderByDescending(x => x["permCateName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                }
                else if (sortFolde == "expiredTime")
                {
                    result1 = sortDesc == true ? result1.OrderBy(x => x["expiredTime"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : result1.OrderByDescending(x => x["expiredTime"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                }
            }
            result["folderPermList"] = result1;
            result["toolCounet"] = toolCount;
        }

        /// <summary>
        /// 获取指定目录所有文件权限
        /// </summary>
        /// <param name="result"></param>
        public void GetAllFilePermissionList(Dictionary<string, object> result)
        {
            var thisFolderId = Convert.ToInt32(PageHelper.GetFormValue("folderId", 1).ToString());
            // Defaults when absent: folderId 1, recursive 1, permCateId -1, userId 1, pageNum 1,
            // pageSize 99999, sort key folderPathName, sortDesc false.
            var recursive = Convert.ToInt32(PageHelper.GetFormValue("recursive", 1).ToString());
            var permCateId = Convert.ToInt32(PageHelper.GetFormValue("permCateId", -1).ToString());
            var userId = Convert.ToInt32(PageHelper.GetFormValue("userId", 1).ToString());
            var pageNum = Convert.ToInt32(PageHelper.GetFormValue("pageNum", 1));
            var pageSize = Convert.ToInt32(PageHelper.GetFormValue("pageSize", 99999));
            var sortFolde = Convert.ToString(PageHelper.GetFormValue("sortFolde", "folderPathName"));
            var sortDesc = Convert.ToBoolean(PageHelper.GetFormValue("sortDesc", false));
            int toolCounet = 0;

            var currentUserName = WebsiteUtility.CurrentUserToken; //当前用户
            var service = WebsiteUtility.Instance.DocumentManagement;
            IEDoc2Folder thisfolder; //目录
            service.GetFolderById(currentUserName, thisFolderId, out thisfolder);
            var listPerm = new List<Dictionary<string, object>>();
            var totalper = new List<Dictionary<string, object>>();
            int topfolderId;
            service.GetTopPublicFolderId(currentUserName, out topfolderId);
            var folderids = "";
            Dictionary<string, object> folders = new Dictionary<string, object>();
            // Fills folderids and folders by ref with the folders, down to recursive levels, whose
            // files are reported.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FileOperationCountManager.GetFilesByFolderId(thisFolderId, recursive, ref folderids, ref folders);
            List<MelvoZa.PermCtrl.DocPerm.DocPermissionEntry> files;
            // The file variant of the paged query also receives sortDesc and the folders
            // dictionary; toolCounet carries the service's total.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FileOperationCountManager.GetAllPermissionEntryListRecord(sortFolde, sortDesc, pageNum, pageSize, thisFolderId, folderids, folders, userId, permCateId, ref toolCounet, out files);
            // IsFile true makes each row's path end in "\" plus the file name and uses the file
            // category list.
            AddPermissionEntriesToDictionaryList(thisfolder, topfolderId, userId, true, files, listPerm);
            // Same category filter as the folder list: exact permCateId, with 0 also keeping rows
            // labelled "自定义".
            if (permCateId >= 0)
            {
                foreach (var item in listPerm)
                {
                    if (Convert.ToInt32(item["permCateId"]) == permCateId)
                    {
                        totalper.Add(item);
                    }
                    else if (permCateId == 0 && item["permCateName"].ToString() == "自定义")
                    {
                        totalper.Add(item);
                    }
                }
            }
            else
            {
                totalper.AddRange(listPerm);
            }
            if (!string.IsNullOrEmpty(sortFolde))
            {
                if (sortDesc == true)
                {
                    totalper = totalper.OrderBy(a => a[sortFolde]).ToList();
                }
                else
                {
                    totalper = totalper.OrderByDescending(a => a[sortFolde]).ToList();
                }
            }
            result["toolCounet"] = toolCounet;
            result["filepermissions"] = totalper;
        }

        /// <summary>
        /// 某个选定用户的文件权限
        /// </summary>
        /// <param name="result"></param>
        protected void GetSelectUserFilePermissionList(Dictionary<string, object> result)
        {
            var currentUserName = WebsiteUtility.CurrentUserToken;
            // An empty folderId selects the top public folder; any other value must parse as an
            // integer.
            var fileFolderId = (string)Context.Request.Form["folderId"];
            var fileUserId = Convert.ToInt32((string)Context.Request.Form["userId"]);
            var confueFolderId = Convert.ToInt32((string)Context.Request.Form["recursive"]);
            IEDoc2Folder thisFolder;
            var serviceManager = WebsiteUtility.Instance.DocumentManagement;


            var listPermItem = new List<Dictionary<string, object>>();
            var listPermItem2 = new List<Dictionary<string, object>>();

            var allFiles = new List<IEDoc2File>();
            var folderId = 1;
            if (fileFolderId == "")
            {
                serviceManager.GetTopPublicFolderId(currentUserName, out folderId);
            }
            else
            {
                folderId = Convert.ToInt32(fileFolderId);
            }
            List<PermCategory> permListObject;
            // File categories are fetched with 2 and used to label each file's category id.
            serviceManager.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 2, WebsiteUtility.CurUserLanguage, out permListObject);
            serviceManager.GetFolderById(currentUserName, folderId, out thisFolder);
            var parentFolders = new List<IEDoc2Folder> { thisFolder };
            // The starting folder plus recursive - 1 levels of subfolders; files are then taken
            // only from directly inside each of those folders.
            GetChildFodlers(folderId, confueFolderId - 1, 0, ref parentFolders);
            foreach (var folder in parentFolders)
            {
                GetChildFiles(folder.FolderId, ref allFiles);
            }

            int selectUserPerm = -1;
            int TopFolderId;
            //目录
            serviceManager.GetTopPublicFolderId(currentUserName, out TopFolderId);
            foreach (var row in allFiles)
            {
                var item = new Dictionary<string, object>();
                var parentFolder = WebsiteUtility.Instance.EDoc2FileManagement.GetParentFolder(row.ParentFolderId);

                // Each file's path is its parent folder's rendered path plus "\" and the file
                // name.
                string folderNamePath = GetPathFolderNameByFolder(parentFolder, thisFolder, TopFolderId);
                folderNamePath = folderNamePath + "\\" + row.FileName;
                // The service writes the user's category id for the file into selectUserPerm; only
                // files with a value of 0 or more get a row.
                serviceManager.GetFileUserPermission(fileUserId,row.FileId,ref selectUserPerm);
                if (selectUserPerm >= 0)
                {
                    if (permListObject != null)
                    {
                        // The category id is matched against the file categories; an id not in the
                        // list gives Custom with CateId 5.
                        for (int i = 0; i < permListObject.Count; i++)
                        {
                            //所拥有的权限是否能再权限分类中找到
                            if (permListObject[i].CateId == selectUserPerm)
                            {
                                item["permCateName"] = permListObject[i].Name;
                                item["permCateSummary"] = permListObject[i].Summary;
                                item["CateId"] = permListObject[i].CateId;
                                break;
                            }
                            else
                            {
                                if (i == permListObject.Count - 1)
                                {
                                    //没找到，则显示自定义
                                    item["permCateName"] = SR.GetString("Custom");
                                    item["permCateSummary"] = SR.GetString("Custom");
                                    item["CateId"] = 5;
                                }
                            }
                        }
                    }
                    // permCateId holds the raw category id, which the filter below compares
                    // against.
                    item["permCateId"] = selectUserPerm;
                    item["folderPathName"] = folderNamePath;
                    item["expiredTime"] = "";
                    listPermItem.Add(item);
                }
            }
            //共通权限
            var permC = Convert.ToInt32((string)Context.Request.Form["permCateId"]);
            // -1 keeps every row; 0 also keeps rows whose permCateName equals the literal "自定义".
            if (permC >= 0)
            {
                foreach (var item2 in listPermItem)
                {
                    if (Convert.ToInt32(item2["permCateId"]) == permC)
                    {
                        listPermItem2.Add(item2);
                    }
                    else if (permC == 0 && item2["permCateName"].ToString() == "自定义")
                    {
                        listPermItem2.Add(item2);
                    }
                }
            }
            else
            {
                listPermItem2.AddRange(listPermItem);
            }

            //翻页
            var toolCount = listPermItem2.Count;
            int pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            string sortFolde = Convert.ToString((string)Context.Request.Form["sortFolde"]);
            bool sortDesc = Convert.ToBoolean((string)Context.Request.Form["sortDesc"]);
            sortFolde = sortFolde == "" ? "folderPathName" : sortFolde;
            // Paging and sorting follow the same rules as GetSelectUserFolderPermissionList: known
            // keys only, non-empty list, skip (pageNum - 1) * pageSize.
            if (pageNum >= 0 && pageSize >= 0 && toolCount > 0)
            {
                if (sortFolde == "folderPathName")
                {
                    if (sortDesc == true)
                    {
                        listPermItem2 = listPermItem2.OrderBy(x => x["folderPathName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else
                    {
                        listPermItem2 = listPermItem2.OrderByDescending(x => x["folderPathName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                }
                else if (sortFolde == "memberName")
                {
                    if (sortDesc == true)
                    {
                        listPermItem2 = listPermItem2.OrderBy(x => x["memberName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else
                    {
                        listPermItem2 = listPermItem2.OrderByDescending(x => x["memberName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                }
                else if (sortFolde == "permCateName")
                {
                    if (sortDesc == true)
                    {
                        listPermItem2 = listPermItem2.OrderBy(x => x["permCateName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else
                    {
                        listPermItem2 = listPermItem2.OrderByDescending(x => x["permCateName"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                }
                else if (sortFolde == "expiredTime")
                {
                    if (sortDesc == true)
                    {
                        listPermItem2 = listPermItem2.OrderBy(x => x["expiredTime"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else
                    {
                        listPermItem2 = listPermItem2.OrderByDescending(x => x["expiredTime"]).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();                  
                    }
                }
            }
            result["toolCounet"] = toolCount;
            result["filepermissions"] = listPermItem2;
        }

        /// <summary>
        /// Adds descendants of folderId to folders, stopping once curLevel reaches maxLevel.
        /// Example maxLevel 2 adds children and grandchildren; 0 or less adds nothing. Each
        /// folder's children are added before its subfolders are visited.
        /// </summary>
        private void GetChildFodlers(int folderId, int maxLevel, int curLevel, ref List<IEDoc2Folder> folders)
        {
            if (curLevel >= maxLevel) return;
            curLevel++;
            List<IEDoc2Folder> childFolders;
            WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out childFolders);
            // A null or empty child list ends this branch without changing the list.
            if (childFolders == null || childFolders.Count == 0) return;
            folders.AddRange(childFolders);
            foreach (var folder in childFolders)
            {
                GetChildFodlers(folder.FolderId, maxLevel, curLevel, ref folders);
            }
        }

        /// <summary>
        /// Adds only the files directly in folderId, with no descent into subfolders; a null or
        /// empty result leaves the list unchanged.
        /// </summary>
        private void GetChildFiles(int folderId, ref List<IEDoc2File> files)
        {
            List<IEDoc2File> childFiles;
            WebsiteUtility.Instance.DocumentManagement.GetChildFileList(WebsiteUtility.CurrentUserToken, folderId, out childFiles);
            if (childFiles == null || childFiles.Count == 0) return;
            files.AddRange(childFiles);
        }

        /// <summary>
        /// 文件夹路径总览
        /// </summary>
        /// <param name="name">目录名称</param>
        /// <param name="userId">用户id</param>
        /// <param name="entries">权限列表</param>
        /// <param name="IsFile">是不是文件</param>
        /// <param name="list">字典列表</param>
        private void AddPermissionEntriesToDictionaryList(string name, int FolderId,int userId, bool IsFile, List<IDocPermissionEntry> entries, List<Dictionary<string, object>> list)
        {
            // Entries in Deleted state are dropped before any row is built.
            entries = entries.Where(w => w.State != DocPermissionState.Deleted).ToList();
            foreach (var entry in entries)
            {
                var item = new Dictionary<string, object>();
                //如果权限类型是用户
                if (1 == entry.MemberType)
                {
                    // User entries are skipped unless they belong to the filter user, or userId is
                    // -1 meaning no filter.
                    if (entry.MemberId != userId && userId != -1)
                        continue;
                    var usernames = new List<userName>();
                    var dict = new Dictionary<string, object>();
                    var u = new userName();
                    u.name = entry.MemberName;
                    usernames.Add(u);
                    dict.Add("userName", usernames);
                    item["userName"] = dict;
                }
                else if (!IsFile)
                {
                    var userNameDict = new Dictionary<string, object>();
                    // For folders, non-user entries are expanded to their members; the entry is
                    // skipped when the filter user is not among them. For files, non-user entries
                    // are kept without a userName key.
                    if (!GetChildUsers(entry.MemberId, entry.MemberType, userNameDict, userId))//是不是创建者
                        continue;
                    item["userName"] = userNameDict;
                }

                List<PermCategory> permCateList;
                if (IsFile)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 2,
        WebsiteUtility.CurUserLanguage, out permCateList);
                }
                else
                {
                    WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1,
        WebsiteUtility.CurUserLanguage, out permCateList);
                }
                // Every row in this overload shows the same path text, the name argument.
                item["folderPathName"] = name;
                item["entryId"] = entry.EntryId;
                item["memberType"] = entry.MemberType;
                item["memberId"] = entry.MemberId;
                item["memberName"] = entry.MemberName;
                if (permCateList != null)
                {
                    for (int i = 0; i < permCateList.Count; i++)
                    {
                        if (permCateList[i].CateId == entry.PermCateId)
                        {
                            item["permCateName"] = permCateList[i].Name;
                            item["permCateSummary"] = permCateList[i].Summary;
                            item["CateId"] = permCateList[i].CateId;
                            break;
                        }
                        else
                        {
                            if (i == permCateList.Count - 1)
                            {
                                //没找到，则显示自定义
                                item["permCateName"] = SR.GetString("Custom");
                                item["permCateSummary"] = SR.GetString("Custom");
                                item["CateId"] = 5;
                            }
                        }
                    }
                }
                item["permCateId"] = entry.PermCateId;
                // MinValue and any time on MaxValue's date show as ""; other times are stored as
                // DateTime objects.
                item["expiredTime"] = entry.ExpiredTime == DateTime.MinValue.Date || entry.ExpiredTime.Date == DateTime.MaxValue.Date ? "" : (object)entry.ExpiredTime;
                item["startTime"] = entry.StartTime == DateTime.MinValue.Date || entry.StartTime.Date == DateTime.MaxValue.Date ? "" : (object)entry.StartTime;
                list.Add(item);
            }
        }
        /// <summary>
        /// 文件夹路径总览
        /// </summary>
        /// <param name="thisFolder">当前目录</param>
        /// <param name="topFolderId">顶层目录Id</param>
        /// <param name="userId">用户id</param>
        /// <param name="IsFile">是不是文件</param>
        /// <param name="entries">权限列表</param>
        /// <param name="list">字典列表</param>
        private void AddPermissionEntriesToDictionaryList(MelvoZa.Document.IEDoc2Folder thisFolder, int  topFolderId,int userId, bool IsFile, List<MelvoZa.PermCtrl.DocPerm.DocPermissionEntry> entries, List<Dictionary<string, object>> list)
        {
            // Deleted entries are dropped; each remaining entry yields at most one row with its
            // own folder or file path.
            entries = entries.Where(w => w.State != DocPermissionState.Deleted).ToList();
            foreach (var entry in entries)
            {
                var item = new Dictionary<string, object>();
                string folderPathName;
                IEDoc2Folder folder;
                string fileName = "";
                //如果权限类型是用户
                if (1 == entry.MemberType)
                {
                    if (entry.MemberId != userId && userId != -1)
                        continue;
                    var usernames = new List<userName>();
                    var dict = new Dictionary<string, object>();
                    var u = new userName();
                    // A user's display name is "Name (Account)" when basic info is found,
                    // otherwise the organization service's member name.
                    var userInfo = OrgServiceFactory.UserService.GetBasicInfo(entry.MemberId);
                    if (userInfo == null)
                    {
                        entry.MemberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(entry.MemberType, entry.MemberId, false);
                    }
                    else
                    {
                        entry.MemberName = userInfo.Name + " (" + userInfo.Account + ")";
                    }
                    u.name = entry.MemberName;
                    usernames.Add(u);
                    dict.Add("userName", usernames);
                    item["userName"] = dict;
                }
                else if (!IsFile)
                {
                    var userNameDict = new Dictionary<string, object>();
                    // A type-8 entry with member id 2 is shown with the fixed name "Creators" and
                    // is kept without expanding members or applying the user filter.
                    if (entry.MemberType == 8 && entry.MemberId == 2)
                    {
                        var usernames = new List<userName>();
                        var u = new userName();

                        u.name = "Creators";
                        usernames.Add(u);
                        userNameDict.Add("userName", usernames);
                    }
                    else if (!GetChildUsers(entry.MemberId, entry.MemberType, userNameDict, userId))//是不是创建者
                        continue;

                    item["userName"] = userNameDict;
                }

                List<PermCategory> permListObject = null;
                IEDoc2File file;
                if (IsFile)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 2,
        WebsiteUtility.CurUserLanguage, out permListObject);
                    // For files, EntryId is used as the file id and the file's parent folder
                    // supplies the path; for folders, EntryId is the folder id.
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(entry.EntryId, out file);
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out folder);
                    fileName = file.FileName;
                }
                else
                {
                    WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1,
        WebsiteUtility.CurUserLanguage, out permListObject);
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(entry.EntryId, out folder);
                }
                // A cached path is reused for 30 seconds per folder id; on a miss the path is
                // rendered and cached. The cache key is only the folder id, so the rendered text
                // depends on thisFolder of the call that filled it.
                var obj = folderPathCacheManager[folder.FolderId.ToString()];

                if (obj != null)
                {
                    folderPathName = (string)obj;
                }
                else
                {
                    folderPathName = GetPathFolderNameByFolder(folder, thisFolder, topFolderId);
                    //加入缓存，30秒后过期
                    folderPathCacheManager.Add(folder.FolderId.ToString(), folderPathName, new ExpirationCacheDependency(DateTime.Now.AddSeconds(30)));
                }
                item["folderPathName"] = IsFile ? folderPathName + "\\" + fileName : folderPathName;
                item["entryId"] = entry.EntryId;
                item["memberType"] = entry.MemberType;
                item["memberId"] = entry.MemberId;
                // The member name is recomputed for the row: users get "Name (Account)" when
                // found, other types the organization service's name.
                if (entry.MemberType == 1)//用户
                {
                    var userInfo = OrgServiceFactory.UserService.GetBasicInfo(entry.MemberId);
                    if(userInfo != null)
                    {
                        entry.MemberName = userInfo.Name + " (" + userInfo.Account + ")";
                    }

                }
                else
                {
                    entry.MemberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(entry.MemberType, entry.MemberId, false);
                }
                item["memberName"] = entry.MemberName;
                if (permListObject != null)
                {
                    for (int i = 0; i < permListObject.Count; i++)
                    {
                        if (permListObject[i].CateId == entry.PermCateId)
                        {
                            item["permCateName"] = permListObject[i].Name;
                            item["permCateSummary"] = permListObject[i].Summary;
                            item["CateId"] = permListObject[i].CateId;
                            break;
                        }
                        else
                        {
                            if (i == permListObject.Count - 1)
                            {
                                //没找到，则显示自定义
                                item["permCateName"] = SR.GetString("Custom");
                                item["permCateSummary"] = SR.GetString("Custom");
                                item["CateId"] = 5;
                            }
                        }
                    }
                }
                item["permCateId"] = entry.PermCateId;
                // Same open-ended rule as the other overload: MinValue or a MaxValue date gives
                // "", otherwise the DateTime itself.
                item["expiredTime"] = entry.ExpiredTime == DateTime.MinValue.Date || entry.ExpiredTime.Date == DateTime.MaxValue.Date ? "" : (object)entry.ExpiredTime;
                item["startTime"] = entry.StartTime == DateTime.MinValue.Date || entry.StartTime.Date == DateTime.MaxValue.Date ? "" : (object)entry.StartTime;
                list.Add(item);
            }
        }

        /// <summary>
        /// 根据用户所属权限查询其子层级权限
        /// </summary>
        /// <param name="memberId">当前用户id</param>
        /// <param name="memberType">当前用户所属权类型</param>
        /// <param name="userName">存储权限的字典属性</param>
        /// <param name="userId">用户id</param>
        /// <returns></returns>
        public bool GetChildUsers(int memberId, int memberType, Dictionary<string, object> userName, int userId)
        {
            var service = WebsiteUtility.Instance.OrgnizationManagement;
            // With no user filter (userId -1) the entry counts as found even if it has no members.
            bool isFind = userId == -1;
            List<UserInfo> usersInfo = new List<UserInfo>();
            // Departments (2), positions (4) and user groups (8) load their members; any other
            // type leaves the list empty.
            switch (memberType)
            {
                case 2:
                    service.GetChildUsersInDepartment(memberId, false,out usersInfo);
                    break;
                case 4:
                    service.GetChildUsersInPosition(memberId, out usersInfo);
                    break;
                case 8:
                    service.GetChildUsersInUserGroup(memberId, out usersInfo);
                    break;
            }
            List<userName> personName = new List<userName>();
            // cnt starts at 1 and the loop stops once it passes 100, so at most 100 names are
            // listed. Example: 150 members give the first 100 non-system names, and only those are
            // checked against userId.
            int cnt = 1;
            if (usersInfo != null)
            {
                var systemUserInfo = service.GetSystemUser();
                foreach (var row in usersInfo)
                {
                    if (cnt > 100)
                        break;
                    //// 过滤是否创建者是系统人员
                    if (systemUserInfo != null && row.IdentityId == systemUserInfo.IdentityId)
                    {
                        continue;
                    }
                    ////判断是否相同创建者
                    if (userId == -1 || row.IdentityId == userId)
                    {
                        isFind = true;
                    }
                    userName u = new userName();
                    u.name = row.Name + "(" + row.Account + ")";
                    personName.Add(u);
                    cnt++;
                }
                // The "userName" key is added only when a member list was returned.
                userName.Add("userName", personName);
            }
            return isFind;
        }
        /// <summary>
        /// 递归转换文件夹路径名的目录
        /// </summary>
        /// <param name="folder">目录</param>
        /// <returns></returns>
        public string GetPathFolderNameByFolder(IEDoc2Folder folder, IEDoc2Folder topFolder, int pTopFolderId)
        {
            // Builds a path by walking parent folders upward until it reaches topFolder or the
            // public top folder. Example: top folder "Sales", not the public top, and folder
            // Sales\Q1\Jan gives "..\Sales\Q1\Jan". A chain that reaches neither ends at a null
            // parent, which adds "".
            if (folder != null)
            {
                IEDoc2Folder folder1;
                // The parent is fetched before the checks, so each level costs one service call
                // even when that level ends the walk.
                WebsiteUtility.Instance.EDoc2FolderManagement.GetParentFolder(WebsiteUtility.CurrentUserToken, folder.ParentFolderId, out folder1);
                if (folder.FolderId == topFolder.FolderId)
                {
                    // When topFolder is itself the public top folder, its name goes through
                    // ReplacetopFolderName instead of getting a "..\" prefix.
                    if(folder.FolderId != pTopFolderId)
                    {
                        return "..\\" + topFolder.FolderName;
                    }
                    else
                    {
                        return ReplacetopFolderName(folder.FolderName);
                    }
                }
                else if (folder.FolderId == pTopFolderId)
                    return ReplacetopFolderName(folder.FolderName);
                else
                    return GetPathFolderNameByFolder(folder1, topFolder, pTopFolderId) + "\\" + folder.FolderName;
            }
            return "";
        }
        /// <summary>
        /// 递归转换文件夹路径名的目录
        /// </summary>
        /// <param name="folder">目录</param>
        /// <returns></returns>
        public string GetPathFolderNameByFolder(EDoc2FolderBasicInfo folder, IEDoc2Folder topFolder, int pTopFolderId)
        {
            // Same upward walk as the IEDoc2Folder overload, starting from a basic-info folder;
            // the recursion continues through the IEDoc2Folder overload.
            if (folder != null)
            {
                IEDoc2Folder folder1;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetParentFolder(WebsiteUtility.CurrentUserToken, folder.ParentFolderId, out folder1);
                if (folder.FolderId == topFolder.FolderId)
                {
                    if (folder.FolderId != pTopFolderId)
                    {
                        return "..\\" + topFolder.FolderName;
                    }
                    else
                    {
                        return ReplacetopFolderName(folder.FolderName);
                    }
                }
                else if (folder.FolderId == pTopFolderId)
                    return ReplacetopFolderName(folder.FolderName);
                else
                    return GetPathFolderNameByFolder(folder1, topFolder, pTopFolderId) + "\\" + folder.FolderName;
            }
            return "";
        }
        private string ReplacetopFolderName(string path)
        {
            // The swap happens only when the name starts with "PublicRoot"; the 10 characters of
            // that word are removed and the company name is inserted in their place, so
            // "PublicRoot" becomes the company name while other names are returned unchanged.
            var publicRootIndex = path.IndexOf("PublicRoot");
            if(publicRootIndex == 0)
            {
                path = path.Remove(publicRootIndex, 10);
                path = path.Insert(publicRootIndex, WebsiteUtility.GetCompanyName());
            }
            return path;
        }
    }
}
