/*
 * Handles content-analyzer requests for files. Two listing handlers page through files in a given
 * analyzer state, one unconfirmed and one exception, and map each into a dictionary through
 * GetFileDict. Two other handlers change the analyzer state for posted file ids or for everything
 * at once. Every call uses the current user's token and puts its outcome under "result".
 */
using MelvoZa.Document;
using MelvoZa.Package.Log;
using System;
using System.Collections.Generic;
using MelvoZa.Dto;

namespace MelvoZa.Website.WebControls
{
    public class CanalyzerFixManager : RichClientControl
    {
        protected void GetCAnalyzerUndoStateList(System.Collections.Generic.Dictionary<string, object> result)
        {
            string pageNumStr = (string)Context.Request.Form["pageNum"];
            string pageSizeStr = (string)Context.Request.Form["pageSize"];
            int pageNum;
            // Paging input that is missing or non-numeric falls back to page 1 and 50 per page,
            // instead of throwing.
            if (!int.TryParse(pageNumStr, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize;
            if (!int.TryParse(pageSizeStr, out pageSize))
            {
                pageSize = 50;
            }
            var files = new List<Dictionary<string, object>>();
            List<IEDoc2File> fileList;
            int totalCount;
            int? retVal = WebsiteUtility.Instance.ContentAnalyzerManagement.GetCAnalyzerStateList(WebsiteUtility.CurrentUserToken,
                3,//未确认记录
                pageNum, pageSize, out totalCount, out fileList);
            // retVal is nullable, so a null result counts as a failure. Files are mapped only on
            // 0, yet "result" is always set to 0, so callers see an empty list rather than an
            // error code.
            if (retVal == 0)
            {
                foreach (IEDoc2File f in fileList)
                {
                    var fileDict = GetFileDict(f);
                    if (fileDict != null)
                    {
                        files.Add(fileDict);
                    }
                }
            }
            result["filelist"] = files;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        protected void GetCAnalyzerExStateList(System.Collections.Generic.Dictionary<string, object> result)
        {
            string pageNumStr = (string)Context.Request.Form["pageNum"];
            string pageSizeStr = (string)Context.Request.Form["pageSize"];
            int pageNum;
            if (!int.TryParse(pageNumStr, out pageNum))
            {
                pageNum = 1;
            }
            int pageSize;
            if (!int.TryParse(pageSizeStr, out pageSize))
            {
                pageSize = 50;
            }
            var files = new List<Dictionary<string, object>>();
            List<IEDoc2File> fileList;
            int totalCount;
            int? retVal = WebsiteUtility.Instance.ContentAnalyzerManagement.GetCAnalyzerStateList(WebsiteUtility.CurrentUserToken,
                2,//异常记录
                pageNum, pageSize, out totalCount, out fileList);
            // Same flow as the unconfirmed list, differing only in the state code passed to the
            // service.
            if (retVal == 0)
            {
                foreach (IEDoc2File f in fileList)
                {
                    Dictionary<string, object> fileDict = GetFileDict(f);
                    if (fileDict != null)
                    {
                        files.Add(fileDict);
                    }
                }
            }
            result["filelist"] = files;
            result["totalCount"] = totalCount;
            result["result"] = 0;
        }

        protected void ChangeCAnalyzerState(System.Collections.Generic.Dictionary<string, object> result)
        {
            // Ids that fail to parse are skipped. "result" carries only the code from the last
            // parsed id, and 0 if none parsed, so earlier failures are hidden.
            var fileIds = ((string)Context.Request.Form["fileIds"]).Split(',');
            int retVal = 0;
            foreach (string id in fileIds)
            {
                int fileId;
                if (int.TryParse(id, out fileId))
                {
                    retVal = WebsiteUtility.Instance.ContentAnalyzerManagement.ChangeCAnalyzerState(WebsiteUtility.CurrentUserToken, fileId);
                }
            }
            result["result"] = retVal;
        }

        protected void ChangeCAnalyzerStateAll(System.Collections.Generic.Dictionary<string, object> result)
        {
            int retVal = WebsiteUtility.Instance.ContentAnalyzerManagement.ChangeCAnalyzerStateAll(WebsiteUtility.CurrentUserToken);
            result["result"] = retVal;
        }

        /// <summary>
        /// Produces the same keys as the audit listing, except that path is the raw stored path and
        /// folderName is added. The size rule is the same: a current version id of 0 selects the
        /// last size. Each call asks the file management service for the parent folder, so one page
        /// costs one lookup per file. A null file yields null, which the callers skip.
        /// </summary>
        protected Dictionary<string, object> GetFileDict(IEDoc2File file)
        {
            if (file == null)
            {
                return null;
            }
            var f = file;
            Dictionary<string, object> file1 = new Dictionary<string, object>();
            file1 = new Dictionary<string, object>();
            file1["type"] = 2;
            file1["id"] = f.FileId;
            file1["name"] = f.FileName;
            if (f.FileCurVerId == 0)
            {
                file1["size"] = f.FileLastSize;
            }
            else
            {
                file1["size"] = f.FileCurSize;
            }
            file1["code"] = f.FileCurCode;
            file1["modifyTime"] = f.FileModifyTime;
            file1["editorName"] = f.FileModifyOperatorName;
            file1["createTime"] = f.FileCreateTime;
            int userId = f.FileCreateOperator;
            file1["creatorId"] = userId;
            file1["creatorName"] = f.FileCreateOperatorName;
            file1["securityLevel"] = f.SecurityLevelId;
            file1["currentOperator"] = f.FileCurrentOperatorName;
            file1["currentOperatorId"] = f.FileCurrentOperatorId;
            file1["curVerId"] = f.FileCurVerId;
            file1["lastVerId"] = f.FileLastVerId;
            file1["curVerNumStr"] = f.FileCurVerNumStr;
            file1["lastVerNumStr"] = f.FileLastVerNumStr;
            file1["state"] = f.FileState;
            file1["remark"] = f.FileCurRemark;
            file1["parentFolderId"] = f.ParentFolderId;
            file1["path"] = f.FilePath;
            IEDoc2Folder fdr = WebsiteUtility.Instance.EDoc2FileManagement.GetParentFolder(f.ParentFolderId);
            file1["folderName"] = fdr.FolderName;
            return file1;
        }
    }
}
