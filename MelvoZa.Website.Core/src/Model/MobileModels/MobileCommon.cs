/*
 * Static helpers that turn document-service data into FileModel, FolderModel, list-settings,
 * search-result and info-item models. The dictionary parsers (ParseFileList and ParseFolderList,
 * through ParseFileEntity and ParseFolderEntity) read keys with GetValue, which falls back to type
 * defaults. ParseFile and ParseFolder instead copy properties from IEDoc2File and IEDoc2Folder
 * objects. Both paths make extra calls through WebsiteUtility.Instance to fill parent folder
 * names, backslash-separated name paths, shortcut targets and permission values. Shortcut files
 * resolve their target, and folder targets go through ParseFolder. Several of these calls sit in
 * try blocks that return the partly filled model when an exception is thrown.
 */
using MelvoZa.Document;
using MelvoZa.Website.Core.Model.MobileModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;

namespace MelvoZa.Website.Model.MobileModels
{
    public class MobileCommon
    {
        /// <summary>
        /// Maps each dictionary, in order, to a FileModel through ParseFileEntity and passes the
        /// token along. A null or empty input gives a new empty list rather than null.
        /// </summary>
        public static List<FileModel> ParseFileList(string token, List<Dictionary<string, object>> fileDic)
        {
            if (fileDic == null)
            {
                return new List<FileModel>();
            }
            if (fileDic.Count == 0)
            {
                return new List<FileModel>();
            }
            List < FileModel > result = new List<FileModel>();
            foreach(Dictionary<string,object> dic in fileDic)
            {
                result.Add(ParseFileEntity(token, dic));
            }
            return result;
        }
        /// <summary>
        /// Works like ParseFileList for folders: one FolderModel per dictionary, built through
        /// ParseFolderEntity.
        /// </summary>
        public static List<FolderModel> ParseFolderList(string token, List<Dictionary<string, object>> folderDic)
        {
            if (folderDic == null)
            {
                return new List<FolderModel>();
            }
            if (folderDic.Count == 0)
            {
                return new List<FolderModel>();
            }
            List<FolderModel> result = new List<FolderModel>();
            foreach (Dictionary<string, object> dic in folderDic)
            {
                result.Add(ParseFolderEntity(token, dic));
            }
            return result;
        }
        /// <summary>
        /// Builds a FolderModel from a dictionary of service fields, read by key. A key that is
        /// missing or null leaves its property at the type default, for example 0 for FolderId or
        /// false for IsFavorite. FolderNamePath is filled only when a folder with that id is found.
        /// </summary>
        public static FolderModel ParseFolderEntity(string token,Dictionary<string,object> folder)
        {
            FolderModel model = new FolderModel()
            {
                FolderId= GetValue<int>(folder, "id"),
                FolderName=GetValue<string>(folder,"name"),
                FolderCode= GetValue<string>(folder, "code"),
                FolderPath= GetValue<string>(folder, "path"),
                ParentFolderId= GetValue<int>(folder, "parentFolderId"),
                FolderChildFilesCount= GetValue<int>(folder, "childFileCount"),
                FolderChildFoldersCount= GetValue<int>(folder, "childFolderCount"),
                FolderSize= GetValue<long>(folder, "size"),
                FolderMaxFolderSize= GetValue<long>(folder, "maxFolderSize"),
                FolderCreateTime= GetValue<DateTime>(folder, "createTime"),
                FolderModifyTime= GetValue<DateTime>(folder, "modifyTime"),
                FolderCreateOperator= GetValue<int>(folder, "creatorId"),
                FolderCreateOperatorName= GetValue<string>(folder, "creatorName"),
                FolderModifyOperator= GetValue<int>(folder, "editorId"),
                FolderModifyOperatorName= GetValue<string>(folder, "editorName"),
                FolderState= GetValue<int>(folder, "state"),
                FolderType= GetValue<int>(folder, "folderType"),
                FolderRemark= GetValue<string>(folder, "remark"),
                FolderPermData= GetValue<int>(folder, "permission"),
                IsFavorite= GetValue<bool>(folder, "isfavorite"),
                DiscussCount= GetValue<int>(folder, "commentcount")
            };
            // This lookup uses the id-only overload, which returns an IEDoc2Folder rather than the
            // EDoc2FolderInfo read in ParseFileEntity.
            IEDoc2Folder f;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(model.FolderId, out f);
            if(f!=null)
            {
                string namewithpath = "";
                string tmp2 = f.FolderPath;
                // FolderPath holds backslash-separated folder ids. Each id is looked up and its
                // name appended with a trailing backslash, so a path 1\5\12 turns into three names
                // joined by backslashes. Every segment must parse as an int and name an existing
                // folder. Otherwise int.Parse or the FolderName read throws, and nothing here
                // catches it.
                string[] info = tmp2.Split(new char[] { '\\' });
                foreach (var item in info)
                {
                    IEDoc2Folder f2 = null;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(item), out f2);
                    namewithpath = namewithpath + f2.FolderName + "\\";
                }
                // Split always yields at least one segment, so the loop runs at least once and the
                // string ends with one surplus backslash. Dropping the last character removes it.
                namewithpath = namewithpath.Substring(0, namewithpath.Length - 1);
                model.FolderNamePath = namewithpath;
            }
            return model;
        }
        /// <summary>
        /// Builds a FileModel from a dictionary of service fields, reading each key through
        /// GetValue so that missing or null entries keep default values. It also adds the parent
        /// folder's name and, for shortcuts, details of the target entry. This can mean several
        /// service calls per file.
        /// </summary>
        public static FileModel ParseFileEntity(string token,Dictionary<string,object> file)
        {
            FileModel model = new FileModel()
            {
                FileId = GetValue<int>(file, "id"),
                FileName= GetValue<string>(file, "name"),
            };
            // GetExtension keeps the leading dot, so "plan.docx" gives ".docx". A name without an
            // extension gives an empty string, and a null name gives null.
            model.FileExtName = System.IO.Path.GetExtension(model.FileName);
            model.FileCurCode = GetValue<string>(file, "code");
            model.FilePath = GetValue<string>(file, "path");
            model.ParentFolderId = GetValue<int>(file, "parentFolderId");
            // Only positive parent ids are looked up, and this lookup uses the caller's token. If
            // no folder comes back, ParentFolderName stays unset.
            if (model.ParentFolderId>0)
            {
                EDoc2FolderInfo f;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, model.ParentFolderId, out f);
                if (f != null)
                {
                    model.ParentFolderName = f.Name;
                }
            }
            model.FileLastSize = GetValue<long>(file, "size");
            model.FileCurSize = GetValue<long>(file, "curSize");
            model.FileCreateTime = GetValue<DateTime>(file, "createTime");
            model.FileModifyTime = GetValue<DateTime>(file, "modifyTime");
            model.FileCreateOperator = GetValue<int>(file, "creatorId");
            model.FileCreateOperatorName = GetValue<string>(file, "creatorName");
            model.FileModifyOperator = GetValue<int>(file, "editorId");
            model.FileModifyOperatorName = GetValue<string>(file, "editorName");
            model.FileState = GetValue<int>(file, "state");
            model.FileRemark = GetValue<string>(file, "remark");
            model.FileCurVerId = GetValue<int>(file, "curVerId");
            model.FileCurVerNumStr = GetValue<string>(file, "curVerNumStr");
            model.FileType = GetValue<int>(file, "fileType");
            model.FileCurrentOperatorId = GetValue<int>(file, "currentOperatorId");
            model.FileCurrentOperatorName = GetValue<string>(file, "currentOperatorName");
            model.CurrentOperator = GetValue<string>(file, "currentOperator");
            model.FileLastVerId = GetValue<int>(file, "lastVerId");
            model.FileLastVerNumStr = GetValue<string>(file, "lastVerNumStr");
            model.IsDeleted = GetValue<bool>(file, "isDeleted");
            model.FilePermData = GetValue<int>(file, "permission");
            model.IsFavorite = GetValue<bool>(file, "isfavorite");
            model.CommentCount = GetValue<int>(file, "commentcount");
            model.FileArchiveTime = GetValue<DateTime>(file, "archiveTime");
            // FileType 32 is handled as a shortcut: its target is read from the shortcut service,
            // and either a folder path or a file name is copied onto the model.
            if (model.FileType == 32)
            {
                // Everything in this block runs under a catch that swallows any exception. A
                // failed shortcut lookup therefore still returns the model, with the shortcut
                // fields set so far.
                try
                {
                    Dictionary<string, object> dic = null;
                    int reouce = WebsiteUtility.Instance.DocumentManagement.GetShortcut(model.FileId, out dic);
                    
                    // A zero return code is treated as success. The result must then hold a
                    // "shortcut" dictionary with entryId and entryType.
                    if (reouce == 0 && dic.Count > 0)
                    {
                        Dictionary<string, object> dicInfo = (Dictionary<string, object>)dic["shortcut"];
                        model.ShortCutEntryId = Convert.ToInt32(dicInfo["entryId"]);
                        // entryId goes through Convert.ToInt32 and so accepts any convertible
                        // number. entryType is unboxed directly and must be a boxed int; any other
                        // type throws and ends the block through the catch.
                        model.ShortCutType = (int)dicInfo["entryType"];
                        // entryType 1 resolves a folder target through ParseFolder, using the
                        // current user's token rather than the token parameter, and gives its id
                        // path and name path. Any other value resolves a file and takes only its
                        // name.
                        if (model.ShortCutType == 1)
                        {
                            IEDoc2Folder folderInfo = null;
                            reouce = WebsiteUtility.Instance.DocumentManagement.GetFolderById(model.ShortCutEntryId, out folderInfo);
                            if (reouce == 0)
                            {
                                FolderModel fm = ParseFolder(folderInfo, WebsiteUtility.CurrentUserToken);
                                model.ShortCutPath = fm.FolderPath;
                                model.ShortCutNamePath = fm.FolderNamePath;
                            }
                        }
                        else
                        {
                            IEDoc2File fileInfo = null;
                            reouce = WebsiteUtility.Instance.DocumentManagement.GetFileById(model.ShortCutEntryId, out fileInfo);
                            if (reouce == 0)
                            {
                                model.ShortCutEntryName = fileInfo.FileName;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return model;
        }
        /// <summary>
        /// Builds a FileModel from an IEDoc2File and returns null for a null file. Unlike
        /// ParseFileEntity, it also fills the relative path, deletion details, the security level
        /// and a permission value computed for the current user.
        /// </summary>
        public static FileModel ParseFile(IEDoc2File file,string token)
        {
            if(file==null)
            {
                return null;
            }
            FileModel model = new FileModel()
            {
                FileArchiveOperator = file.FileArchiveOperator,
                FileArchiveTime = file.FileArchiveTime,
                FileCreateOperator = file.FileCreateOperator,
                FileCreateOperatorName = file.FileCreateOperatorName,
                FileCreateTime = file.FileCreateTime,
                FileCreateType = file.FileCreateType,
                FileCurCode = file.FileCurCode,
                FileCurRemark = file.FileCurRemark,
                FileCurrentOperatorId = file.FileCurrentOperatorId,
                FileCurrentOperatorName = file.FileCurrentOperatorName,
                FileCurSize = file.FileCurSize,
                FileCurVerId = file.FileCurVerId,
                FileCurVerNumStr = file.FileCurVerNumStr,
                FileExtName = file.FileExtName,
                FileId = file.FileId,
                FileLastCode = file.FileLastCode,
                FileLastRemark = file.FileLastRemark,
                FileLastSize = file.FileLastSize,
                FileLastVerId = file.FileLastVerId,
                FileLastVerNumStr = file.FileLastVerNumStr,
                FileModifyOperator = file.FileModifyOperator,
                FileModifyOperatorName = file.FileModifyOperatorName,
                FileModifyTime = file.FileModifyTime,
                FileName = file.FileName,
                FilePath = file.FilePath,
                FileState = file.FileState,
                FileTotalSize = file.FileTotalSize,
                ParentFolderId = file.ParentFolderId
            };
            // Shortcut handling matches ParseFileEntity, but an exception here returns the model
            // at once. On that path the parent folder name, security level, relative path,
            // FileType, FileRemark, deletion fields and permission stay at their defaults.
            if (file.FileType==32)
            {
                try
                {
                    Dictionary<string, object> dic = null;
                    int reouce = WebsiteUtility.Instance.DocumentManagement.GetShortcut(file.FileId, out dic);
                    if (reouce == 0 && dic.Count > 0)
                    {
                        Dictionary<string, object> dicInfo = (Dictionary<string, object>)dic["shortcut"];
                        model.ShortCutEntryId = Convert.ToInt32(dicInfo["entryId"]);
                        model.ShortCutType = (int)dicInfo["entryType"];
                        if(model.ShortCutType==1)
                        {
                            IEDoc2Folder folderInfo = null;
                            reouce = WebsiteUtility.Instance.DocumentManagement.GetFolderById(model.ShortCutEntryId, out folderInfo);
                            if (reouce == 0)
                            {
                                FolderModel fm = ParseFolder(folderInfo, WebsiteUtility.CurrentUserToken);
                                model.ShortCutPath = fm.FolderPath;
                                model.ShortCutNamePath = fm.FolderNamePath;
                            }
                        }
                        else
                        {
                            IEDoc2File fileInfo = null;
                            reouce = WebsiteUtility.Instance.DocumentManagement.GetFileById(model.ShortCutEntryId, out fileInfo);
                            if (reouce == 0)
                            {
                                model.ShortCutEntryName = fileInfo.FileName;
                            }
                        }
                        
                    }
                }
                catch(Exception ex)
                {
                    return model;
                }
            }
            // Here any non-zero parent id is looked up, through the id-only overload, and that
            // folder's FolderName is used.
            if (file.ParentFolderId!=0)
            {
                IEDoc2Folder folder = null;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out folder);
                if (folder != null)
                {
                    model.ParentFolderName = folder.FolderName;
                }
            }

            model.SecurityLevelId = file.SecurityLevelId;
            string strRelativePath = null;
            // GetFileNamePath turns the stored FilePath into the value kept as FileRelativePath.
            // Whatever it leaves in the out variable, null included, is stored as it is.
            WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out strRelativePath);
            model.FileRelativePath = strRelativePath;
            model.FileType = file.FileType;
            model.FileRemark = file.FileRemark;
            model.IsDeleted = file.IsDeleted;
            // Deletion time and operator are copied only for deleted files; otherwise they keep
            // their defaults.
            if(file.IsDeleted)
            {
                model.FileDeletedTime = file.FileDeleteTime;
                model.FileDeletedBy = file.FileDeleteOperatorName;
            }
            model.FileCreateOperatorName = file.FileCreateOperatorName;
            model.FileModifyOperatorName = file.FileModifyOperatorName;
            model.FileLastVerExtName = file.FileLastVerExtName;
            // The permission value is computed for WebsiteUtility.CurrentUserToken, not for the
            // token parameter. If the call throws, the model is returned without FilePermData, so
            // both exits return the same model.
            try {
                int permValue;
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(WebsiteUtility.CurrentUserToken, file.FileId,out permValue, "");
                {
                    model.FilePermData = permValue;
                
                }
            }catch(Exception ex)
            {
                return model;
            }
            return model;
        }
        /// <summary>
        /// Builds a FolderModel from an IEDoc2Folder and returns null for a null folder. The name
        /// path is built first, the same way as in ParseFolderEntity and outside any try, so a bad
        /// path segment throws to the caller. FolderRelativePath is always set to an empty string.
        /// </summary>
        public static FolderModel ParseFolder(IEDoc2Folder folder,string token)
        {
            if(folder==null)
            {
                return null;
            }
            string namewithpath = "";
            string tmp2 = folder.FolderPath;
            string[] info = tmp2.Split(new char[] { '\\' });
            foreach (var item in info)
            {
                IEDoc2Folder f2 = null;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(item), out f2);
                namewithpath = namewithpath + f2.FolderName + "\\";
            }
            namewithpath = namewithpath.Substring(0, namewithpath.Length - 1);
            FolderModel model = new FolderModel()
            {
                FolderAlertSize = folder.FolderAlertSize,
                FolderArchiveOperator = folder.FolderArchiveOperator,
                FolderArchiveTime = folder.FolderArchiveTime,
                FolderChildFilesCount = folder.FolderChildFilesCount,
                FolderChildFoldersCount = folder.FolderChildFoldersCount,
                FolderCode = folder.FolderCode,
                FolderCreateOperator = folder.FolderCreateOperator,
                FolderCreateOperatorName = folder.FolderCreateOperatorName,
                FolderCreateTime = folder.FolderCreateTime,
                FolderForbiddenFileExtensions = folder.FolderForbiddenFileExtensions,
                FolderId = folder.FolderId,
                FolderLockCount = folder.FolderLockCount,
                FolderMaxFileSize = folder.FolderMaxFileSize,
                FolderMaxFolderSize = folder.FolderMaxFolderSize,
                FolderModifyOperator = folder.FolderModifyOperator,
                FolderModifyOperatorName = folder.FolderModifyOperatorName,
                FolderModifyTime = folder.FolderModifyTime,
                FolderName = folder.FolderName,
                FolderPath = folder.FolderPath,
                FolderNamePath = namewithpath,
                FolderSize = folder.FolderSize,
                FolderSortOrder = folder.FolderSortOrder,
                FolderState = folder.FolderState,
                FolderRelativePath="",
                FolderType=folder.FolderType,
                ParentFolderId=folder.ParentFolderId
            };
            model.IsDeleted = folder.IsDeleted;
            if(folder.IsDeleted)
            {
                // FolderDeleteTime is nullable; a missing value becomes default(DateTime), which
                // is DateTime.MinValue.
                model.FolderDeletedTime = folder.FolderDeleteTime.GetValueOrDefault();
                model.FolderDeletedBy = folder.FolderDeleteOperatorName;
            }
            model.FolderCreateOperatorName = folder.FolderCreateOperatorName;
            model.FolderModifyOperatorName = folder.FolderModifyOperatorName;
            // The permission is computed with the token parameter. If CalculatePermission throws,
            // the model is still returned, only without FolderPermData.
            try
            {
                int permValue = 0;
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out permValue);
                {
                    model.FolderPermData = permValue;

                }
                return model;
            }
            catch (Exception ex)
            {
                return model;
            }
        }
        /// <summary>
        /// Reads paging and view settings from a dictionary. Each key is optional, and a missing
        /// one leaves its property at the default. Present values are parsed from their string
        /// form, so a non-numeric value throws FormatException, a null value throws on ToString,
        /// and a null dictionary throws on ContainsKey.
        /// </summary>
        public static DocListSettingsModel ParseSetting(Dictionary<string,object> input)
        {
            DocListSettingsModel model = new DocListSettingsModel();
            if(input.ContainsKey("docViewId"))
            {
                model.DocViewId = int.Parse(input["docViewId"].ToString());
            }
            if (input.ContainsKey("pageNum"))
            {
                model.PageNum = int.Parse(input["pageNum"].ToString());
            }
            if (input.ContainsKey("pageSize"))
            {
                model.PageSize = int.Parse(input["pageSize"].ToString());
            }
            if (input.ContainsKey("totalCount"))
            {
                model.TotalCount = int.Parse(input["totalCount"].ToString());
            }
            // ViewMode is also taken from docViewId, as a string, so docViewId 3 gives DocViewId 3
            // and ViewMode "3".
            if (input.ContainsKey("docViewId"))
            {
                model.ViewMode = input["docViewId"].ToString();
            }
            return model;
        }
        /// <summary>
        /// Copies a DocListInfo through its IDocListInfo view into a SearchResult, casting each
        /// member to the concrete dictionary or list type. A member of another runtime type throws
        /// InvalidCastException, while a null member stays null. InfoItems goes through
        /// ParseInfoItem, which needs a non-null list.
        /// </summary>
        public static SearchResult ConverFileSearchResult(DocListInfo input,string token)
        {
            IDocListInfo info = input;
            SearchResult result = new SearchResult()
            {
                ArchiveStrategy=(Dictionary<string,object>)info.ArchiveStrategy,
                EnabledOutSend=info.EnabledOutSend,
                FilesInfo = (List<Dictionary<string,object>>)info.FilesInfo,
                FoldersInfo = (List<Dictionary<string,object>>)info.FoldersInfo,
                InfoItems = ParseInfoItem(info.InfoItems),
                IsArchive=info.IsArchive,
                MustOnline = info.MustOnline,
                ProcessStrategy = (List<Dictionary<string,object>>)info.ProcessStrategy,
                SecurityEnable=info.SecurityEnable,
                Settings= (Dictionary<string,object>)info.Settings
            };
            
            return result;
        }
        /// <summary>
        /// Copies DataType, Name, Remark and Title of each item, keeping their order. A null list
        /// throws on Count.
        /// </summary>
        public static List<DocInfoItemModel> ParseInfoItem(List<DocInfo.DocInfoItem> input)
        {
            List<DocInfoItemModel> result = new List<DocInfoItemModel>();
            for (int i = 0; i < input.Count; i++)
            {
                result.Add(new DocInfoItemModel() {
                    DataType = input[i].DataType,
                    Name = input[i].Name,
                    Remark = input[i].Remark,
                    Title = input[i].Title
                });
            }
            return result;
        }

        /// <summary>
        /// Reads a dictionary value as T. A missing key or a null value gives default(T), such as
        /// 0, false or null. Otherwise Convert.ChangeType converts it: a boxed long 42 read as int
        /// gives 42, and the string "15" read as int gives 15. An out-of-range number throws
        /// OverflowException, an unconvertible value throws InvalidCastException or
        /// FormatException, and a null dictionary throws on ContainsKey.
        /// </summary>
        public static T GetValue<T>(Dictionary<string, object> dict, string key)
        {
            T result = default(T);
            if (dict.ContainsKey(key))
            {
                object v = dict[key];
                if (v != null)
                {
                    result = (T)Convert.ChangeType(v, typeof(T));
                }
            }
            return result;
        }
    }
}
