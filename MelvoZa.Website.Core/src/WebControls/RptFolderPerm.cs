/*
 * Builds folder permission reports for a web client: each public handler reads its parameters from
 * the request or form, fills the shared result dictionary with rows, counts and status codes, and
 * returns. GetCurFolderPermission lists one row per explicit permission entry found under a start
 * folder, then filters, sorts and pages those rows. The detail handlers produce one row per
 * folder, with the member names joined per permission category; the "New" variants hand the whole
 * report to ReportManagement and return its string. The recursive folder walkers share the
 * _recursiveNum depth counter, so every caller resets it to 0 before starting a walk.
 */
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Report.Executor;
using MelvoZa.Website.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    //文档权限表
    public class RptFolderPerm : RichClientControl
    {
        /// <summary>
        /// Produces the UserName column text from a permission entry; each row builder that fills
        /// UserName goes through this one instance.
        /// </summary>
        private GetUsersHelper getUsersHelper = new GetUsersHelper();//获取人员的帮助类
        /// <summary>
        /// Depth counter shared by GetUserDirPerm and GetFolderDir: each call adds 1 on entry and
        /// the caller subtracts 1 after a nested call returns. Because it is an instance field, it
        /// must be set to 0 before each walk or the depth limit is checked against a stale value.
        /// </summary>
        private int _recursiveNum = 0;//递归深度

        /// <summary>
        /// Writes "result" (status code), "resultModel" (the page of rows) and "totalCount" (rows
        /// after the category filter but before paging). When the folder lookup fails, only
        /// "result" is written.
        /// </summary>
        public void GetCurFolderPermission(Dictionary<string, object> result)
        {
            int _premCateId;
            // The source of the category id depends on the folderId parameter: when folderId reads
            // "undefined", the id comes from a value already placed in result; otherwise it comes
            // from the request's premCateId.
            if (RequestExtend.Get(Context.Request, "folderId") == "undefined" || RequestExtend.Get(Context.Request, "folderId").ToString() == null)
            {
                _premCateId = Convert.ToInt32(result["premCateId"]);
            }
            else
            {
                _premCateId = Convert.ToInt32(RequestExtend.Get(Context.Request, "premCateId"));
            }
            int _recursiveId;
            // recursiveId works the same way, but here the check is on its own request value; it
            // limits how many folder levels below the start folder are read.
            if (RequestExtend.Get(Context.Request, "recursiveId") == "undefined" || RequestExtend.Get(Context.Request, "recursiveId").ToString() == null)
            {
                _recursiveId = Convert.ToInt32(result["recursiveId"]);
            }
            else
            {
                _recursiveId = Convert.ToInt32(RequestExtend.Get(Context.Request, "recursiveId"));
            }

            // A missing folderId becomes -1, which skips the whole report block below and returns
            // an empty list with result code 0.
            int folderId = Convert.ToInt32(RequestExtend.Get(Context.Request, "folderId", "-1"));
            _recursiveNum = 0;

            int totalCount = 0;
            int resultcode = 0;
            List<RptFolderPermGetCurFolderPermissionResultViewModel> allPermOrderBy = new List<RptFolderPermGetCurFolderPermissionResultViewModel>();

            if (folderId > 0)
            {
                IEDoc2Folder folder;
                resultcode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folderId, out folder);
                if (resultcode != 0 || folder == null)
                {
                    result["result"] = resultcode;
                    return;
                }
                // One row per explicit permission entry of every folder the depth walk returns;
                // inherited entries are not included.
                allPermOrderBy = GetAllFolderPermByTopFolder(WebsiteUtility.CurrentUserToken, folderId, _recursiveId);
                // A category id of 0 or less keeps every category; a positive id keeps only rows
                // whose PermisionId matches, including 5 for entries that fall back to the custom
                // category.
                if (_premCateId > 0)
                {
                    allPermOrderBy = allPermOrderBy.Where(x => x.PermisionId == _premCateId).ToList();
                }
                else
                {
                    resultcode = 0;
                }
                // Counted before paging, so the client gets the size of the full filtered set and
                // can compute the number of pages.
                totalCount = allPermOrderBy.Count;

                // The defaults (page 0, size 9999999) return everything: the skip count is
                // (0-1)*9999999, which is negative, and LINQ Skip treats a count of zero or less
                // as skipping nothing.
                int pageNum = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageNum", "0"));
                int pageSize = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageSize", "9999999"));
                string sortField = Convert.ToString(RequestExtend.Get(Context.Request, "sortField", "dirPath"));
                bool sortBool = Convert.ToBoolean(RequestExtend.Get(Context.Request, "sortDesc", "false"));

                // An explicitly empty sortField falls back to dirPath; a sortField matching none
                // of the names below leaves the list unsorted and unpaged.
                sortField = (sortField == "" ? "dirPath" : sortField);
                // Pages are 1-based: pageNum 3 with pageSize 20 skips (3-1)*20 = 40 rows and takes
                // rows 41 to 60. Any negative pageNum or pageSize skips both sorting and paging.
                if (pageNum >= 0 && pageSize >= 0)
                {
                    if (sortField == "dirPath")
                    {
                        // OrderByDescending is used when sortDesc is true and OrderBy when it is
                        // false.
                        allPermOrderBy = sortBool ? allPermOrderBy.OrderByDescending(x => x.DirPath).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : allPermOrderBy.OrderBy(x => x.DirPath).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else if (sortField == "userName")
                    {
                        allPermOrderBy = sortBool ? allPermOrderBy.OrderByDescending(x => x.UserName).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : allPermOrderBy.OrderBy(x => x.UserName).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else if (sortField == "permisionName")
                    {
                        // The permisionName column is ordered by the category id, not by the
                        // display name.
                        allPermOrderBy = sortBool ? allPermOrderBy.OrderByDescending(x => x.PermisionId).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : allPermOrderBy.OrderBy(x => x.PermisionId).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else if (sortField == "memberName")
                    {
                        allPermOrderBy = sortBool ? allPermOrderBy.OrderByDescending(x => x.MemberName).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : allPermOrderBy.OrderBy(x => x.MemberName).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                    else if (sortField == "validTime")
                    {
                        // The validTime column is ordered by StartTime, which is the "yyyy-MM-dd"
                        // text or an empty string; that date format makes text order match date
                        // order.
                        allPermOrderBy = sortBool ? allPermOrderBy.OrderByDescending(x => x.StartTime).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList() : allPermOrderBy.OrderBy(x => x.StartTime).Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
                    }
                }
            }

            // Also reached when folderId was not positive, since totalCount is still 0 then.
            if (totalCount == 0)
            {
                result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
            }

            result["result"] = resultcode;
            result["resultModel"] = allPermOrderBy;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// Reads the same parameters as GetCurFolderPermission, but the report itself is built by
        /// ReportManagement.FolderPermission1, and "result" receives its string output instead of a
        /// status code.
        /// </summary>
        public void GetCurFolderPermissionNew(Dictionary<string, object> result)
        {
            int _premCateId;
            if (RequestExtend.Get(Context.Request, "folderId") == "undefined" || RequestExtend.Get(Context.Request, "folderId").ToString() == null)
            {
                _premCateId = Convert.ToInt32(result["premCateId"]);
            }
            else
            {
                _premCateId = Convert.ToInt32(RequestExtend.Get(Context.Request, "premCateId"));
            }
            int _recursiveId;
            if (RequestExtend.Get(Context.Request, "recursiveId") == "undefined" || RequestExtend.Get(Context.Request, "recursiveId").ToString() == null)
            {
                _recursiveId = Convert.ToInt32(result["recursiveId"]);
            }
            else
            {
                _recursiveId = Convert.ToInt32(RequestExtend.Get(Context.Request, "recursiveId"));
            }
            int _folderId = Convert.ToInt32(RequestExtend.Get(Context.Request, "folderId", "-1"));
            //获取用户的当前语言
            string curLanguage = WebsiteUtility.CurUserLanguage;
            string data;
            // The user's language is passed along so that the report is produced in that language;
            // the call's return value is not read.
            WebsiteUtility.Instance.EDoc2Managers.ReportManagement.FolderPermission1(WebsiteUtility.CurrentUserToken, _folderId, _premCateId, _recursiveId, curLanguage, out data);
            result["result"] = data;
        }

        /// <summary>
        /// 文件夹成员权限详细表
        /// </summary>
        /// <param name="result"></param>
        public void GetCurFolderPermissionWithDetail(Dictionary<string, object> result)
        {
            // Both form values default to 1 when absent.
            int folderId = Convert.ToInt32(PageHelper.GetFormValue("folderId", 1).ToString());//文件夹Id
            int _recursiveId = PageHelper.GetFormValue("recursiveId", 1);
            int totalCount = 0;
            int resultcode = 0;
            string curLanguage = WebsiteUtility.CurUserLanguage;
            // The category list provides the report's columns; its status code is what is finally
            // returned as "nresult" when the folder lookup succeeds.
            resultcode = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, curLanguage, out List<PermCategory> pList);

            #region 部门等权限打散
            List<FolderEntity> folderEntryList = new List<FolderEntity>();
            int folderResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folderId, out IEDoc2Folder curFolder);//获取文件夹
            // On failure only "nresult" is written, holding the folder lookup's code rather than
            // the category list's.
            if (folderResult != 0 || curFolder == null)
            {
                result["nresult"] = folderResult;
                return;
            }
            FolderEntity curFolderInfo = new FolderEntity().InitFolder(WebsiteUtility.CurrentUserToken, curFolder);

            //处理目录为..\的目录
            string curFolderName = (curFolderInfo.FolderName == "" ? curFolderInfo.ParentFolderName : curFolderInfo.FolderName);
            // The ancestor part is everything before the first occurrence of the current name. A path
            // without the name, as the company folder's "PublicRoot", has no ancestor part.
            string temp = curFolderInfo.FolderNamePath.Substring(0, Math.Max(0, curFolderInfo.FolderNamePath.IndexOf(curFolderName)));
            // Example: path "PublicRoot\Sales\Q1" with current name "Q1" gives ancestor part
            // "PublicRoot\Sales\", which becomes "..\", producing "..\Q1". With no ancestor part,
            // the name itself is replaced by the company name.
            curFolderInfo.FolderNamePath = temp == "" ? curFolderInfo.FolderNamePath.Replace(curFolderName, WebsiteUtility.GetCompanyName()) : curFolderInfo.FolderNamePath.Replace(temp, "..\\");
            folderEntryList.Add(curFolderInfo);

            _recursiveNum = 0;
            // Each folder returned by the depth walk becomes one report row below.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderOperationManager.GetFolderChildsByDepth(folderId, _recursiveId, out List<DmsFolderDataEntity> list);

            List<FolderMemberPerm> allUserDirPermList = new List<FolderMemberPerm>();

            // The id of the physical top public folder is where GetPathFolderNameByFolder stops
            // climbing, so paths outside the chosen folder are shown as though they start from the
            // company root.
            WebsiteUtility.Instance.DocumentManagement.GetTopPublicFolderId(WebsiteUtility.CurrentUserToken, out var topIdFromDirInfoFolder);

            foreach (DmsFolderDataEntity folder in list)
            {
                FolderMemberPerm folderMemberPerm = new FolderMemberPerm();

                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folder.FolderId, out IEDoc2Folder _folder);

                // The display path is built by walking from this folder up through its parents to
                // the report's start folder or to the physical top.
                folderMemberPerm.FolderPath = GetPathFolderNameByFolder(_folder, curFolder, topIdFromDirInfoFolder);
                List<Dictionary<int, string>> dicList = new List<Dictionary<int, string>>();

                WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folder.FolderId, out IEDoc2Folder fold);

                // Base holds the entries set on the folder itself and inherit holds those received
                // from its ancestors; both are listed, base entries first.
                WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(WebsiteUtility.CurrentUserToken, folder.FolderId, out var basePermEntryList, out var inheritPermEntryList);
                Dictionary<int, string> permInfo = new Dictionary<int, string>();
                // Every category receives a key, even when it has no members, so each row has a
                // cell for every column. Example: a user "A" (type 1) and a department "B" (type
                // 2) in one category produce "1|A,2|B,".
                foreach (PermCategory userPremCate in pList)
                {
                    permInfo[userPremCate.CateId] = "";
                    foreach (IDocPermissionEntry basePerm in basePermEntryList)
                    {
                        if (basePerm.PermCateId == userPremCate.CateId)
                        {
                            permInfo[userPremCate.CateId] += basePerm.MemberType + "|" + basePerm.MemberName + ",";
                        }
                    }

                    foreach (IDocPermissionEntry inheritPerm in inheritPermEntryList)
                    {
                        if (inheritPerm.PermCateId == userPremCate.CateId)
                        {
                            permInfo[userPremCate.CateId] += inheritPerm.MemberType + "|" + inheritPerm.MemberName + ",";
                        }
                    }
                    // Removes the trailing comma, so "1|A,2|B," becomes "1|A,2|B"; an empty string
                    // stays empty because the length is capped at 0.
                    permInfo[userPremCate.CateId] = permInfo[userPremCate.CateId].Substring(0, (permInfo[userPremCate.CateId].Length - 1 > 0 ? permInfo[userPremCate.CateId].Length - 1 : 0));
                }
                folderMemberPerm.FolderPermList = permInfo;
                allUserDirPermList.Add(folderMemberPerm);
            }

            #endregion

            List<RptFolderPermGetCurFolderPermissionWithDetailViewModel> oldOrderBy = new List<RptFolderPermGetCurFolderPermissionWithDetailViewModel>();

            // Each folder's category-to-names dictionary is turned into a list of id/names pairs
            // for the client; rows stay in the order the depth walk returned them.
            for (int i = 0; i < allUserDirPermList.Count; i++)
            {
                FolderMemberPerm item = allUserDirPermList[i];

                List<PPToP_viewmodel> models = new List<PPToP_viewmodel>();

                foreach (KeyValuePair<int, string> keyValue in item.FolderPermList)
                {
                    models.Add(new PPToP_viewmodel() { PerimCateId = keyValue.Key, personNames = keyValue.Value });
                }
                oldOrderBy.Add(new RptFolderPermGetCurFolderPermissionWithDetailViewModel()
                {
                    FolderPagerModelList = models,
                    FolderPath = item.FolderPath
                });
            }

            totalCount = oldOrderBy.Count;

            if (totalCount == 0)
            {
                result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
            }

            // No paging or sorting is applied here; totalCount equals the number of folders
            // listed.
            result["FolderPagerModelList"] = oldOrderBy;
            result["permCategories"] = pList;
            result["totalCount"] = totalCount;
            result["nresult"] = resultcode;
        }

        /// <summary>
        /// Like GetCurFolderPermissionWithDetail, form values default to 1, but the detail table is
        /// produced by ReportManagement.FolderPermission2 and returned as a string in "result".
        /// </summary>
        public void GetCurFolderPermissionWithDetailNew(Dictionary<string, object> result)
        {
            int folderId = Convert.ToInt32(PageHelper.GetFormValue("folderId", 1).ToString());//文件夹Id
            int _recursiveId = PageHelper.GetFormValue("recursiveId", 1);


            //获取用户的当前语言
            string curLanguage = WebsiteUtility.CurUserLanguage;

            string data;
            WebsiteUtility.Instance.EDoc2Managers.ReportManagement.FolderPermission2(WebsiteUtility.CurrentUserToken, folderId, _recursiveId, curLanguage, out data);


            result["result"] = data;
        }

        //pTopFolderId 物理上的顶层
        public string GetPathFolderNameByFolder(IEDoc2Folder folder, IEDoc2Folder topFolder, int pTopFolderId)
        {

            // Recursion ends in one of three ways: reaching topFolder (the report's start folder),
            // reaching pTopFolderId (the physical top), or reaching a null parent, which
            // contributes "". Each level above the stop point adds "\name".
            if (folder != null)
            {
                // The parent is fetched before the checks, even when this level returns without
                // using it.
                WebsiteUtility.Instance.EDoc2FolderManagement.GetParentFolder(WebsiteUtility.CurrentUserToken, folder.ParentFolderId, out var parentFolder);
                string folderName = folder.FolderName;
                // When the report's start folder is not the physical top, it is written as
                // "..\name" to mark that ancestors were left out; when it is the physical top, its
                // name goes through ReplacetopFolderName.
                if (folder.FolderId == topFolder.FolderId)
                {
                    if (folder.FolderId != pTopFolderId)
                    {
                        return @"..\" + topFolder.FolderName;
                    }
                    else
                    {
                        return ReplacetopFolderName(folder.FolderName);
                    }

                }
                else if (folder.FolderId == pTopFolderId)
                {
                    return ReplacetopFolderName(folder.FolderName);
                }
                else
                {
                    // Example: start folder "Sales" (not the physical top) with child "Q1" and
                    // grandchild "East" gives "..\Sales\Q1\East" for the grandchild.
                    return GetPathFolderNameByFolder(parentFolder, topFolder, pTopFolderId) + "\\" + folder.FolderName;
                }

            }
            // Also the result for a folder whose chain of parents runs out before either stop id
            // is found.
            return "";
        }

        private string ReplacetopFolderName(string path)
        {
            // Only a leading "PublicRoot" is replaced; 10 is the length of that literal. Example:
            // "PublicRoot" becomes the company name, while a name containing it later on is
            // returned unchanged.
            int index = path.IndexOf("PublicRoot");
            if (index == 0)
            {
                path = path.Remove(index, 10);
                path = path.Insert(index, WebsiteUtility.GetCompanyName());
            }
            return path;
        }

        /// <summary>
        /// 文件夹成员权限详细表----导出
        /// </summary>
        /// <param name="result"></param>
        public void GetCurFolderPermissionWithDetailExcel(Dictionary<string, object> result)
        {
            // Same table as GetCurFolderPermissionWithDetail, except that the folders come from
            // GetFolderDir, the start folder is the first row, and the cells list member names
            // without their type prefix.
            int folderId = Convert.ToInt32(PageHelper.GetFormValue("folderId", 1).ToString());//文件夹Id
            int _recursiveId = PageHelper.GetFormValue("recursiveId", 1);
            int totalCount = 0;
            int resultcode = 0;
            string curLanguage = WebsiteUtility.CurUserLanguage;
            resultcode = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, curLanguage, out List<PermCategory> pList);

            #region 部门等权限打散

            List<FolderEntity> folderEntryList = new List<FolderEntity>();
            int folderResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folderId, out IEDoc2Folder curFolder);//获取文件夹
            if (folderResult != 0 || curFolder == null)
            {
                result["nresult"] = folderResult;
                return;
            }
            FolderEntity curFolderInfo = new FolderEntity().InitFolder(WebsiteUtility.CurrentUserToken, curFolder);

            //处理目录为..\的目录
            string curFolderName = (curFolderInfo.FolderName == "" ? curFolderInfo.ParentFolderName : curFolderInfo.FolderName);
            string temp = curFolderInfo.FolderNamePath.Substring(0, Math.Max(0, curFolderInfo.FolderNamePath.IndexOf(curFolderName)));
            curFolderInfo.FolderNamePath = temp == "" ? curFolderInfo.FolderNamePath.Replace(curFolderName, WebsiteUtility.GetCompanyName()) : curFolderInfo.FolderNamePath.Replace(temp, "..\\");
            folderEntryList.Add(curFolderInfo);

            _recursiveNum = 0;
            // The list starts with the start folder, followed by the walk's descendants in the
            // level-wise order that GetFolderDir produces; the number of levels is limited by
            // recursiveId.
            folderEntryList = GetFolderDir(_recursiveId, folderId, folderEntryList, curFolderName).ToList();
            List<FolderMemberPerm> allUserDirPermList = new List<FolderMemberPerm>();

            foreach (FolderEntity item in folderEntryList)
            {
                FolderMemberPerm folderMemberPerm = new FolderMemberPerm();

                // Uses the path already rewritten to "..\" or company-name form, not a path
                // rebuilt from parents.
                folderMemberPerm.FolderPath = item.FolderNamePath;
                List<Dictionary<int, string>> dicList = new List<Dictionary<int, string>>();
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, item.FolderId, out IEDoc2Folder fold);
                WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(WebsiteUtility.CurrentUserToken, item.FolderId, out var basePermEntryList, out var inheritPermEntryList);
                Dictionary<int, string> permInfo = new Dictionary<int, string>();
                foreach (PermCategory userPremCate in pList)
                {

                    permInfo[userPremCate.CateId] = "";
                    foreach (IDocPermissionEntry basePerm in basePermEntryList)
                    {
                        if (basePerm.PermCateId == userPremCate.CateId)
                        {
                            // Example: members "A" and "B" in one category produce "A,B" once the
                            // trailing comma is removed.
                            permInfo[userPremCate.CateId] += basePerm.MemberName + ",";
                        }

                    }

                    foreach (IDocPermissionEntry inheritPerm in inheritPermEntryList)
                    {
                        if (inheritPerm.PermCateId == userPremCate.CateId)
                        {
                            permInfo[userPremCate.CateId] += inheritPerm.MemberName + ",";
                        }

                    }
                    permInfo[userPremCate.CateId] = permInfo[userPremCate.CateId].Substring(0, (permInfo[userPremCate.CateId].Length - 1 > 0 ? permInfo[userPremCate.CateId].Length - 1 : 0)); ;
                }
                folderMemberPerm.FolderPermList = permInfo;
                allUserDirPermList.Add(folderMemberPerm);
            }

            #endregion

            List<RptFolderPermGetCurFolderPermissionWithDetailViewModel> oldOrderBy = new List<RptFolderPermGetCurFolderPermissionWithDetailViewModel>();

            for (int i = 0; i < allUserDirPermList.Count; i++)
            {
                FolderMemberPerm item = allUserDirPermList[i];

                List<PPToP_viewmodel> models = new List<PPToP_viewmodel>();

                foreach (KeyValuePair<int, string> keyValue in item.FolderPermList)
                {
                    models.Add(new PPToP_viewmodel() { PerimCateId = keyValue.Key, personNames = keyValue.Value });
                }
                oldOrderBy.Add(new RptFolderPermGetCurFolderPermissionWithDetailViewModel()
                {
                    FolderPagerModelList = models,
                    FolderPath = item.FolderPath
                });
            }

            totalCount = oldOrderBy.Count;

            if (totalCount == 0)
            {
                result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
            }

            result["FolderPagerModelList"] = oldOrderBy;
            result["permCategories"] = pList;
            result["totalCount"] = totalCount;
            result["nresult"] = resultcode;
        }

        /// <summary>
        /// 获取权限表头
        /// </summary>
        /// <param name="result"></param>
        public void GetPermList(Dictionary<string, object> result)
        {
            string curLanguage = WebsiteUtility.CurUserLanguage;
            // Supplies only the column headers (the categories in the user's language), together
            // with the list call's status under "nResult".
            int resultcode = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, curLanguage, out List<PermCategory> pList);
            result["permCategories"] = pList;
            result["nResult"] = resultcode;
        }

        #region 私有方法
        /// <summary>
        /// The status code is ignored; callers receive whatever folder the lookup produced.
        /// </summary>
        private IEDoc2Folder GetFolderById(int FolderId)
        {
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, FolderId, out IEDoc2Folder folder);
            return folder;
        }

        private string GetPermNameByPermCate(int CateId)
        {
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out List<PermCategory> pList);
            // First throws InvalidOperationException when no category has this id; the list is
            // fetched again on every call.
            return pList.First(x => x.CateId == CateId).Name;
        }

        private string GetTimeStrByDateTimeObj(DateTime curDate)
        {
            // The date is read as a duration counted from DateTime.MinValue, so a zero-tick date
            // yields the "forever" text.
            TimeSpan tsp = new TimeSpan(curDate.Ticks);
            if (tsp == TimeSpan.Zero)
            {
                return SR.GetString("RptUserPrem_validTime_forever");
            }
            return tsp.Days + SR.GetString("TimeDay") + tsp.Hours + SR.GetString("TimeHour") + tsp.Minutes + SR.GetString("TimeMin") + tsp.Seconds + SR.GetString("TimeSec");
        }

        private string GetTimeStrByDateTimeObj(TimeSpan timesp)
        {
            TimeSpan tsp = timesp;
            if (tsp == TimeSpan.Zero)
            {
                return SR.GetString("RptUserPrem_validTime_forever");
            }
            // Example: a span of 1 day, 2 hours, 3 minutes and 4 seconds becomes "1", TimeDay,
            // "2", TimeHour, "3", TimeMin, "4", TimeSec. A zero span, such as identical start and
            // expiry times, yields the "forever" text.
            return tsp.Days + SR.GetString("TimeDay") + tsp.Hours + SR.GetString("TimeHour") + tsp.Minutes + SR.GetString("TimeMin") + tsp.Seconds + SR.GetString("TimeSec");
        }

        /// <summary>
        /// 文件夹权限表
        /// </summary>
        /// <param name="_folderId">文件夹Id</param>
        /// <param name="folderRecursive">文件夹递归</param>
        /// <returns></returns>
        private List<RptFolderPermGetCurFolderPermissionResultViewModel> GetAllFolderPermByTopFolder(string token, int _folderId, int folderRecursive)
        {
            // Walks every folder that GetFolderChildsByDepth returns for the given depth and
            // produces one row per explicit (base) permission entry. Each row receives a display
            // path, validity dates, member data and a category.
            List<Dictionary<string, object>> listUserDirPerm = new List<Dictionary<string, object>>();

            List<RptFolderPermGetCurFolderPermissionResultViewModel> listUserDirPerm2 = new List<RptFolderPermGetCurFolderPermissionResultViewModel>();
            int folderId = _folderId;
            int result = 0;
            result = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folderId, out IEDoc2Folder curFolder);

            //递归文件夹并返回组装好的数据集
            List<Dictionary<string, object>> listDataSourceAll = new List<Dictionary<string, object>>();
            List<PermCategory> premCateList = new List<PermCategory>();
            result = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out premCateList);
            _recursiveNum = 0;
            // The start folder's name is replaced with the company name in paths where it leads.
            string topFolderName = curFolder.FolderName;
            List<DmsFolderDataEntity> folderList;
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderOperationManager.GetFolderChildsByDepth(_folderId, folderRecursive, out folderList);
            //文件夹遍历
            foreach (DmsFolderDataEntity folder in folderList)
            {
                List<IDocPermissionEntry> basePermEntryList;
                List<IDocPermissionEntry> inheritPermEntryList;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(WebsiteUtility.CurrentUserToken, folder.FolderId, out basePermEntryList, out inheritPermEntryList);
                // Only explicit entries are reported; the inherited list is fetched but not read
                // here.
                foreach (var item in basePermEntryList)
                {
                    Dictionary<string, object> map = new Dictionary<string, object>();
                    //处理目录为..\的目录
                    string folderNamePath = string.Empty;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out folderNamePath);

                    // The prefix before the folder's own name is replaced with "..\"; when the
                    // name leads the path, topFolderName is replaced with the company name
                    // instead.
                    string temp = folderNamePath.Substring(0, folderNamePath.IndexOf(folder.FolderName));
                    map["folderNamePath"] = (temp == "" ? folderNamePath.Replace(topFolderName, WebsiteUtility.GetCompanyName()) : folderNamePath.Replace(temp, "..\\"));

                    if (item != null)
                    {
                        // Validity is the span from StartTime to ExpiredTime; equal times give the
                        // "forever" text.
                        map["ValidTime"] = GetTimeStrByDateTimeObj(item.ExpiredTime - item.StartTime);
                        // Dates on DateTime.MinValue or on the last day of DateTime.MaxValue are
                        // shown as empty, so "no limit" does not show up as a real date.
                        if (item.ExpiredTime == DateTime.MinValue.Date || item.ExpiredTime.Date == DateTime.MaxValue.Date)
                        {
                            map["ExpiredTime"] = "";
                        }
                        else
                        {
                            map["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                        }
                        if (item.StartTime == DateTime.MinValue.Date || item.StartTime.Date == DateTime.MaxValue.Date)
                        {
                            map["StartTime"] = "";
                        }
                        else
                        {
                            map["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                        }

                        map["MemberName"] = item.MemberName;
                        // UserName is filled only in this branch; the projection below falls back
                        // to "" when the key is absent.
                        map["UserName"] = getUsersHelper.GetUsersStrListByMEMBER(token, item);
                        map["UserId"] = item.MemberId;
                        map["MemberType"] = GetMemberTypeName(item.MemberType);
                        map["MemberName"] = item.MemberName;

                    }
                    else
                    {
                        map["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                        if (item.ExpiredTime == DateTime.MinValue.Date || item.ExpiredTime.Date == DateTime.MaxValue.Date)
                        {
                            map["ExpiredTime"] = "";
                        }
                        else
                        {
                            map["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                        }
                        if (item.StartTime == DateTime.MinValue.Date || item.StartTime.Date == DateTime.MaxValue.Date)
                        {
                            map["StartTime"] = "";
                        }
                        else
                        {
                            map["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                        }
                    }

                    // Linear search by category id. When no category matches, the fallback is
                    // written only as the loop reaches the final index. Example: ids 1,2,3 with
                    // entry 7 give no match at i = 2 = Count-1, so the row becomes the custom
                    // category with CateId 5.
                    if (result == 0 && premCateList != null)
                    {
                        for (int i = 0; i < premCateList.Count; i++)
                        {
                            if (item.PermCateId == premCateList[i].CateId)
                            {
                                map["permCateName"] = premCateList[i].Name;
                                map["permCateSummary"] = premCateList[i].Summary;
                                map["CateId"] = premCateList[i].CateId;
                                break;
                            }
                            else
                            {
                                if (i == premCateList.Count - 1)
                                {
                                    map["permCateName"] = "自定义";
                                    map["permCateSummary"] = "自定义";
                                    map["CateId"] = 5;
                                }
                            }
                        }
                    }

                    listDataSourceAll.Add(map);
                }
            }

            // Relies on every map holding folderNamePath, CateId, ValidTime, MemberName,
            // MemberType, ExpiredTime and StartTime; the cast (int)item["CateId"] needs a value
            // from the category loop.
            listUserDirPerm2.AddRange(listDataSourceAll.Select(item => new RptFolderPermGetCurFolderPermissionResultViewModel()
            {
                DirPath = item["folderNamePath"] as string,
                PermisionName = item["permCateName"] as string,
                PermisionId = (int)item["CateId"],
                UserName = item.ContainsKey("UserName") ? item["UserName"] as string : "",
                ValidTime = (string)item["ValidTime"],
                MemberName = (string)item["MemberName"],
                MemberType = (string)item["MemberType"],
                ExpiredTime = item["ExpiredTime"].ToString(),
                StartTime = item["StartTime"].ToString()
            }).ToList());

            listUserDirPerm.Clear();

            return listUserDirPerm2;
        }

        /// <summary>
        /// Lists the start folder's own base entries first, then has GetUserDirPerm add rows for
        /// its descendants depth-first. The custom category label here comes from
        /// SR.GetString("Custom").
        /// </summary>
        private List<RptFolderPermGetCurFolderPermissionResultViewModel> GetAllFolderPermByTopFolder_old(string token, int _folderId, int folderRecursive)
        {
            List<Dictionary<string, object>> listUserDirPerm = new List<Dictionary<string, object>>();

            List<RptFolderPermGetCurFolderPermissionResultViewModel> listUserDirPerm2 = new List<RptFolderPermGetCurFolderPermissionResultViewModel>();
            int folderId = _folderId;
            int recursive = folderRecursive;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folderId, out IEDoc2Folder curFolder);
            WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(WebsiteUtility.CurrentUserToken, curFolder.FolderId, out var basePermEntryList, out var inheritPermEntryList);

            //递归文件夹并返回组装好的数据集
            List<Dictionary<string, object>> listDataSourceAll = new List<Dictionary<string, object>>();
            List<PermCategory> premCateList = new List<PermCategory>();

            foreach (var item in basePermEntryList)
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                //处理目录为..\的目录
                string folderNamePath = string.Empty;
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(curFolder.FolderPath, out folderNamePath);

                string temp = folderNamePath.Substring(0, folderNamePath.IndexOf(curFolder.FolderName));
                map["folderNamePath"] = (temp == "" ? folderNamePath.Replace(curFolder.FolderName, WebsiteUtility.GetCompanyName()) : folderNamePath.Replace(temp, "..\\"));

                if (item != null)
                {
                    map["ValidTime"] = GetTimeStrByDateTimeObj(item.ExpiredTime - item.StartTime);
                    if (item.ExpiredTime == DateTime.MinValue.Date || item.ExpiredTime.Date == DateTime.MaxValue.Date)
                    {
                        map["ExpiredTime"] = "";
                    }
                    else
                    {
                        map["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                    }
                    if (item.StartTime == DateTime.MinValue.Date || item.StartTime.Date == DateTime.MaxValue.Date)
                    {
                        map["StartTime"] = "";
                    }
                    else
                    {
                        map["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                    }
                    map["UserName"] = getUsersHelper.GetUsersStrListByMEMBER(token, item);
                    map["UserId"] = item.MemberId;
                    map["MemberType"] = GetMemberTypeName(item.MemberType);
                    map["MemberName"] = item.MemberName;
                }
                else
                {
                    map["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                    if (item.ExpiredTime == DateTime.MinValue.Date || item.ExpiredTime.Date == DateTime.MaxValue.Date)
                    {
                        map["ExpiredTime"] = "";
                    }
                    else
                    {
                        map["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                    }
                    if (item.StartTime == DateTime.MinValue.Date || item.StartTime.Date == DateTime.MaxValue.Date)
                    {
                        map["StartTime"] = "";
                    }
                    else
                    {
                        map["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                    }
                }
                int resultcode = 0;
                // premCateList is filled inside this entry loop, so it has categories after the
                // loop only when the start folder had at least one base entry.
                resultcode = WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, WebsiteUtility.CurUserLanguage, out premCateList);
                if (resultcode == 0 && premCateList != null)
                {
                    for (int i = 0; i < premCateList.Count; i++)
                    {
                        if (item.PermCateId == premCateList[i].CateId)
                        {
                            map["permCateName"] = premCateList[i].Name;
                            map["permCateSummary"] = premCateList[i].Summary;
                            map["CateId"] = premCateList[i].CateId;
                            break;
                        }
                        else
                        {
                            if (i == premCateList.Count - 1)
                            {
                                map["permCateName"] = SR.GetString("Custom");
                                map["permCateSummary"] = SR.GetString("Custom");
                                map["CateId"] = 5;
                            }
                        }
                    }
                }

                listDataSourceAll.Add(map);
            }

            // Must be reset right before GetUserDirPerm so that its depth check starts from level
            // 0.
            _recursiveNum = 0;

            //文件夹遍历
            if (premCateList.Count > 0)
            {
                // The same list is passed down and returned, so descendant rows are appended after
                // the start folder's rows.
                listDataSourceAll = GetUserDirPerm(token, recursive, folderId, curFolder.FolderName, premCateList, listDataSourceAll);
            }

            listUserDirPerm2.AddRange(listDataSourceAll.Select(item => new RptFolderPermGetCurFolderPermissionResultViewModel()
            {
                DirPath = item["folderNamePath"] as string,
                PermisionName = item["permCateName"] as string,
                PermisionId = (int)item["CateId"],
                UserName = item.ContainsKey("UserName") ? item["UserName"] as string : "",
                ValidTime = (string)item["ValidTime"],
                MemberName = (string)item["MemberName"],
                MemberType = (string)item["MemberType"],
                ExpiredTime = item["ExpiredTime"].ToString(),
                StartTime = item["StartTime"].ToString()
            }).ToList());

            listUserDirPerm.Clear();

            return listUserDirPerm2;
        }

        /// <summary>
        /// Appends rows for the direct children of folderId and, while depth allows, for their
        /// descendants. Each child's own rows come right before its subtree (pre-order). Paths are
        /// rewritten relative to rootFolderName.
        /// </summary>
        private List<Dictionary<string, object>> GetUserDirPerm(string token, int recursive, int folderId, string rootFolderName, List<PermCategory> permCateList, List<Dictionary<string, object>> listUserDirPerm)
        {
            // This level is counted on entry; the matching decrement happens in the caller after
            // this call returns.
            _recursiveNum += 1;//递归+1

            int resultcode = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out List<IEDoc2Folder> subFolderList);
            List<FolderEntity> folderEntryList = new List<FolderEntity>();

            foreach (IEDoc2Folder f in subFolderList)
            {
                folderEntryList.Add(new FolderEntity().InitFolder(token, f));
            }
            if (resultcode == 0)
            {
                Dictionary<string, object> map;
                foreach (FolderEntity temp in folderEntryList)
                {

                    IEDoc2Folder folder = GetFolderById(temp.FolderId);

                    WebsiteUtility.Instance.EDoc2FolderManagement.GetAllPermissionEntryList(WebsiteUtility.CurrentUserToken, folder.FolderId, out var basePermEntryList, out var inheritPermEntryList);

                    //遍历权限项,放入表格
                    foreach (var item in basePermEntryList)
                    {
                        map = new Dictionary<string, object>();

                        // The text before rootFolderName becomes "..\"; when rootFolderName leads
                        // the path, it is replaced with the company name.
                        var curFolderName = temp.FolderNamePath.Substring(0, temp.FolderNamePath.IndexOf(rootFolderName));
                        map["folderNamePath"] = (curFolderName == "" ? temp.FolderNamePath.Replace(rootFolderName, WebsiteUtility.GetCompanyName()) : temp.FolderNamePath.Replace(curFolderName, "..\\"));

                        if (item != null)
                        {
                            map["ValidTime"] = GetTimeStrByDateTimeObj(item.ExpiredTime - item.StartTime);
                            if (item.ExpiredTime == DateTime.MinValue.Date || item.ExpiredTime.Date == DateTime.MaxValue.Date)
                            {
                                map["ExpiredTime"] = "";
                            }
                            else
                            {
                                map["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                            }
                            if (item.StartTime == DateTime.MinValue.Date || item.StartTime.Date == DateTime.MaxValue.Date)
                            {
                                map["StartTime"] = "";
                            }
                            else
                            {
                                map["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                            }
                            map["MemberName"] = item.MemberName;
                            map["UserName"] = getUsersHelper.GetUsersStrListByMEMBER(token, item);
                            map["UserId"] = item.MemberId;
                            map["MemberType"] = GetMemberTypeName(item.MemberType);
                            map["MemberName"] = item.MemberName;
                        }
                        else
                        {
                            map["ValidTime"] = GetTimeStrByDateTimeObj(TimeSpan.Zero);
                            if (item.ExpiredTime == DateTime.MinValue.Date || item.ExpiredTime.Date == DateTime.MaxValue.Date)
                            {
                                map["ExpiredTime"] = "";
                            }
                            else
                            {
                                map["ExpiredTime"] = item.ExpiredTime.ToString("yyyy-MM-dd");
                            }
                            if (item.StartTime == DateTime.MinValue.Date || item.StartTime.Date == DateTime.MaxValue.Date)
                            {
                                map["StartTime"] = "";
                            }
                            else
                            {
                                map["StartTime"] = item.StartTime.ToString("yyyy-MM-dd");
                            }
                        }

                        if (resultcode == 0 && permCateList != null)
                        {
                            for (int i = 0; i < permCateList.Count; i++)
                            {
                                if (item.PermCateId == permCateList[i].CateId)
                                {
                                    map["permCateName"] = permCateList[i].Name;
                                    map["permCateSummary"] = permCateList[i].Summary;
                                    map["CateId"] = permCateList[i].CateId;
                                    break;
                                }
                                else
                                {
                                    if (i == permCateList.Count - 1)
                                    {
                                        map["permCateName"] = "自定义";
                                        map["permCateSummary"] = "自定义";
                                        map["CateId"] = 5;
                                    }
                                }
                            }
                        }

                        listUserDirPerm.Add(map);
                    }
                    //处理子文件夹
                    if (recursive > _recursiveNum)
                    {
                        // Example with recursive = 2: the top call runs at depth 1 and recurses (2
                        // > 1); the nested call runs at depth 2 and lists grandchildren, but 2 > 2
                        // fails, so it goes no deeper. The decrement restores depth 1 for the next
                        // sibling.
                        listUserDirPerm = GetUserDirPerm(token, recursive, temp.FolderId, rootFolderName, permCateList, listUserDirPerm);
                        _recursiveNum -= 1;
                    }
                }
            }

            return listUserDirPerm;
        }

        /// <summary>
        /// Maps member type codes to localized labels: 1 user, 2 department, 4 position, 8 user
        /// group; any other code gets the "other" label.
        /// </summary>
        private string GetMemberTypeName(int MemberType)
        {
            if (MemberType == 1)
            {
                return SR.GetString("user");
            }
            else if (MemberType == 2)
            {
                return SR.GetString("department");
            }
            else if (MemberType == 8)
            {
                return SR.GetString("userGroup");
            }
            else if (MemberType == 4)
            {
                return SR.GetString("position");
            }
            else
            {
                return SR.GetString("other");
            }
        }

        /// <summary>
        /// Appends all children of folderId, then walks into each child while recursive exceeds the
        /// shared depth counter. TopFolderName is the name that display paths are made relative to.
        /// </summary>
        private List<FolderEntity> GetFolderDir(int recursive, int folderId, List<FolderEntity> folderEntryList, string TopFolderName)
        {
            _recursiveNum += 1;

            WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out List<IEDoc2Folder> subFolderList);
            foreach (IEDoc2Folder f in subFolderList)
            {
                FolderEntity model = new FolderEntity().InitFolder(WebsiteUtility.CurrentUserToken, f);
                //处理目录为..\的目录
                TopFolderName = TopFolderName == "" ? model.ParentFolderName : TopFolderName;
                // An empty TopFolderName is first replaced by the child's parent name, and that
                // value is kept for later siblings and deeper calls. The text before the name then
                // becomes "..\", or, when the name leads the path, the name itself becomes the
                // company name.
                string curFolderName = model.FolderNamePath.Substring(0, model.FolderNamePath.IndexOf(TopFolderName));
                if (string.IsNullOrEmpty(curFolderName))
                {
                    model.FolderNamePath = model.FolderNamePath.Replace(TopFolderName, WebsiteUtility.GetCompanyName());
                }
                else
                {
                    model.FolderNamePath = model.FolderNamePath.Replace(curFolderName, "..\\");
                }
                folderEntryList.Add(model);
            }

            // The whole level is added before any recursion. Example: S has children A and B, A
            // has A1 with child A1x, B has B1; with recursive = 3 the list grows as A, B, A1, A1x,
            // B1.
            foreach (IEDoc2Folder subfolder in subFolderList)
            {
                if (recursive > _recursiveNum)
                {
                    folderEntryList = GetFolderDir(recursive, subfolder.FolderId, folderEntryList, TopFolderName);
                    _recursiveNum -= 1;
                }
            }

            return folderEntryList;
        }
        #endregion
    }
}
