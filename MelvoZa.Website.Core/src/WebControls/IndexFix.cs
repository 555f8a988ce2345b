/*
 * Exposes search-index maintenance operations as handlers that each take a shared result
 * dictionary, read their input from the current request's form, call the search, document, file or
 * metadata managers on WebsiteUtility.Instance, and write plain values back under keys such as
 * "result", "filelist" and "totalCount". Paged list handlers parse pageNum and pageSize, fetch one
 * page of files, file versions or folders, and turn each entity into a dictionary through
 * GetFileDict, GetFileVerDic or GetFolderDict. Reindex handlers move files into the Waiting or
 * NotSupport index state and, for Waiting files, post a RestoreOperationMessage to the
 * application's instance message channel. Index-record handlers pick a file, file-content or
 * folder variant from the objType code 1, 2 or 3.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Website.Core;
using MelvoZa.Api;
using MelvoZa.FileContent;
using MelvoZa.Document;
using System.Collections;
using MelvoZa.Website.Core.Utils;
using MelvoZa.Search;
using Newtonsoft.Json;
using MelvoZa.Common;
using MelvoZa.Package.ElasticSearch;
using MelvoZa.MetaData;
using MelvoZa.Form.Core.Api;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.FDFS;
using System.Threading.Tasks;
using MelvoZa.Message;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Holds no fields of its own. Request input comes from the inherited Context, and the current
    /// user's token and identity come from static WebsiteUtility members, so every handler depends
    /// on being called inside a live request.
    /// </summary>
    public class IndexFix : RichClientControl
    {
        /// <summary>
        /// Lists one page of files returned by SearchManagement.GetCurIndexFailedFileList for the
        /// current user, in the same "filelist"/"totalCount" shape as the other list handlers.
        /// </summary>
        protected void GetCurIndexFailedFileList(Dictionary<string, object> result)
        {
            // A missing or non-numeric pageNum falls back to 1 and pageSize to 50, so "abc" gives
            // page 1. Numeric values such as 0 or -5 pass TryParse and reach the service
            // unchanged.
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            List<IEDoc2File> files;
            int totalCount;
            // The service fills both out parameters; files is only walked when the return code is
            // 0, so the loop never depends on what files holds after a failure.
            int ret = WebsiteUtility.Instance.SearchManagement.GetCurIndexFailedFileList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out files);
            if (ret == 0)
            {

                foreach (IEDoc2File file in files)
                {
                    // GetFileDict returns null for a null entry, and that check keeps null holes
                    // in the service list out of the response.
                    Dictionary<string, object> dicFile = GetFileDict(file);
                    if (dicFile != null)
                    {
                        fileList.Add(dicFile);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            // Reports 0 whatever ret was, so a failed lookup shows up to the client only as an
            // empty list with the totalCount the service wrote.
            result["result"] = 0;
        }

        /// <summary>
        /// Same paging and conversion as the failed-file list, but for files in the waiting state,
        /// and unlike that handler it passes the service's return code through to "result".
        /// </summary>
        protected void GetCurIndexWaitingFileList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();

            List<IEDoc2File> files;
            int totalCount;
            int ret = WebsiteUtility.Instance.SearchManagement.GetCurIndexWaitingFileList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out files);

            if (ret == 0)
            {
                foreach (IEDoc2File file in files)
                {
                    Dictionary<string, object> dicFile = GetFileDict(file);
                    if (dicFile != null)
                    {
                        fileList.Add(dicFile);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = ret;
        }
        /// <summary>
        /// Resets the index state of every file in one service call; the client gets only the
        /// service return code.
        /// </summary>
        protected void ChangeCurIndexAllFile(Dictionary<string, object> result)
        {

            int ret = WebsiteUtility.Instance.SearchManagement.ChangeCurIndexAllFile(WebsiteUtility.CurrentUserToken);
            result["result"] = ret;
        }
        /// <summary>
        /// Applies ChangeCurIndexFile to each id in a comma-separated "fileIds" form value. The
        /// field must be present, because Split is called on it directly.
        /// </summary>
        protected void ChangeCurIndexFile(Dictionary<string, object> result)
        {
            string strFileIds = Context.Request.Form["fileIds"];

            string[] fileIds = strFileIds.Split(',');
            int ret = 0;
            // Pieces that are not integers, such as an empty piece from a trailing comma, are
            // skipped. ret keeps only the code of the last id handled, and stays 0 if no piece
            // parses.
            foreach (string strFileId in fileIds)
            {
                int fileId;
                if (int.TryParse(strFileId, out fileId))
                {
                    ret = WebsiteUtility.Instance.SearchManagement.ChangeCurIndexFile(WebsiteUtility.CurrentUserToken, fileId);
                }
            }
            result["result"] = ret;
        }
        /// <summary>
        /// Lists failed file versions rather than files, so each entry goes through GetFileVerDic
        /// and carries version fields instead of the "type"/"id" keys used for files and folders.
        /// </summary>
        protected void GetVerIndexFailedFileList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            List<IEDoc2FileVer> files;
            int totalCount;
            int ret = WebsiteUtility.Instance.SearchManagement.GetVerIndexFailedFileList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out files);
            if (ret == 0)
            {

                foreach (IEDoc2FileVer file in files)
                {
                    // GetFileVerDic has no null check, so a null entry from the service reaches a
                    // member access there instead of being dropped as in the file and folder
                    // lists.
                    Dictionary<string, object> dicFile = GetFileVerDic(file);
                    if (dicFile != null)
                    {
                        fileList.Add(dicFile);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        /// <summary>
        /// Waiting-state counterpart of GetVerIndexFailedFileList, with the same defaults,
        /// conversion and constant 0 result.
        /// </summary>
        protected void GetVerIndexWaitingFileList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();

            List<IEDoc2FileVer> files;
            int totalCount;
            int ret = WebsiteUtility.Instance.SearchManagement.GetVerIndexWaitingFileList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out files);

            if (ret == 0)
            {
                foreach (IEDoc2FileVer file in files)
                {
                    Dictionary<string, object> dicFile = GetFileVerDic(file);
                    if (dicFile != null)
                    {
                        fileList.Add(dicFile);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }
        /// <summary>
        /// Version-level twin of ChangeCurIndexFile: same "fileIds" parsing and last-call-wins
        /// return code, but it calls ChangeVerIndexFile for each id.
        /// </summary>
        protected void ChangeVerIndexFile(Dictionary<string, object> result)
        {
            string strFileIds = Context.Request.Form["fileIds"];

            string[] fileIds = strFileIds.Split(',');
            int ret = 0;
            foreach (string strFileId in fileIds)
            {
                int fileId;
                if (int.TryParse(strFileId, out fileId))
                {
                    ret = WebsiteUtility.Instance.SearchManagement.ChangeVerIndexFile(WebsiteUtility.CurrentUserToken, fileId);
                }
            }
            result["result"] = ret;
        }
        /// <summary>
        /// Version-level twin of ChangeCurIndexAllFile, returning the single service code.
        /// </summary>
        protected void ChangeVerIndexAllFile(Dictionary<string, object> result)
        {

            int ret = WebsiteUtility.Instance.SearchManagement.ChangeVerIndexAllFile(WebsiteUtility.CurrentUserToken);
            result["result"] = ret;
        }
        /// <summary>
        /// Lists folders whose index failed, reusing the "filelist" key so the client can render
        /// folders and files with one table; GetFolderDict tags each entry with type 1.
        /// </summary>
        protected void GetIndexFailedFolderList(Dictionary<string, object> result)
        {

            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }

            int totalCount;
            List<IEDoc2Folder> folders;
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            int ret = WebsiteUtility.Instance.SearchManagement.GetIndexFailedFolderList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out folders);
            if (ret == 0)
            {
                foreach (IEDoc2Folder folder in folders)
                {
                    Dictionary<string, object> dicFolder = GetFolderDict(folder);
                    if (dicFolder != null)
                    {
                        fileList.Add(dicFolder);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        /// <summary>
        /// Waiting-state counterpart of GetIndexFailedFolderList, with the same defaults and
        /// constant 0 result.
        /// </summary>
        protected void GetIndexWaitingFolderList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }

            int totalCount;
            List<IEDoc2Folder> folders;
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            int ret = WebsiteUtility.Instance.SearchManagement.GetIndexWaitingFolderList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out folders);
            if (ret == 0)
            {
                foreach (IEDoc2Folder folder in folders)
                {
                    Dictionary<string, object> dicFolder = GetFolderDict(folder);
                    if (dicFolder != null)
                    {
                        fileList.Add(dicFolder);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }
        protected void ChangeVerIndexFolder(Dictionary<string, object> result)
        {
           int folderId=0;
            WebsiteUtility.Instance.SearchManagement.ChangeFolderIndex(WebsiteUtility.CurrentUserToken, folderId);
        }

        /// <summary>
        /// Builds the client view of one file version. The creator id is kept in "createOperatorId"
        /// and the resolved display name in "createOperator".
        /// </summary>
        protected Dictionary<string, object> GetFileVerDic(IEDoc2FileVer fileVer)
        {
            Dictionary<string, object> dicFile = new Dictionary<string, object>();
            dicFile["dirId"] = fileVer.Dir_Id;
            // The creator's name comes from the organisation user service; when it returns no
            // BasicInfo the name is written as an empty string, so the key is set in both cases.
            MelvoZa.Dto.Org.BasicInfo createoperator = OrgServiceFactory.UserService.GetBasicInfo(fileVer.File_CreateOperator);
            if (createoperator != null)
                dicFile["createOperator"] = createoperator.Name;
            else
                dicFile["createOperator"] = "";
            dicFile["createOperatorId"] = fileVer.File_CreateOperator;
            dicFile["createTime"] = fileVer.File_CreateTime;
            dicFile["createType"] = fileVer.File_CreateType;
            dicFile["remark"] = fileVer.File_Remark;
            dicFile["fileSize"] = fileVer.File_Size;
            dicFile["subVerNum"] = fileVer.File_SubVerNum;
            dicFile["verCode"] = fileVer.File_VerCode;
            dicFile["fileVerId"] = fileVer.File_VerId;
            dicFile["verNum"] = fileVer.File_VerNum;
            dicFile["name"] = fileVer.File_VerName;
            dicFile["extName"] = fileVer.File_VerExtName;
            return dicFile;
        }

        /// <summary>
        /// Converts a folder for list display, returning null for a null input so callers can skip
        /// it. It costs one extra folder lookup per entry to resolve the parent's name.
        /// </summary>
        protected Dictionary<string, object> GetFolderDict(IEDoc2Folder folder)
        {
            if (folder == null) return null;
            Dictionary<string, object> dicFile = new Dictionary<string, object>();
            // Type 1 marks a folder and GetFileDict uses type 2 for a file, which lets a client
            // tell entries apart in a mixed "filelist".
            dicFile["type"] = 1;
            dicFile["id"] = folder.FolderId;
            dicFile["name"] = folder.FolderName;
            dicFile["size"] = folder.FolderSize;
            dicFile["createTime"] = folder.FolderCreateTime;
            int createOperator = folder.FolderCreateOperator;
            dicFile["creatorId"] = createOperator;
            dicFile["creatorName"] = folder.FolderCreateOperatorName;
            dicFile["code"] = folder.FolderCode;
            dicFile["state"] = folder.FolderState;
            dicFile["modifyTime"] = folder.FolderModifyTime;
            dicFile["securityLevel"] = folder.SecurityLevelId;
            dicFile["childFolderCount"] = folder.FolderChildFoldersCount;
            dicFile["childFileCount"] = folder.FolderChildFilesCount;
            dicFile["path"] = folder.FolderPath;
            IEDoc2Folder parentFolder = null;
            // The parent lookup runs under the current user's token. If it yields no folder,
            // "parentFolderName" is an empty string, while "parentFolderId" is still written from
            // the child.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, folder.ParentFolderId, out parentFolder);
            if (parentFolder != null)
            {
                // Root folders are stored under fixed internal names, and GetTrueRootName swaps
                // those for display names before they reach the client.
                dicFile["parentFolderName"] = GetTrueRootName(parentFolder.FolderName);
            }
            else
            {
                dicFile["parentFolderName"] = "";
            }
            dicFile["parentFolderId"] = folder.ParentFolderId;
            dicFile["remark"] = folder.FolderRemark;
            return dicFile;
        }

        /// <summary>
        /// Converts a file for list display with camelCase keys, returning null for a null input.
        /// GetFileById uses the separate ConvertFileDict, which produces PascalCase keys and more
        /// fields.
        /// </summary>
        protected Dictionary<string, object> GetFileDict(IEDoc2File file)
        {
            if (file == null) return null;
            Dictionary<string, object> dicFile = new Dictionary<string, object>();
            dicFile = new Dictionary<string, object>();
            dicFile["type"] = 2;
            dicFile["id"] = file.FileId;
            dicFile["name"] = file.FileName;
            // A file whose FileCurVerId is 0 reports its last-version size instead. For example,
            // FileCurVerId 0 with FileLastSize 2048 gives "size" 2048, while a nonzero current
            // version reports FileCurSize.
            if (file.FileCurVerId == 0)
            {
                dicFile["size"] = file.FileLastSize;
            }
            else
            {
                dicFile["size"] = file.FileCurSize;
            }
            dicFile["code"] = file.FileCurCode;
            dicFile["modifyTime"] = file.FileModifyTime;
            dicFile["editorName"] = file.FileModifyOperatorName;
            dicFile["createTime"] = file.FileCreateTime;
            int createOperator = file.FileCreateOperator;
            dicFile["creatorId"] = createOperator;
            dicFile["creatorName"] = file.FileCreateOperatorName;
            dicFile["securityLevel"] = file.SecurityLevelId;
            dicFile["currentOperator"] = file.FileCurrentOperatorName;
            dicFile["currentOperatorId"] = file.FileCurrentOperatorId;
            dicFile["curVerId"] = file.FileCurVerId;
            dicFile["lastVerId"] = file.FileLastVerId;
            dicFile["curVerNumStr"] = file.FileCurVerNumStr;
            dicFile["lastVerNumStr"] = file.FileLastVerNumStr;
            dicFile["state"] = file.FileState;
            dicFile["remark"] = file.FileCurRemark;
            dicFile["parentFolderId"] = file.ParentFolderId;
            dicFile["path"] = file.FilePath;
            // This parent lookup goes through EDoc2FileManagement.GetParentFolder without a user
            // token, unlike GetFolderDict. A missing parent gives an empty "folderName".
            IEDoc2Folder parentFolder = WebsiteUtility.Instance.EDoc2FileManagement.GetParentFolder(file.ParentFolderId);
            dicFile["folderName"] = parentFolder != null ? GetTrueRootName(parentFolder.FolderName) : "";
            return dicFile;
        }
        
        /// <summary>
        /// Returns three counts under "result" instead of a status code: "error" for failed,
        /// "success" for normally indexed and "wait" for waiting files.
        /// </summary>
        private void GetIndexFileCount(Dictionary<string, object> result)
        {
            Dictionary<string, object> countDic = new Dictionary<string, object>();
            countDic["error"] = WebsiteUtility.Instance.SearchManagement.GetFailedFileCount();
            countDic["success"] = WebsiteUtility.Instance.SearchManagement.GetIndexNormalCount();
            countDic["wait"] = WebsiteUtility.Instance.SearchManagement.GetWaitingFileCount();
            result["result"] = countDic;
        }
        /// <summary>
        /// Same three-count shape as GetIndexFileCount, taken from the folder counters.
        /// </summary>
        private void GetIndexFolderCount(Dictionary<string, object> result)
        {
            Dictionary<string, object> countDic = new Dictionary<string, object>();
            countDic["error"] = WebsiteUtility.Instance.SearchManagement.GetFailedFolderCount();
            countDic["success"] = WebsiteUtility.Instance.SearchManagement.GetIndexNormalFolderCount();
            countDic["wait"] = WebsiteUtility.Instance.SearchManagement.GetWaitingFolderCount();
            result["result"] = countDic;
        }
        /// <summary>
        /// Same three-count shape again, from the file-content counters; the failed-content count
        /// here is also what the bulk content reindex uses to size its batches.
        /// </summary>
        private void GetIndexFileContentCount(Dictionary<string, object> result)
        {
            Dictionary<string, object> countDic = new Dictionary<string, object>();
            countDic["error"] = WebsiteUtility.Instance.SearchManagement.GetFailedFileContentCount();
            countDic["success"] = WebsiteUtility.Instance.SearchManagement.GetIndexNormalFileContentCount();
            countDic["wait"] = WebsiteUtility.Instance.SearchManagement.GetWaitingFileContentCount();
            result["result"] = countDic;
        }
        /// <summary>
        /// Loads a file's FileData record and returns it as a JSON string under "file". A missing
        /// or non-numeric fileId is looked up as 0.
        /// </summary>
        private void GetIndexFile(Dictionary<string, object> result)
        {
            string strFileId = Context.Request.Form["fileId"];
            int fileId = 0;
            if (!string.IsNullOrEmpty(strFileId))
            {
                int.TryParse(strFileId, out fileId);
            }
            FileData file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(out file, fileId);
            if (file != null)
            {
                // SerializeObject makes "file" a string nested inside the response, so the client
                // must parse it a second time, unlike the dictionary returned by GetFileById.
                result["file"] = JsonConvert.SerializeObject(file);
            }
            result["result"] = ret;
        }
        /// <summary>
        /// Current-version failed-folder list; apart from the service method it is the same as
        /// GetIndexFailedFolderList.
        /// </summary>
        private void GetCurIndexFailedFolderList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            int totalCount;
            List<IEDoc2Folder> folders;
            int ret = WebsiteUtility.Instance.SearchManagement.GetCurIndexFailedFolderList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out folders);
            if (ret == 0)
            {
                foreach (IEDoc2Folder folder in folders)
                {
                    Dictionary<string, object> dicFolder = GetFolderDict(folder);
                    if (dicFolder != null)
                    {
                        fileList.Add(dicFolder);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        /// <summary>
        /// Current-version waiting-folder list, with the same paging defaults and constant 0
        /// result.
        /// </summary>
        private void GetCurIndexWaitingFolderList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }

            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            int totalCount;
            List<IEDoc2Folder> folders;
            int ret = WebsiteUtility.Instance.SearchManagement.GetCurIndexWaitingFolderList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out folders);
            if (ret == 0)
            {
                foreach (IEDoc2Folder folder in folders)
                {
                    Dictionary<string, object> dicFolder = GetFolderDict(folder);
                    if (dicFolder != null)
                    {
                        fileList.Add(dicFolder);
                    }
                }
            }
            result["filelist"] = fileList;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }
        
        /// <summary>
        /// Pages through files by index-state code through EDoc2FileManagement instead of
        /// SearchManagement, and adds caller-chosen sorting that the other list handlers lack.
        /// </summary>
        private void GetCurIndexFailedFileContentList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            // Sort field and direction come from RequestExtend with fallbacks of FileModifyTime
            // and "desc".
            String sortfieldname = RequestExtend.Get(this.Context.Request, "sort", "FileModifyTime");
            String sortorder = RequestExtend.Get(this.Context.Request, "order", "desc");
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> filelist = new List<Dictionary<string, object>>();
            List<IEDoc2File> file;
            int totalCount;
            // Only the exact string "desc" sorts descending; "DESC" or "asc" both give ascending.
            // State code 4 is the same code the bulk content reindex uses when it fetches its
            // batches.
            int ret = WebsiteUtility.Instance.EDoc2FileManagement.SelectPageByIndexState(4, sortfieldname, sortorder == "desc" ? true : false, pageNum, pageSize, out totalCount, out file);
            if (ret == 0)
            {
                foreach (IEDoc2File f in file)
                {
                    Dictionary<string, object> dicFile = GetFileDict(f);
                    if (dicFile != null)
                    {
                        filelist.Add(dicFile);
                    }
                }
            }
            result["filelist"] = filelist;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        /// <summary>
        /// Same as GetCurIndexFailedFileContentList except that it selects index-state code 1.
        /// </summary>
        private void GetIndexWaitingFileContentList(Dictionary<string, object> result)
        {
            string strPageNum = Context.Request.Form["pageNum"];
            string strPageSize = Context.Request.Form["pageSize"];
            String sortfieldname = RequestExtend.Get(this.Context.Request, "sort", "FileModifyTime");
            String sortorder = RequestExtend.Get(this.Context.Request, "order", "desc");
            int pageNum = 0;
            if (!int.TryParse(strPageNum, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize = 0;
            if (!int.TryParse(strPageSize, out pageSize))
            {
                pageSize = 50;
            }
            List<Dictionary<string, object>> filelist = new List<Dictionary<string, object>>();

            List<IEDoc2File> file;
            int totalCount;
            int ret = WebsiteUtility.Instance.EDoc2FileManagement.SelectPageByIndexState(1, sortfieldname, sortorder == "desc" ? true : false, pageNum, pageSize, out totalCount, out file);

            if (ret == 0)
            {
                foreach (IEDoc2File f in file)
                {
                    Dictionary<string, object> dicFile = GetFileDict(f);
                    if (dicFile != null)
                    {
                        filelist.Add(dicFile);
                    }
                }
            }
            result["filelist"] = filelist;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        /// <summary>
        /// Resets every folder's current index state in one service call and returns its code.
        /// </summary>
        protected void ChangeCurIndexAllFolder(Dictionary<string, object> result)
        {

            int ret = WebsiteUtility.Instance.SearchManagement.ChangeCurIndexAllFolder(WebsiteUtility.CurrentUserToken);
            result["result"] = ret;
        }

        /// <summary>
        /// Per-folder counterpart of ChangeCurIndexFile: reads a comma-separated "folderIds" field,
        /// which must be present, and keeps only the return code of the last folder handled.
        /// </summary>
        protected void ChangeCurIndexFolder(Dictionary<string, object> result)
        {
            string strFolderIds = Context.Request.Form["folderIds"];
            string[] folderIds = strFolderIds.Split(',');
            int ret = 0;
            foreach (string strFolderId in folderIds)
            {
                int folderId;
                if (int.TryParse(strFolderId, out folderId))
                {
                    ret = WebsiteUtility.Instance.SearchManagement.ChangeCurIndexFolder(WebsiteUtility.CurrentUserToken, folderId);
                }
            }
            result["result"] = ret;
        }

        /// <summary>
        /// Re-queues all failed file contents on a background task and answers 0 at once, so the
        /// response says the job started, not that any file was queued.
        /// </summary>
        protected void ChangeCurIndexAllFileContent(Dictionary<string, object> result)
        {
            // Token and identity are read here on the request thread and captured by the lambda,
            // so the background task uses these values instead of reading them later.
            string currentUserToken = WebsiteUtility.CurrentUserToken;
            int currentIdentityId = WebsiteUtility.CurrentUserInfo.IdentityId;

            Task.Run(() =>
            {
                int failedCount = WebsiteUtility.Instance.SearchManagement.GetFailedFileContentCount();
                int batchSize = 1000;
                // Rounds up: 2500 failed files with batch size 1000 give 2 + 1 = 3 batches, 2000
                // give exactly 2, and 0 gives no batches, so nothing runs.
                int batchCount = failedCount % batchSize == 0 ? failedCount / batchSize : (failedCount / batchSize) + 1;
                for (int i = 0; i < batchCount; i++)
                {
                    List<IEDoc2File> failedFiles = null;
                    // No offset is passed; each call asks for up to batchSize files in state 4.
                    // Progress relies on the updates below moving each handled file out of that
                    // state, so a file whose update fails can come back in a later batch.
                    WebsiteUtility.Instance.EDoc2FileManagement.GetIndexFileList(4, batchSize, ref failedFiles);
                    if (failedFiles != null && failedFiles.Count > 0)
                    {
                        // Files in a batch are processed concurrently, while batches themselves
                        // run one after another because each ForEach finishes before the loop
                        // advances.
                        Parallel.ForEach(failedFiles, (item) =>
                        {
                            // A file qualifies only if it is not deleted, its last version has
                            // content, and FileContentUtil accepts its extension and size. Any
                            // other file is marked NotSupport instead of being retried.
                            if (!item.IsDeleted && item.FileLastSize > 0 && FileContentUtil.CheckFileType(item.FileExtName, item.FileLastSize))
                            {
                                // The notification is sent only after the state change to Waiting
                                // succeeds (return code 0), so a failed update neither queues the
                                // file nor sends a message.
                                int retCode = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(item.FileId, (int)EFileIndexState.Waiting);
                                if (retCode == 0)
                                {
                                    int regionId = 0;
                                    IList<EDoc2FileStorageInfo> infoList = null;
                                    // Region id comes from the first storage record of the file's
                                    // last version and stays 0 when the list is empty.
                                    WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(item.FileLastVerId, out infoList);
                                    if (infoList.Count > 0)
                                    {
                                        regionId = infoList[0].RegionId;
                                    }

                                    // The message carries the captured user, the
                                    // BATCH_INDEX_FILE_BEFORE operation, and the file id, last
                                    // version id, extension and region, which is all the data the
                                    // receiving side gets about the file.
                                    RestoreOperationMessage operationMessage = new RestoreOperationMessage(currentUserToken, currentIdentityId, (int)EOperateType.BATCH_INDEX_FILE_BEFORE, item.FileId, item.FileLastVerId, item.FileExtName, regionId);
                                    EDoc2InstanceMessageData mbdata = new EDoc2InstanceMessageData(WebsiteUtility.Instance, (int)EOperateType.BATCH_INDEX_FILE_BEFORE, operationMessage);
                                    // The message is wrapped with the operation type and handed to
                                    // the single application instance's message notifier, which is
                                    // the only place the queued work leaves this class.
                                    EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(mbdata);
                                }
                            }
                            else
                            {
                                // retCode from the NotSupport update is not checked; the file is
                                // simply not handled further.
                                int retCode = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(item.FileId, (int)EFileIndexState.NotSupport);
                            }
                        });

                    }
                }
            });
            result["result"] = 0;
        }

        /// <summary>
        /// Re-queues the file contents listed in "fileIds" on the request thread. Parallel.ForEach
        /// blocks until every id is handled, and the answer is 0 whatever happened to individual
        /// ids.
        /// </summary>
        protected void ChangeCurIndexFileContent(Dictionary<string, object> result)
        {
            
            string token = WebsiteUtility.CurrentUserToken;
            
            int currentIdentityId = WebsiteUtility.CurrentUserInfo.IdentityId;

            string strFileIds = Context.Request.Form["fileIds"];

            string[] fileIds = strFileIds.Split(',');
            // Each id is handled independently and in no fixed order; an unparsable id or an id
            // with no file is skipped without any record in the result.
            Parallel.ForEach(fileIds, (strFileId) =>
            {
                int fileId;
                if (!int.TryParse(strFileId, out fileId))
                {
                    return;
                }
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
                if (file == null)
                {
                    return;
                }

                // Uses the same eligibility test as the bulk reindex, so a deleted, empty or
                // unsupported file is marked NotSupport instead of Waiting.
                if (!file.IsDeleted && file.FileLastSize > 0 && FileContentUtil.CheckFileType(file.FileExtName, file.FileLastSize))
                {
                    int retCode = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(fileId, (int)EFileIndexState.Waiting);

                    if (retCode == 0)
                    {
                        int regionId = 0;
                        IList<EDoc2FileStorageInfo> infoList = null;
                        WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(file.FileLastVerId, out infoList);
                        if (infoList.Count > 0)
                        {
                            regionId = infoList[0].RegionId;
                        }


                        // The same BATCH_INDEX_FILE_BEFORE message as the bulk path, with the
                        // captured token and identity taken from the request before the parallel
                        // loop.
                        RestoreOperationMessage operationMessage = new RestoreOperationMessage(token, currentIdentityId, (int)EOperateType.BATCH_INDEX_FILE_BEFORE, file.FileId, file.FileLastVerId, file.FileExtName, regionId);
                        EDoc2InstanceMessageData mbdata = new EDoc2InstanceMessageData(WebsiteUtility.Instance, (int)EOperateType.BATCH_INDEX_FILE_BEFORE, operationMessage);
                        EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(mbdata);
                    }
                }
                else
                {
                    int retCode = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(fileId, (int)EFileIndexState.NotSupport);
                }
                              
            }
            );

            result["result"] = 0;
        }

        /// <summary>
        /// ERMS文件光盘挂接重新全文索引
        /// ged-1478:历史文件无索引问题
        /// </summary>
        /// <param name="result"></param>
        public void ErmsFileReIndex(Dictionary<string, object> result)
        {
            // Token and identity are read once before the parallel loop so all workers share the
            // same values.
            string token = WebsiteUtility.CurrentUserToken;   
            int currentIdentityId = WebsiteUtility.CurrentUserInfo.IdentityId;
            string strFileIds = Context.Request.Form["fileIds"];

            string[] fileIds = strFileIds.Split(',');
            Parallel.ForEach(fileIds, (strFileId) =>
            {
                int fileId;
                if (!int.TryParse(strFileId, out fileId))
                {
                    return;
                }
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
                if (file == null)
                {
                    return;
                }

                // Eligibility and state handling are the same as in ChangeCurIndexFileContent;
                // only the operation type of the message below differs.
                if (!file.IsDeleted && file.FileLastSize > 0 && FileContentUtil.CheckFileType(file.FileExtName, file.FileLastSize))
                {
                    int retCode = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(fileId, (int)EFileIndexState.Waiting);

                    if (retCode == 0)
                    {
                        int regionId = 0;
                        IList<EDoc2FileStorageInfo> infoList = null;
                        WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(file.FileLastVerId, out infoList); // if record not exist, throw exception.
                        if (infoList.Count > 0)
                        {
                            regionId = infoList[0].RegionId;
                        }

                        // RESTORE_ERMS_FILE_INDEX is used both for the message and its wrapper,
                        // which is what sets this path apart from the ordinary content reindex.
                        RestoreOperationMessage operationMessage = new RestoreOperationMessage(token, currentIdentityId, (int)EOperateType.RESTORE_ERMS_FILE_INDEX, file.FileId, file.FileLastVerId, file.FileExtName, regionId);
                        EDoc2InstanceMessageData mbdata = new EDoc2InstanceMessageData(WebsiteUtility.Instance, (int)EOperateType.RESTORE_ERMS_FILE_INDEX, operationMessage);
                        EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(mbdata);
                    }
                }
                else
                {
                    int retCode = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(fileId, (int)EFileIndexState.NotSupport);
                }

            }
            );

            result["result"] = 0;
        }


        /// <summary>
        /// Maps the two internal root names to display names: "PublicRoot" becomes the company name
        /// and "PersonalRoot" the personal space name, and any other name, including null, is
        /// returned unchanged.
        /// </summary>
        private static string GetTrueRootName(string rootName)
        {
            if (rootName == "PublicRoot")
            {
                // Replacing a string with itself as the search value swaps in the whole
                // replacement, so this is the same as assigning the company name.
                rootName = rootName.Replace(rootName, WebsiteUtility.GetCompanyName());
            }
            else if (rootName == "PersonalRoot")
            {
                rootName = rootName.Replace(rootName, WebsiteUtility.GetPersonalSpaceName());
            }
            return rootName;

        }
        /// <summary>
        /// Returns the result code first and adds "file" only when a file came back. A missing or
        /// non-numeric fileId is looked up as 0.
        /// </summary>
        public void GetFileById(Dictionary<string, object> result)
        {
            string strFileId = Context.Request.Form["fileId"];
            int fileId = 0;

            if (!string.IsNullOrEmpty(strFileId))
            {
                int.TryParse(strFileId, out fileId);
            }
            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);

            result["result"] = ret;
            if (file != null)
            {
                // ConvertFileDict gives the PascalCase, fuller shape, not the list shape made by
                // GetFileDict.
                result["file"] = this.ConvertFileDict(file);
            }
        }

        /// <summary>
        /// Reads the tag list of one file. "fileTag" is added only when the manager filled the ref
        /// list, and the code is returned either way.
        /// </summary>
        public void GetFileTagById(Dictionary<string, object> result)
        {
            string strFileId = Context.Request.Form["fileId"];
            int fileId = 0;

            if (!string.IsNullOrEmpty(strFileId))
            {
                int.TryParse(strFileId, out fileId);
            }
            List<IEDoc2ObjTags> tags = null;
            int ret = WebsiteUtility.Instance.EDoc2FileManagement.GetFileTags(fileId,ref tags);

            result["result"] = ret;
            if (tags != null)
            {
                result["fileTag"] = this.ConvertFileTagDict(tags);
            }
        }
        /// <summary>
        /// Folder counterpart of GetFileById, returning ConvertFolderDict output under "folder"
        /// when a folder was found.
        /// </summary>
        public void GetFolderById(Dictionary<string, object> result)
        {
            string strFolderId = Context.Request.Form["folderId"];
            int folderId = 0;

            if (!string.IsNullOrEmpty(strFolderId))
            {
                int.TryParse(strFolderId, out folderId);
            }
            IEDoc2Folder folder = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId,out folder);

            result["result"] = ret;
            if (folder != null)
            {
                result["folder"] = this.ConvertFolderDict(folder);
            }
        }


        /// <summary>
        /// Returns raw index records of one object kind. If topN, objType or indexState is missing,
        /// it returns without writing anything, so "result" is absent from the response.
        /// </summary>
        public void GetIndexList(Dictionary<string, object> result)
        {
            string strTopN = Context.Request.Form["topN"];
            string strObjType = Context.Request.Form["objType"];
            string strIndexState = Context.Request.Form["indexState"];
            if (string.IsNullOrEmpty(strTopN) || string.IsNullOrEmpty(strObjType) || string.IsNullOrEmpty(strIndexState))
            {
                return;
            }

            // int.Parse throws on non-numeric text, so malformed values end the handler with an
            // exception instead of a result code.
            int topN = int.Parse(strTopN);
            
            int objType=int.Parse(strObjType);
            int indexState = int.Parse(strIndexState);
          

            List<EDoc2IndexInfo> data = null;
            int ret =1;
            // objType 1 selects files, 2 file contents and 3 folders; any other value leaves ret
            // at 1 and data null, so only "result" = 1 is returned.
            switch (objType)
            {
                case 1:
                    ret = WebsiteUtility.Instance.SearchManagement.GetIndexFileList(topN, indexState, ref data);
                    break;
                case 2:
                    ret = WebsiteUtility.Instance.SearchManagement.GetIndexFileContentList(topN, indexState, ref data);
                    break;
                case 3:
                    ret = WebsiteUtility.Instance.SearchManagement.GetIndexFolderList(topN, indexState, ref data);                   
                    break;
            }

            result["result"] = ret;
            if (data != null)
            {
                result["indexList"] = this.ConvertIndexDict(data);
            }
            
        }

        /// <summary>
        /// Creates one index record for a file, file content or folder according to objType. Only
        /// objectId is checked for presence.
        /// </summary>
        public void InsertIndex(Dictionary<string, object> result)
        {
            string strobjectId = Context.Request.Form["objectId"];
            string strindexState = Context.Request.Form["indexState"];
            string strindexSite = Context.Request.Form["indexSite"];
            string strindexStoreName = Context.Request.Form["indexStoreName"];
            string strobjType = Context.Request.Form["objType"];
            string strindexCount = Context.Request.Form["indexCount"];
           

            if (string.IsNullOrEmpty(strobjectId) )
            {
                return;
            }
        
            // The remaining numeric fields are parsed with int.Parse without a presence check, so
            // each of indexState, indexSite, indexCount and objType must be sent. indexStoreName
            // is passed through as sent, possibly null.
            int objectId = int.Parse(strobjectId);
            int indexState = int.Parse(strindexState);
            int indexSite = int.Parse(strindexSite);
            int indexCount = int.Parse(strindexCount);
            int objType=int.Parse(strobjType);
            
            // An objType outside 1–3 skips every insert and reports 1.
            int ret = 1;
            switch (objType)
            {
                case 1:
                    ret = WebsiteUtility.Instance.SearchManagement.InsertIndexFile(objectId, indexState, indexSite, strindexStoreName, indexCount);
                    break;
                case 2:
                    ret = WebsiteUtility.Instance.SearchManagement.InsertIndexContentFile(objectId, indexState, indexSite, strindexStoreName, indexCount);
                    break;
                case 3:
                    ret = WebsiteUtility.Instance.SearchManagement.InsertIndexFolder(objectId, indexState, indexSite, strindexStoreName, indexCount);
                    break;
            }

            result["result"] = ret;
        }

        /// <summary>
        /// Updates many index records at once. The comma-style id list is handed to the service as
        /// the raw string instead of being split here.
        /// </summary>
        public void UpdateIndex(Dictionary<string, object> result)
        {
            string strobjectIds = Context.Request.Form["objectIds"];
            string strindexState = Context.Request.Form["indexState"];
            string strindexSite = Context.Request.Form["indexSite"];
            string strindexStoreName = Context.Request.Form["indexStoreName"];
            string strobjType = Context.Request.Form["objType"];
            string strindexCount = Context.Request.Form["indexCount"];

            if (string.IsNullOrEmpty(strobjectIds))
            {
                return;
            }

            int indexState = int.Parse(strindexState);
            // indexSite is optional and defaults to 0; indexState and objType have no default and
            // must be numeric.
            int indexSite = string.IsNullOrEmpty(strindexSite) ? 0 : int.Parse(strindexSite);
            // An empty indexCount becomes -1 before being handed to the service.
            int indexCount = string.IsNullOrEmpty(strindexCount) ? -1 : int.Parse(strindexCount);

            int objType = int.Parse(strobjType);            
            
            int ret = WebsiteUtility.Instance.SearchManagement.UpdateIndex(strobjectIds, objType, indexState, indexSite, strindexStoreName, indexCount);

            result["result"] = ret;
        }

        /// <summary>
        /// Deletes the index record of one object, choosing the file, content or folder variant by
        /// objType. An unknown objType deletes nothing and reports 1.
        /// </summary>
        public void DeleteIndex(Dictionary<string, object> result)
        {
            string strobjectId = Context.Request.Form["objectId"];
            string strobjType = Context.Request.Form["objType"];

            if (string.IsNullOrEmpty(strobjectId))
            {
                return;
            }

            int objectId = int.Parse(strobjectId);

            int objType = int.Parse(strobjType);
            

            int ret = 1;
            switch (objType)
            {
                case 1:
                    ret = WebsiteUtility.Instance.SearchManagement.DeleteIndexFile(objectId);
                    break;
                case 2:
                    ret = WebsiteUtility.Instance.SearchManagement.DeleteIndexContentFile(objectId);
                    break;
                case 3:
                    ret = WebsiteUtility.Instance.SearchManagement.DeleteIndexFolder(objectId);
                    break;
            }

            result["result"] = ret;
        }

        /// <summary>
        /// Bulk delete: the raw "objectIds" string and objType go straight to
        /// SearchManagement.DeleteIndex. A missing objectIds returns without a result.
        /// </summary>
        public void DeleteIndexList(Dictionary<string, object> result)
        {
            string strobjectIds = Context.Request.Form["objectIds"];

            string strobjType = Context.Request.Form["objType"];

            if (string.IsNullOrEmpty(strobjectIds))
            {
                return;
            }

            int objType = int.Parse(strobjType);

            int ret = WebsiteUtility.Instance.SearchManagement.DeleteIndex(strobjectIds, objType);
            result["result"] = ret;
        }

        /// <summary>
        /// Registers a new index core on a site and returns its new id. A missing coreName returns
        /// without writing a result.
        /// </summary>
        public void AddIndexCore(Dictionary<string, object> result)
        {
            string strcoreMaxCount = Context.Request.Form["coreMaxCount"];
            string strcoreName = Context.Request.Form["coreName"];
            string strcoreState = Context.Request.Form["coreState"];
            string strsiteId = Context.Request.Form["siteId"];

            if (string.IsNullOrEmpty(strcoreName))
            {
                return;
            }
            // coreMaxCount, coreState and siteId are parsed without a presence check, so each must
            // be sent as a number.
            int coreMaxCount = int.Parse(strcoreMaxCount);
            int coreState = int.Parse(strcoreState);
            int siteId = int.Parse(strsiteId);
            int ret = 1;
            int newCoreId;
            // An empty string is passed as the first argument instead of the current user token.
            ret = WebsiteUtility.Instance.SearchManagement.SaveIndexCore("", coreMaxCount, strcoreName, coreState, siteId, out newCoreId);

            result["result"] = ret;
            // "coreId" is written only when the save returned 0, because newCoreId has no reliable
            // meaning otherwise.
            if (ret == 0)
            {
                result["coreId"] = newCoreId;
            }
        }

        /// <summary>
        /// Sets the state of one index core. coreId must be present and coreState numeric, and an
        /// empty string is passed where the other handlers pass a token.
        /// </summary>
        public void ChangeIndexCoreState(Dictionary<string, object> result)
        {
            string strcoreId = Context.Request.Form["coreId"];
            string strcoreState = Context.Request.Form["coreState"];           
            
            if (string.IsNullOrEmpty(strcoreId))
            {
                return;
            }
            int coreId = int.Parse(strcoreId);
            int coreState = int.Parse(strcoreState);


            int ret = 1;
            ret = WebsiteUtility.Instance.SearchManagement.ChangeIndexCoreState("", coreId,coreState);
            result["result"] = ret;
        }

        /// <summary>
        /// Lists the index cores of one site and returns them as "indexCores" dictionaries
        /// alongside the service code.
        /// </summary>
        public void GetIndexCoreListBySiteId(Dictionary<string, object> result)
        {
            // The token comes from the posted "token" field, not from
            // WebsiteUtility.CurrentUserToken as in the list handlers above.
            string token = Context.Request.Form["token"];
            // siteId is parsed directly from the form, so a missing or non-numeric value throws
            // before any service call.
            int siteId = int.Parse(Context.Request.Form["siteId"]);
            
            List<IEDoc2IndexCore> indexCores;
            int ret = WebsiteUtility.Instance.SearchManagement.GetIndexCoreListBySiteId(token, siteId, out indexCores);
          
            result["result"] = ret;
            if (indexCores!=null)
            {
                List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
                foreach (IEDoc2IndexCore indexCore in indexCores)
                {
                    dicList.Add(ConvertIndexCoreDict(indexCore));
                }
                result["indexCores"] = dicList;
            }
        }

        /// <summary>
        /// Returns one index core by id, with the same form-supplied token and unchecked parse of
        /// coreId.
        /// </summary>
        public void GetIndexCoreByCoreId(Dictionary<string, object> result)
        {
            string token = Context.Request.Form["token"];
            int coreId = int.Parse(Context.Request.Form["coreId"]);
            
            IEDoc2IndexCore indexCore;
            int ret = WebsiteUtility.Instance.SearchManagement.GetIndexCoreByCoreId(token, coreId, out indexCore);
            result["result"] = ret;
            if (indexCore!=null)
            {
                result["indexCore"] = ConvertIndexCoreDict(indexCore);
            }
        }

        /// <summary>
        /// Returns every index site under "indexSites" using the form-supplied token.
        /// </summary>
        public void GetIndexSiteList(Dictionary<string, object> result)
        {
            string token = Context.Request.Form["token"];
        
            List<IEDoc2IndexSite> indexSites;
            int ret = WebsiteUtility.Instance.SearchManagement.GetIndexSiteList(token, out indexSites);
          
            result["result"] = ret;
            if (indexSites != null)
            {
                List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
                foreach (IEDoc2IndexSite indexSite in indexSites)
                {
                    dicList.Add(ConvertIndexSiteDict(indexSite));
                }
                result["indexSites"] = dicList;
            }
        }

        /// <summary>
        /// Returns a single site under "indexSite" by taking the first entry of the full site list;
        /// no site id is read from the form, and an empty list leaves "indexSite" out.
        /// </summary>
        public void GetIndexSiteBySiteId(Dictionary<string, object> result)
        {
            string token = Context.Request.Form["token"];
            IEDoc2IndexSite indexSite = null;
                        
            List<IEDoc2IndexSite> indexSites;
            int ret = WebsiteUtility.Instance.SearchManagement.GetIndexSiteList(token, out indexSites);
            if (indexSites!=null && indexSites.Count > 0)
            {
                indexSite = indexSites[0];
            }
            result["result"] = ret;
            if (indexSite != null)
            {
                result["indexSite"] = ConvertIndexSiteDict(indexSite);
            }
        }

        /// <summary>
        /// Gathers the metadata records linked to one entity. fileId and fileType are passed to the
        /// metadata manager as strings, with "" when absent.
        /// </summary>
        public void GetFileMetaDataList(Dictionary<string, object> result)
        {
            List<MetaTypeModel> models = new List<MetaTypeModel>();
            string fileId = (String)PageHelper.GetFormValue("fileId", "");
            string fileType = (String)PageHelper.GetFormValue("fileType", "");
            List<EDoc2Entitymetamap> eDoc2Entitymetamaplist;
            // The 0 argument is passed through unchanged to the lookup, and the return code is
            // reported even when the map list comes back empty.
            int ret = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, fileId, fileType, 0, out eDoc2Entitymetamaplist);
            if (eDoc2Entitymetamaplist!=null && eDoc2Entitymetamaplist.Count > 0)
            {
                foreach (EDoc2Entitymetamap eDoc2Entitymetamap in eDoc2Entitymetamaplist)
                {
                    // Each map entry names a metadata type and record, and FormApi loads that
                    // record's data. Entries that yield no model are dropped, so "data" can be
                    // shorter than the map list.
                    MetaTypeModel model = FormApi.GetMetaTypeRecordData(eDoc2Entitymetamap.metaTypeId, eDoc2Entitymetamap.metaRecordId, "", "");
                    if (model!=null)
                    {
                       
                        models.Add(model);
                    }
                }
            }
            result["data"] = models;
            result["result"] = ret;
        }

        /// <summary>
        /// Turns an index core into a dictionary with PascalCase keys; note the key "CoreMaxcount"
        /// is spelled differently from the property. Null input gives null.
        /// </summary>
        private Dictionary<string, object> ConvertIndexCoreDict(IEDoc2IndexCore indexCore)
        {
            if (indexCore == null) return null;
            return new Dictionary<string, object>{
                    {"CoreId",indexCore.CoreId},
                    {"CoreName",indexCore.CoreName},
                    {"CoreState",indexCore.CoreState},
                    {"CoreMaxcount",indexCore.CoreMaxCount},
                    {"SiteId",indexCore.SiteId},
                    
            };
        }

        /// <summary>
        /// Turns an index site into a PascalCase dictionary, returning null for a null site.
        /// </summary>
        private Dictionary<string, object> ConvertIndexSiteDict(IEDoc2IndexSite indexSite)
        {
            if (indexSite == null) return null;
            return new Dictionary<string, object>{
                    {"InstanceId",indexSite.InstanceId},
                    {"ParentSiteId",indexSite.ParentSiteId},
                    {"ParentSiteUrl",indexSite.ParentSiteUrl},
                    {"SiteId",indexSite.SiteId},
                    {"SiteIsmaster",indexSite.SiteIsmaster},
                    {"SiteState",indexSite.SiteState},
                    {"SiteUrl",indexSite.SiteUrl}
            };
        }

        /// <summary>
        /// Builds the detailed folder view returned by GetFolderById. Unlike GetFolderDict it needs
        /// no extra lookups and carries no "type" tag.
        /// </summary>
        private Dictionary<string, object> ConvertFolderDict(IEDoc2Folder folder)
        {
            if (folder == null) return null;

            return new Dictionary<string, object>{
                {"FolderCode",folder.FolderCode},
                {"FolderCreateOperator",folder.FolderCreateOperator},
                {"FolderCreateOperatorName",folder.FolderCreateOperatorName},
                {"FolderCreateTime",folder.FolderCreateTime},
                {"FolderId",folder.FolderId},
                {"FolderModifyOperator",folder.FolderModifyOperator},
                {"FolderModifyOperatorName",folder.FolderModifyOperatorName},
                {"FolderModifyTime",folder.FolderModifyTime},
                {"FolderName",folder.FolderName},
                {"FolderPath",folder.FolderPath},
                {"FolderSize",folder.FolderSize},
                {"FolderType",folder.FolderType},
                {"ParentFolderId",folder.ParentFolderId}
            };
           
        }
        /// <summary>
        /// Builds the detailed file view for GetFileById with property-named keys, including
        /// deletion, archive, validity and cipher fields that the list view omits.
        /// </summary>
        private Dictionary<string, object> ConvertFileDict(IEDoc2File file)
        {
            if (file == null) return null;
            Dictionary<string, object> dicFile = new Dictionary<string, object>();
            dicFile["FileType"] = 2;
            dicFile["FileId"] = file.FileId;
            dicFile["FileName"] = file.FileName;
            if (file.FileCurVerId == 0)
            {
                dicFile["FileLastSize"] = file.FileLastSize;
            }
            else
            {
                dicFile["FileCurSize"] = file.FileCurSize;
            }
            dicFile["FileCurCode"] = file.FileCurCode;
            dicFile["FileLastCode"] = file.FileLastCode;
            dicFile["FileModifyTime"] = file.FileModifyTime;
           
            dicFile["FileModifyOperator"] = file.FileModifyOperator;
            dicFile["FileModifyOperatorName"] = file.FileModifyOperatorName;
            dicFile["FileCreateTime"] = file.FileCreateTime;
            dicFile["FileCreateOperator"] = file.FileCreateOperator;
            dicFile["FileCreateOperatorName"] = file.FileCreateOperatorName;
            dicFile["FileLastVerName"] = file.FileLastVerName;
            dicFile["FileCurrentOperatorId"] = file.FileCurrentOperatorId;
            dicFile["FileCurrentOperatorName"] = file.FileCurrentOperatorName;
            dicFile["FileCurVerId"] = file.FileCurVerId;
            dicFile["FileLastVerId"] = file.FileLastVerId;
            dicFile["FileCurVerNumStr"] = file.FileCurVerNumStr;
            dicFile["FileLastVerNumStr"] = file.FileLastVerNumStr;
            dicFile["FileState"] = file.FileState;
            dicFile["FileRemark"] = file.FileRemark;
            dicFile["ParentFolderId"] = file.ParentFolderId;
            dicFile["FilePath"] = file.FilePath;
            dicFile["IncId"] = file.IncId;
            dicFile["FileArchiveTime"] = file.FileArchiveTime;
            dicFile["FileLastSize"] = file.FileLastSize;
            dicFile["FileCurSize"] = file.FileCurSize;
            dicFile["FileType"] = file.FileType;
            dicFile["IsDeleted"] = file.IsDeleted;           
            dicFile["SecurityLevelId"] = file.SecurityLevelId;
            // Missing effective and expiration dates are written as DateTime.MinValue's date, so
            // both keys are present for every file and a client tests for that minimum instead of
            // null.
            if (file.FileEffectiveTime.HasValue)
                dicFile["FileEffectiveTime"] = file.FileEffectiveTime.Value;
            else
                dicFile["FileEffectiveTime"] = DateTime.MinValue.Date;
            if (file.FileExpirationTime.HasValue)
                dicFile["FileExpirationTime"] = file.FileExpirationTime.Value;
            else
                dicFile["FileExpirationTime"] = DateTime.MinValue.Date;
            dicFile["FileCipherText"] = file.FileCipherText;
            dicFile["FileExtName"] = file.FileExtName;            
            return dicFile;

        }

        /// <summary>
        /// Copies each tag into its own dictionary; a new dictionary is made per iteration so
        /// entries do not share one instance.
        /// </summary>
        private List<Dictionary<string, object>> ConvertFileTagDict(List<IEDoc2ObjTags> fileTag)
        {
            List<Dictionary<string, object>> tagList = new List<Dictionary<string, object>>();
            Dictionary<string, object> dicFile;
            foreach (IEDoc2ObjTags file in fileTag)
            {
                 dicFile = new Dictionary<string, object>();
                 dicFile["TagId"] = file.TagId;
                 dicFile["TagName"] = file.TagName;
                 dicFile["Content"] = file.Content;
                 dicFile["CreateTime"] = file.CreateTime;
                 dicFile["Creator"] = file.Creator;
                 tagList.Add(dicFile);
            }           
            return tagList;

        }
        /// <summary>
        /// Flattens index records into dictionaries with one entry per record in service order; an
        /// empty input gives an empty list.
        /// </summary>
        private List<Dictionary<string, object>> ConvertIndexDict(List<EDoc2IndexInfo> indexs)
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            Dictionary<string, object> dicIndex = null; ;
            foreach (EDoc2IndexInfo index in indexs)
            {
                dicIndex = new Dictionary<string, object>();
                dicIndex["ObjectId"] = index.ObjectId;
                dicIndex["ObjectType"] = index.ObjectType;
                dicIndex["IndexState"] = index.IndexState;
                dicIndex["IndexSite"] = index.IndexSite;
                dicIndex["IndexCount"] = index.IndexCount;
                dicIndex["IndexStorename"] = index.IndexStorename;
                dicIndex["IndexDateTime"] = index.IndexDateTime;
                result.Add(dicIndex);
            }
            
            return result;
        }

        /// <summary>
        /// Writes a caller-supplied index state straight to one file. Blank fileId or indexState
        /// returns without a result, and no check limits which state values are accepted.
        /// </summary>
        public void ChangeFileIndexState(Dictionary<string, object> result)
        {
            string strfileId = Context.Request.Form["fileId"];
            string strIndexState = Context.Request.Form["indexState"];
            if (string.IsNullOrWhiteSpace(strfileId) || string.IsNullOrWhiteSpace(strIndexState))
            {
                return;
            }
            int fileId = int.Parse(strfileId);
            int indexState = int.Parse(strIndexState);

            int ret = 1;
            ret = WebsiteUtility.Instance.DocumentManagement.UpdateFileIndexState(fileId, indexState);
            result["result"] = ret;
        }
        /// <summary>
        /// Indexes caller-supplied text as a file's content in the search index and reports 0 on
        /// success; otherwise it leaves the preset value.
        /// </summary>
        public void IndexFileContent(Dictionary<string, object> result)
        {
            string strFileId = Context.Request.Form["fileId"];
            string strFileContent = Context.Request.Form["fileContent"];
            // The failure value is the string "-1" while success is the integer 0, so a client
            // sees different JSON types for the two outcomes.
            result["result"] = "-1";
            try
            {
                FileData file = null;
                // A file is indexed only when the lookup returns 0, yields a record and the record
                // is not deleted. A non-numeric fileId throws here and is caught below.
                if (WebsiteUtility.Instance.DocumentManagement.GetFileById(out file, int.Parse(strFileId)) == 0 && file != null && file.IsDeleted == false)
                {
                    // "fileContent" is Base64 text and is decoded before it replaces the record's
                    // content field.
                    file.FileContent = Cryptography.DecodingFromBase64(strFileContent);
                    // The document goes to the "file" index keyed by the file id as a string; a
                    // non-blank return value from the client counts as success.
                    if (!string.IsNullOrWhiteSpace(ESClientProvider.GetESSearchClient().Index<FileData>("file", file, dt => dt.FileId.ToString(), true)))
                    {
                        result["result"] = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether parsing, decoding or indexing, is logged with its details
                // and swallowed, so the response keeps "-1".
                WebsiteUtility.Log.Error(string.Format("IndexFileContent error{0}", ex));
            }
            
        }
    }
}
