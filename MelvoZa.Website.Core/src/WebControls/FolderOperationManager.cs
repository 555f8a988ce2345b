/*
 * Serves folder listing and permission requests from the rich client. SearchFolderList,
 * SearchFolderList2 and HaveCreateFolderPerm read their inputs from the current HTTP request or
 * form, call the website's document, search or security services, and write the outcome into the
 * caller's result dictionary under fixed keys. SearchFolderList lists a folder's descendants to a
 * requested depth through the folder operation manager, then turns the data entities into plain
 * dictionaries via AddFolderToDict. SearchFolderList2 instead builds a field query string and runs
 * it through the search service. Both fill folderOptCountList, totalCount and result, so the
 * client reads either the same way.
 */
using MelvoZa.Document;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
namespace MelvoZa.Website.WebControls
{
    public class FolderOperationManager : RichClientControl
    {
        public void GetAllRptFolderOperationCount(Dictionary<string, object> result)
        {
        }

        /// <summary>
        /// Maps the leading root keyword of a backslash-separated path to the display name
        /// configured for the current user's language. For example, "PublicRoot\Reports" becomes
        /// the docFuncCompany_ name followed by "\Reports", and other paths come back unchanged.
        /// string.Replace swaps every occurrence of the keyword text, not only the first segment.
        /// </summary>
        private string RptFolderOptCountpath(string path)
        {
            string[] pathParts = path.Split('\\', StringSplitOptions.None);
            // Both names are looked up before the branch, so two configuration reads happen even
            // when the path matches neither root.
            string companyRootName = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncCompany_" + WebsiteUtility.CurUserLanguage, string.Empty);
            string personalRootName = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncPersonal_" + WebsiteUtility.CurUserLanguage, string.Empty);
            if (pathParts[0] == "PublicRoot")
            {
                path = path.Replace(pathParts[0], companyRootName);
            }
            else if (pathParts[0] == "PersonalRoot")
            {
                path = path.Replace(pathParts[0], personalRootName);
            }
            return path;
        }

        /// <summary>
        /// Builds one query clause with a leading space so clauses can be concatenated directly;
        /// for example ("+", "title", "abc") gives " +title:(abc)".
        /// </summary>
        private string GetSearchStr(string str1, string str2, string str3)
        {
            return " " + str1 + str2 + ":(" + str3 + ")";
        }

        /// <summary>
        /// Wraps a search string and its type, history and sort values in a Search XML document;
        /// only the search string sits in a CDATA section, while the other three are inserted as
        /// raw text.
        /// </summary>
        private string GetAllSearchStr(string str1, string str2, string str3, string str4)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Search><SearchCondition><SearchString><![CDATA[" + str1 + "]]></SearchString><SearchType>" + str2 + "</SearchType><SearchHistory>" + str3 + "</SearchHistory><SearchSort>" + str4 + "</SearchSort></SearchCondition></Search>";
        }

        public void SearchFolderList(Dictionary<string, object> result)
        {
            // pageNum is used as given (default 1), unlike SearchFolderList2, which converts it to
            // zero-based.
            int pageIndex = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageNum", "1"));
            int pageSize = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageSize", "10000"));
            string startDate = RequestExtend.Get(Context.Request, "startDate", "");
            string endDate = RequestExtend.Get(Context.Request, "endDate", "");
            string folderIdStr = RequestExtend.Get(Context.Request, "folderId", "-1");
            string personalFolderHidden = RequestExtend.Get(Context.Request, "personalFolderHidden", "false");
            // folderExpandSeries and sortDesc have empty defaults, so if they arrive empty
            // Convert.ToInt32 and Convert.ToBoolean throw a FormatException.
            int folderExpandSeries = Convert.ToInt32(RequestExtend.Get(Context.Request, "folderExpandSeries", ""));
            string sortField = RequestExtend.Get(Context.Request, "sortField", "");
            bool sortDesc = Convert.ToBoolean(RequestExtend.Get(Context.Request, "sortDesc", ""));
            //如果id为空代表根目录
            int totalRecords = 0;
            int folderId;
            // The folderId default is "-1", so only an empty value falls back to the top public
            // folder.
            if (!String.IsNullOrEmpty(folderIdStr))
            {
                folderId = Convert.ToInt32(folderIdStr);
            }
            else
            {
                WebsiteUtility.Instance.DocumentManagement.GetTopPublicFolderId(WebsiteUtility.CurrentUserToken, out folderId);
            }
            //获得当前要操作的文件夹
            MelvoZa.Document.IEDoc2Folder folder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folder);
            System.Collections.Generic.List<MelvoZa.Data.DataEntities.DmsFolderDataEntity> folderList = null;
            // An empty start or end leaves that side of the range open by using the earliest or
            // latest representable date.
            DateTime start = string.IsNullOrEmpty(startDate) ? DateTime.MinValue.Date : DateTime.Parse(startDate);
            DateTime end = string.IsNullOrEmpty(endDate) ? DateTime.MaxValue.Date : DateTime.Parse(endDate);
            // If the folder is not found, folderList stays null and totalRecords stays 0, so the
            // response carries the single placeholder row from AddFolderToDict.
            if (folder != null)
            {
                // With personalFolderHidden true, a folder whose path begins with the "2\" segment
                // is listed from folder 2 through the personal-space query instead of the
                // requested folder; Boolean.Parse throws on anything other than true or false
                // text.
                if (Boolean.Parse(personalFolderHidden) && folder.FolderPath.StartsWith("2\\"))
                {
                    //个人空间隐藏
                    folderId = 2;
                    WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderOperationManager.GetPersonalFolderChildsByDepth(folderId, folderExpandSeries, start, end, pageIndex, pageSize, sortField, sortDesc, ref totalRecords, ref folderList);
                }
                else
                {
                    WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderOperationManager.GetFolderChildsByDepth(folderId, folderExpandSeries, start, end, pageIndex, pageSize, sortField, sortDesc, ref totalRecords, ref folderList);
                }
            }

