/*
 * Turns a user's permission records into dictionaries ready for serialization, and holds simple
 * folder and permission view types. DoSomthing walks the record list, drops the template root
 * entry, and builds one dictionary per record through GetDict. It stores that list and the
 * caller's result code in the shared result dictionary. GetDict looks up each file or folder by id
 * with the current user's token to add a readable path, which Processingpath localizes by
 * rewriting the root segment. RptupmFolderEntity fills its flat folder summary either through two
 * management lookups or straight from a folder info object.
 */
using System;
using System.Collections.Generic;



using System.Text;
using System.IO;
using System.Data;
using System.Security;
using System.Resources;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MelvoZa.Document;
using MelvoZa.Website;
using Newtonsoft.Json.Converters;

namespace MelvoZa.Website.WebControls
{
    public class userName
    {
        public String name;
    }

    public class RptUserPermManagerGetCurFolderPermissionResultViewModel
    {
        public String DirPath;
        public String PermisionName;
        public String UserName;
        public String ValidTime;
        public String ExpiredTime;
        public String StartTime;
        public int PermisionId;
    }


    /// <summary>
    /// Flat folder summary carrying the parent's name and a name-based path next to the ids.
    /// </summary>
    public class RptupmFolderEntity
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public int ParentFolderId { get; set; }

        public string ParentFolderName { get; set; }

        public string FolderNamePath { get; set; }

        /// <summary>
        /// Looks up the parent folder and turns the id-based folder path into a name path. A
        /// missing parent leaves ParentFolderName empty. Returns this so the call can be chained
        /// after construction.
        /// </summary>
        public RptupmFolderEntity InitFolder(IEDoc2Folder folder)
        {
            IEDoc2Folder pFolder;

            WebsiteUtility.Instance.EDoc2FolderManagement.GetParentFolder(WebsiteUtility.CurrentUserToken, folder.ParentFolderId, out pFolder);
            string sFolderNamePath;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out sFolderNamePath);
            FolderId = folder.FolderId;
            FolderName = folder.FolderName;
            ParentFolderId = folder.ParentFolderId;
            ParentFolderName = pFolder == null ? string.Empty : pFolder.FolderName;
            FolderNamePath = sFolderNamePath;

            return this;
        }

        /// <summary>
        /// Copies values directly with no lookups, so the name path is whatever the info object
        /// already holds.
        /// </summary>
        public RptupmFolderEntity InitFolder(EDoc2FolderInfo folder)
        {
            FolderId = folder.Id;
            FolderName = folder.Name;
            ParentFolderId = folder.ParentFolderId;
            ParentFolderName = folder.ParentFolderName;
            FolderNamePath = folder.Path;

            return this;
        }


    }

    /// <summary>
    /// 我的权限
    /// </summary>
    public class RptUserPermRecordManager : WebControls.RichClientControl
    {


        /// <summary>
        /// Skips a record only when its Id equals the template root folder id, whatever its type.
        /// It overwrites any existing "result" and "userPermRecord" entries. An empty record list
        /// still yields an empty "userPermRecord" list.
        /// </summary>
        private void DoSomthing(Dictionary<string, object> result, List<IEDoc2UserPermRecord> listUserPermRecord, int nResult)
        {
            List<Dictionary<string, object>> lstDicts = new List<Dictionary<string, object>>();
            foreach (var record in listUserPermRecord)
            {
                if (record.Id == WebsiteUtility.Instance.TemplateRootFolderId)
                {
                    continue;
                }
                lstDicts.Add(GetDict(record));
            }
            result["result"] = nResult;
            result["userPermRecord"] = lstDicts;
        }

        /// <summary>
        /// Copies every record field under a camel-case key. A "path" key is added only when the
        /// file or folder lookup succeeds, so callers must handle dictionaries without it.
        /// </summary>
        private Dictionary<string, object> GetDict(IEDoc2UserPermRecord record)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["id"] = record.Id;
            dict["type"] = record.Type;
            dict["name"] = record.Name;
            dict["perm"] = record.Perm;
            dict["startTime"] = record.StartTime;
            dict["endTime"] = record.EndTime;
            dict["userId"] = record.UserId;
            dict["permFolders"] = record.PermFolders;
            dict["permFiles"] = record.PermFiles;
            dict["permFileVers"] = record.PermFileVers;
            dict["permFileAttachs"] = record.PermFileAttachs;
            dict["parentFolderId"] = record.ParentFolderId;
            dict["memberType"] = record.MemberType;
            dict["memberId"] = record.MemberId;
            dict["memberName"] = record.MemberName;
            // A Type of 2 is treated as a file. Every other type gets a path only when it matches
            // the folder access type.
            if (record.Type == 2)
            {
                IEDoc2File file;
                if (WebsiteUtility.Instance.DocumentManagement.GetFileById(WebsiteUtility.CurrentUserToken, record.Id, out file)
                   == EDoc2ResultCode.Successful)
                {
                    string filePath;
                    WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out filePath);
                    // The folder name path and the file name are joined with a backslash. For
                    // example, "PublicRoot\Docs" and "a.txt" become "PublicRoot\Docs\a.txt" before
                    // the root segment is localized.
                    dict["path"] = Processingpath(filePath + "\\" + file.FileName);
                }
                //增加快捷方式的属性
                if (file.FileType == (int)EDoc2File.FileTypeEnum.ShortCut)
                {
                    Dictionary<string, object> dictIds = new Dictionary<string, object>();

                    WebsiteUtility.Instance.DocumentManagement.GetShortcut(file.FileId, out dictIds);

                    dict["shortcut"] = dictIds["shortcut"];
                }
            }
            else
            {
                IEDoc2Folder folder;
                if (record.Type == (int)EDoc2AccessType.Folder)
                {
                    if (WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, record.Id, out folder)
                     == EDoc2ResultCode.Successful)
                    {
                        string filePath;
                        WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out filePath);
                        dict["path"] = Processingpath(filePath);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Treats the text before the first backslash as the root name. A path with no backslash is
        /// handled as a single root segment.
        /// </summary>
        private static string Processingpath(string path) {
            string[] pathArr = path.Split(new char[] {'\\'});
            // string.Replace swaps every occurrence of the root text, including any later segment
            // with the same text, for its resource string.
            path = path.Replace(pathArr[0], SR.GetString(pathArr[0]));

            // The public and personal roots are then replaced by the company name or the personal
            // space name.
            if (pathArr[0] == "PublicRoot")
            {
                path = path.Replace(pathArr[0], WebsiteUtility.GetCompanyName());
            }
            else if (pathArr[0] == "PersonalRoot")
            {
                path = path.Replace(pathArr[0], WebsiteUtility.GetPersonalSpaceName());
            }
            return path;
        }
    }
}
