/*
 * Serves the recycle-bin screen. LoadPurgeByCondition reads paging, sort and filter fields from
 * the posted form and asks DocumentManagement for one page of deleted items.
 * GetPurgebinPathNameList then edits those rows in place, turning each internal root path into a
 * display path and attaching shortcut target details. PurgeToRecycle turns comma-separated folder
 * and file id lists into int arrays and asks for those items to be undone from the bin. Both write
 * their outcome into the caller's result dictionary, and GetPurgebinList builds similar display
 * rows, with days left, from folder and file objects.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Data.DataEntities;
using MelvoZa.Data;

using System.IO;
using MelvoZa.Common;
using MelvoZa.Package.Log;
using System.Web;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
    public class PurgeManager : RichClientControl
    {
        /// <summary>
        /// 根据条件查询回收站文档
        /// </summary>
        /// <param name="result"></param>
        protected void LoadPurgeByCondition(Dictionary<string, object> result)
        {
            #region 获取参数
            var token = WebsiteUtility.CurrentUserToken;
            // int.Parse throws when pageNum or pageSize is missing or not numeric, and there is no
            // default here.
            int pageNum = int.Parse((string)Context.Request.Form["pageNum"]);
            int pageSize = int.Parse((string)Context.Request.Form["pageSize"]);

            var userIds = (string)Context.Request.Form["optUserIds"];
            var timeStartStr = (string)Context.Request.Form["optTimeStartStr"];
            var timeEndStr = (string)Context.Request.Form["optTimeEndStr"];
            var objNames = (string)Context.Request.Form["optObjectNames"];

            string orderField = PageHelper.GetRequestValue("orderField");
            object orderDescValue = PageHelper.GetFormValue("orderDesc", false);
            // Whatever GetFormValue returns is turned to text and parsed by Convert.ToBoolean,
            // which accepts only "true" or "false" in any case and throws on other text.
            bool orderDesc = Convert.ToBoolean(orderDescValue.ToString());

            if (userIds != null)
            {
                // Only leading and trailing commas go, so ",3,7," becomes "3,7" and inner commas
                // remain.
                userIds = userIds.Trim(',');
            }
            // An empty or absent date leaves DateTime.MinValue, which is passed on unchanged;
            // .Date drops the time of day, so any given time becomes midnight of that day.
            DateTime timeStart = new DateTime();
            if (!string.IsNullOrEmpty(timeStartStr))
            {
                timeStart = Convert.ToDateTime(timeStartStr).Date;
            }
            DateTime timeEnd = new DateTime();
            if (!string.IsNullOrEmpty(timeEndStr))
            {
                timeEnd = Convert.ToDateTime(timeEndStr).Date;
            }
            #endregion

            int pageCount = -1;
            int totalCount = -1;

            List<Dictionary<string, object>> childFilesAndFolders;
            // The returned rows are dictionaries whose path, Type, name and ExtImg keys are read
            // by GetPurgebinPathNameList.
            int iRtn = WebsiteUtility.Instance.DocumentManagement.GetPagedPurgeBin(token, pageNum, pageSize, orderField, orderDesc, out pageCount, out totalCount, out childFilesAndFolders, userIds, timeStart, timeEnd, objNames);
            // Must run before the list is stored, since it adds ObjPath and shortcut entries to
            // the same dictionaries.
            GetPurgebinPathNameList(childFilesAndFolders);
            result["purge"] = childFilesAndFolders;

            result["result"] = iRtn;
            result["pageCount"] = pageCount;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// 取得路径的名称
        /// </summary>
        /// <param name="childFilesAndFolders"></param>
        private void GetPurgebinPathNameList(List<Dictionary<string, object>> childFilesAndFolders)
        {
            foreach (var item in childFilesAndFolders)
            {
                string objPath = string.Empty;
                // Each row has its own try block, so an error is logged and the loop moves on; a
                // row that fails before ObjPath is assigned is left without that key.
                try
                {
                    string folderPath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(item["path"].ToString(), out folderPath);
                    // For folder rows the name path ends with the folder itself; cutting "\" plus
                    // the name leaves the containing folder, so "PublicRoot\A\B" named "B" becomes
                    // "PublicRoot\A".
                    if (item["Type"].ToString() == ((int)EDoc2AccessType.Folder).ToString())
                    {
                        string FileName = item["name"].ToString();
                        if (folderPath.EndsWith("\\" + FileName))
                        {
                            folderPath = folderPath.Substring(0, folderPath.Length - FileName.Length - 1);
                        }
                    }
                    // Root prefixes become display names: PublicRoot the company name,
                    // PersonalRoot the personal space, Team the team space. Replace changes every
                    // occurrence, not just the first, and needs the trailing backslash, so a
                    // top-level folder trimmed to plain "PublicRoot" keeps that text. Paths with
                    // none of these prefixes get an empty ObjPath.
                    if (folderPath.StartsWith("PublicRoot"))
                    {
                        objPath = folderPath.Replace("PublicRoot\\", WebsiteUtility.GetCompanyName() + "\\");
                    }
                    else if (folderPath.StartsWith("PersonalRoot"))
                    {
                        objPath = folderPath.Replace("PersonalRoot\\", WebsiteUtility.GetPersonalSpaceName() + "\\");
                    }
                    else if (folderPath.StartsWith("Team"))
                    {
                        objPath = folderPath.Replace("Team\\", WebsiteUtility.GetTeamSpaceName() + "\\");
                    }
                    item["ObjPath"] = objPath;

                    // Here Type and ExtImg are cast as boxed ints, unlike the string comparison
                    // above; a failed cast is caught by the handler and logged.
                    if (((int)item["Type"]) == 32)
                    {
                        item["shortcut"] = GetShortcutInfoByFileId((int)item["ExtImg"]);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("GetPurgebinPathNameList", ex.ToString());
                }
            }
        }

        /// <summary>
        /// 获取Purgebin下面的list
        /// </summary>
        /// <param name="childFolders"></param>
        /// <param name="childFiles"></param>
        /// <returns></returns>
        private List<Dictionary<string, object>> GetPurgebinList(List<IEDoc2Folder> childFolders, List<IEDoc2File> childFiles)
        {

            InstanceConfigInfo instanceConfig;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfig);

            // SaveTime is the retention period in days used below to work out how long each item
            // has left.
            bool bolSaveTime = instanceConfig.EnableRecycleDelFile;//是否启动清空时间
            int SaveTime = instanceConfig.RecycleDelFileDefaultSaveTime;//清空时间
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

            if (childFolders != null)
            {
                foreach (IEDoc2Folder folder in childFolders)
                {
                    Dictionary<string, object> rowFolder = new Dictionary<string, object>();
                    string objPath = string.Empty;
                    string folderPath;
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out folderPath);
                    if (folderPath.StartsWith("PublicRoot"))
                    {
                        objPath = folderPath.Replace("PublicRoot\\", WebsiteUtility.GetCompanyName() + "\\");
                    }
                    else if (folderPath.StartsWith("PersonalRoot"))
                    {
                        objPath = folderPath.Replace("PersonalRoot\\", WebsiteUtility.GetPersonalSpaceName() + "\\");
                    }
                    else if (folderPath.StartsWith("Team"))
                    {
                        objPath = folderPath.Replace("Team\\", WebsiteUtility.GetTeamSpaceName() + "\\");
                    }

                    // Days left = purge time plus SaveTime days minus today's midnight; purged at
                    // 10:00 three days ago with SaveTime 30 gives 27 days 10 hours, so ts.Days is
                    // 27. After expiry the value is negative.
                    TimeSpan ts = folder.FolderPurgeTime.AddDays(SaveTime) - DateTime.Now.Date;

                    // The folder_ and file_ prefixes keep ids distinct in one mixed list; ExtImg
                    // keeps the bare numeric id.
                    rowFolder["ObjId"] = "folder_" + folder.FolderId.ToString();
                    rowFolder["ExtImg"] = folder.FolderId;
                    rowFolder["ObjName"] = folder.FolderName;
                    rowFolder["ObjPath"] = objPath;
                    rowFolder["OptUserName"] = folder.FolderPurgeOperatorName;
                    rowFolder["OptTime"] = folder.FolderPurgeTime;
                    rowFolder["PurgeLastDay"] = ts.Days;
                    rowFolder["Type"] = folder.FolderType;
                    rows.Add(rowFolder);
                }
            }

            if (childFiles != null)
            {
                foreach (IEDoc2File file in childFiles)
                {
                    Dictionary<string, object> rowFile = new Dictionary<string, object>();
                    string objPath = string.Empty;
                    string filePath;
                    // File rows use the same root mapping but take the file's name path and no
                    // trailing name is cut off.
                    WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out filePath);
                    if (filePath.StartsWith("PublicRoot"))
                    {
                        objPath = filePath.Replace("PublicRoot\\", WebsiteUtility.GetCompanyName() + "\\");
                    }
                    else if (filePath.StartsWith("PersonalRoot"))
                    {
                        objPath = filePath.Replace("PersonalRoot\\", WebsiteUtility.GetPersonalSpaceName() + "\\");
                    }
                    else if (filePath.StartsWith("Team"))
                    {
                        objPath = filePath.Replace("Team\\", WebsiteUtility.GetTeamSpaceName() + "\\");
                    }

                    TimeSpan ts = file.FilePurgeTime.AddDays(SaveTime) - DateTime.Now.Date;

                    rowFile["ObjId"] = "file_" + file.FileId.ToString();
                    rowFile["ExtImg"] = file.FileId;
                    rowFile["ObjName"] = file.FileName;
                    rowFile["ObjPath"] = objPath;
                    rowFile["OptUserName"] = file.FilePurgeOperatorName;
                    rowFile["OptTime"] = file.FilePurgeTime;
                    rowFile["PurgeLastDay"] = ts.Days;
                    rowFile["Type"] = file.FileType;
                    rows.Add(rowFile);
                }
            }
            return rows;
        }

        /// <summary>
        /// Without a shortcut record the dictionary comes back empty. Otherwise entryId and
        /// entryType are set, and entryName and entryPath come from the target folder or file;
        /// other target types keep an empty entryName and no entryPath.
        /// </summary>
        private Dictionary<string, object> GetShortcutInfoByFileId(int fileId)
        {
            Dictionary<string, object> shortcut = new Dictionary<string, object>();
            DmsShortcutDataEntity d = WebsiteUtility.Instance.DataProviderManager.DmsShortcutDataProvider.SelectByPrimaryKeys(fileId);
            if (d != null)
            {
                shortcut["entryId"] = d.ScObjId;
                shortcut["entryType"] = d.ScObjType;
                shortcut["entryName"] = "";
            }
            else
            {
                return shortcut;
            }
            if (d.ScObjType == (int)EDoc2AccessType.Folder)
            {
                IEDoc2Folder folder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(d.ScObjId, out folder);
                shortcut["entryName"] = folder.FolderName;
                shortcut["entryPath"] = folder.FolderPath;
            }
            else if (d.ScObjType == (int)EDoc2AccessType.File)
            {
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(d.ScObjId, out file);
                shortcut["entryName"] = file.FileName;
                shortcut["entryPath"] = file.FilePath;
            }
            return shortcut;
        }

        /// <summary>
        /// 撤销回收站文档到原路径
        /// </summary>
        /// <param name="result"></param>
        protected void PurgeToRecycle(Dictionary<string, object> result)
        {
            string folders = (string)Context.Request.Form["folders"];
            string files = (string)Context.Request.Form["files"];
            string[] arrFolders;
            string[] arrFiles;
            // Absent or empty fields become empty arrays, so the undo call always receives two
            // arrays.
            if (string.IsNullOrEmpty(folders))
            {
                arrFolders = new string[] { };
            }
            else
            {
                // Split keeps empty pieces, so "1,,2" yields three strings with an empty one in
                // the middle.
                arrFolders = folders.Split(',');
            }
            if (string.IsNullOrEmpty(files))
            {
                arrFiles = new string[] { };
            }
            else
            {
                arrFiles = files.Split(',');
            }

            // Folder and file ids go in one call under the current user's token, and its return
            // code is handed back unchanged as result.
            var iRtn = WebsiteUtility.Instance.DocumentManagement.UndoPurgeBin(WebsiteUtility.CurrentUserToken, CommonFunctions.StringArrayToIntArray(arrFolders), CommonFunctions.StringArrayToIntArray(arrFiles));
            result["result"] = iRtn;
        }
    }
}