            //友好型
            List<Dictionary<string, object>> folderOptCountlist = AddFolderToDict(folderList);
            result["folderOptCountList"] = folderOptCountlist;
            result["totalCount"] = totalRecords;
            // result is set to 0 on every path that reaches here, including a folder that was not
            // found.
            result["result"] = 0;
        }

        /// <summary>
        /// [SearchFolderList2]
        /// [text: 搜索文件夹(solr方式)]
        /// </summary>
        public void SearchFolderList2(Dictionary<string, object> result)
        {
            // Subtracting 1 makes the search page zero-based: pageNum 1, the default, requests
            // page 0.
            int pageIndex = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageNum", "1")) - 1;
            int pageSize = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageSize", "10000"));
            int folderExpandSeries = Convert.ToInt32(RequestExtend.Get(Context.Request, "folderExpandSeries", ""));
            string sortField = RequestExtend.Get(Context.Request, "sortField", "");
            bool sortDesc = Convert.ToBoolean(RequestExtend.Get(Context.Request, "sortDesc", ""));

            // 生成Field搜索字符串
            System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
            // Without folderId no parent filter is added, so the query may start with the date
            // clause.
            string folderId = RequestExtend.Get(Context.Request, "folderId");
            if (!string.IsNullOrWhiteSpace(folderId))
            {
                int parentFolderId = Convert.ToInt32(folderId);
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "parentfolderid:{0}", parentFolderId);
            }

            string startDate = RequestExtend.Get(Context.Request, "startDate");
            string endDate = RequestExtend.Get(Context.Request, "endDate");
            // A range is added when either bound is given; the missing bound becomes the earliest
            // or latest DateTime formatted as yyyy-MM-dd, and parsed dates keep only their day
            // part.
            if (!string.IsNullOrWhiteSpace(startDate) || !string.IsNullOrWhiteSpace(endDate))
            {
                if (string.IsNullOrWhiteSpace(startDate))
                {
                    startDate = DateTime.MinValue.ToString("yyyy-MM-dd");
                }
                else
                {
                    startDate = DateTime.Parse(startDate).ToString("yyyy-MM-dd");
                }

                if (string.IsNullOrWhiteSpace(endDate))
                {
                    endDate = DateTime.MaxValue.ToString("yyyy-MM-dd");
                }
                else
                {
                    endDate = DateTime.Parse(endDate).ToString("yyyy-MM-dd");
                }

                sb.AppendFormat(" AND foldercreatetime:[{0} TO {1}]", startDate, endDate);
            }

            string fieldSearch = sb.ToString();
            // When the date clause comes first, its leading " AND" is cut off; Substring(4) keeps
            // the space that followed it, so the query begins with " foldercreatetime:[".
            if (fieldSearch.StartsWith(" AND"))
            {
                fieldSearch = fieldSearch.Substring(4, fieldSearch.Length - 4);
            }

            // folderList starts empty but is passed by ref, so the search may replace it or set it
            // to null, hence the null check below.
            long totalRecords = 0;
            IList<MelvoZa.Document.IEDoc2Folder> folderList = new List<MelvoZa.Document.IEDoc2Folder>();

            //搜索
            WebsiteUtility.Instance.SearchManagement.FolderSearch(fieldSearch, pageIndex, pageSize, ref totalRecords, ref folderList);

            //友好型
            List<Dictionary<string, object>> folderInfoList = new List<Dictionary<string, object>>();
            if (folderList != null && folderList.Count > 0)
            {
                foreach (IEDoc2Folder folder in folderList)
                {
                    Dictionary<string, object> folderInfo = new Dictionary<string, object>();
                    folderInfo["folderId"] = folder.FolderId;

                    folderInfo["folderName"] = folder.FolderName;

                    String folderPath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out folderPath);
                    folderInfo["folderPath"] = MelvoZa.Website.Utils.CommonHelper.ReplacetopFolderName(folderPath);
                    // Search results carry no separate current-level counts, so the sub* and cur*
                    // keys hold the same child counts.
                    folderInfo["subFolderCount"] = folder.FolderChildFoldersCount;
                    folderInfo["subFileCount"] = folder.FolderChildFilesCount;
                    folderInfo["curFolderCount"] = folder.FolderChildFoldersCount;
                    folderInfo["curFileCount"] = folder.FolderChildFilesCount;

                    folderInfo["usedSize"] = folder.FolderSize;
                    folderInfo["maxSize"] = folder.FolderMaxFolderSize;
                    folderInfo["folderCreateTime"] = folder.FolderCreateTime;
                    folderInfoList.Add(folderInfo);
                }
            }

            result["folderOptCountList"] = folderInfoList;
            result["totalCount"] = totalRecords;
            result["result"] = 0;
        }
        #region 内部方法
        /// <summary>
        /// Collects descendants down to level generations into the shared result list: each call
        /// fetches the direct children of parentId, appends them all, then recurses into each child
        /// with one level fewer. Level 1 yields only direct children; level 2 with children A and B
        /// yields A, B, then A's children, then B's children. Level 0 or below still fetches one
        /// generation, because the decrement comes after the fetch.
        /// </summary>
        private List<IEDoc2Folder> GetChildFolder(int parentId, int level, List<IEDoc2Folder> result)
        {
            List<IEDoc2Folder> childs = null;

            WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, parentId, out childs);
            level--;
            if (childs != null)
            {
                result.AddRange(childs);
                if (level > 0)
                {
                    foreach (var item in childs)
                    {
                        GetChildFolder(item.FolderId, level, result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns folder entities into dictionaries whose paths are converted to display names. A
        /// null list yields one row of empty strings under the same keys, while an empty list
        /// yields no rows. Unlike the SearchFolderList2 mapping, no sub* keys are written.
        /// </summary>
        private List<Dictionary<string, object>> AddFolderToDict(List<MelvoZa.Data.DataEntities.DmsFolderDataEntity> folders)
        {
            List<Dictionary<string, object>> folderInfoList = new List<Dictionary<string, object>>();
            //友好型
            if (folders == null)
            {
                Dictionary<string, object> folderInfo = new Dictionary<string, object>();
                folderInfo["folderId"] = "";
                folderInfo["folderName"] = "";
                folderInfo["folderPath"] = "";
                folderInfo["curFolderCount"] = "";
                folderInfo["curFileCount"] = "";
                folderInfo["usedSize"] = "";
                folderInfo["maxSize"] = "";
                folderInfo["folderCreateTime"] = "";
                folderInfoList.Add(folderInfo);
            }
            else
            {
                foreach (MelvoZa.Data.DataEntities.DmsFolderDataEntity folder in folders)
                {
                    Dictionary<string, object> folderInfo = new Dictionary<string, object>();
                    folderInfo["folderId"] = folder.FolderId;
                    folderInfo["folderName"] = folder.FolderName;

                    String folderPath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out folderPath);
                    folderInfo["folderPath"] = MelvoZa.Website.Utils.CommonHelper.ReplacetopFolderName(folderPath);
                    folderInfo["curFolderCount"] = folder.FolderChildFoldersCount;
                    folderInfo["curFileCount"] = folder.FolderChildFilesCount;

                    folderInfo["usedSize"] = folder.FolderSize;
                    folderInfo["maxSize"] = folder.FolderMaxFolderSize;
                    folderInfo["folderCreateTime"] = folder.FolderCreateTime;
                    folderInfoList.Add(folderInfo);
                }
            }
            return folderInfoList;
        }

        #endregion

        /// <summary>
        /// [HaveCreateFolderPerm]
        /// [text: 是否有创建子文件夹的权限]
        /// </summary>
        public void HaveCreateFolderPerm(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            string userToken = WebsiteUtility.CurrentUserToken;

            // havePerm is set to false before the try, so any exception in the user or folder
            // lookup leaves the answer false; only the exception message is logged.
            result["havePerm"] = false;
            try
            {
                int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(userToken);

                //获取当前文件夹
                IEDoc2Folder folder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folder);
                // The check passes the mask 0x40 and counts a return of 0 as granted; a folder
                // that is not found also leaves false.
                if (folder != null && WebsiteUtility.Instance.DocumentManagement.NewCheckFolderPermission(userId, folder, 0x40) == 0)
                {
                    result["havePerm"] = true;
                }

            }
            catch (Exception ex)
            {
                MelvoZa.Package.Log.LogManager.Error("Website.Core.FolderOperationManager.HaveCreateFolderPerm: ", ex.Message, null);
            }
        }
    }
}
