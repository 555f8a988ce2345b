/*
 * Answers admin requests about files in audit, using the posted form and the current user's token.
 * The listing handler pages through all audit files from the document service and flattens each
 * one into a keyed dictionary, with the stored path rewritten into display names by AuditFilepath.
 * The other handler sends each posted file id to the document service's workflow-info update,
 * passing 0 and an empty string.
 */
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Package.Log;
using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    public class AdminAllAuditFilesManager : RichClientControl
    {
        protected void ChangeAuditFile(System.Collections.Generic.Dictionary<string, object> result)
        {
            // The form value must be present, or Split throws. A non-numeric id makes
            // Convert.ToInt32 throw partway through the loop, and ids before it are already
            // updated. Nothing is written to result.
            var fileIds = ((string)Context.Request.Form["fileIds"]).Split(',');
            foreach (string id in fileIds)
            {
                int fileId = Convert.ToInt32(id);
                WebsiteUtility.Instance.DocumentManagement.UpdateWfFileInfo(WebsiteUtility.CurrentUserToken, fileId, 0, "");
            }
        }

        protected void GetAllAuditFileList(System.Collections.Generic.Dictionary<string, object> result)
        {
            // Convert.ToInt32 turns a missing form value (null) into 0, but throws on non-numeric
            // text.
            int pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            int totalCount;
            List<IEDoc2File> fileList;
            WebsiteUtility.Instance.DocumentManagement.GetAllAuditFile(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out totalCount, out fileList);
            var files = new List<Dictionary<string, object>>();
            if (fileList != null)
            {
                Dictionary<string, object> file;
                foreach (MelvoZa.Document.IEDoc2File f in fileList)
                {
                    file = new Dictionary<string, object>();
                    file["type"] = 2;
                    file["id"] = f.FileId;
                    file["name"] = f.FileName;
                    // A current version id of 0 means the size comes from the last version
                    // instead. For example, with FileCurVerId 0, FileLastSize 2048 and FileCurSize
                    // 0, the reported size is 2048.
                    if (f.FileCurVerId == 0)
                    {
                        file["size"] = f.FileLastSize;
                    }
                    else
                    {
                        file["size"] = f.FileCurSize;
                    }
                    file["code"] = f.FileCurCode;
                    file["modifyTime"] = f.FileModifyTime;
                    file["checkOutTime"] = f.FileArchiveTime;
                    file["editorName"] = f.FileModifyOperatorName;
                    file["createTime"] = f.FileCreateTime;
                    int userId = f.FileCreateOperator;
                    file["creatorId"] = userId;
                    file["creatorName"] = f.FileCreateOperatorName;
                    file["securityLevel"] = f.SecurityLevelId;
                    file["currentOperator"] = f.FileCurrentOperatorName;
                    file["currentOperatorId"] = f.FileCurrentOperatorId;
                    file["curVerId"] = f.FileCurVerId;
                    file["lastVerId"] = f.FileLastVerId;
                    file["curVerNumStr"] = f.FileCurVerNumStr;
                    file["lastVerNumStr"] = f.FileLastVerNumStr;
                    file["state"] = f.FileState;
                    file["remark"] = f.FileCurRemark;
                    file["parentFolderId"] = f.ParentFolderId;
                    file["path"] = AuditFilepath(f.FilePath, userId);
                    file["incId"] = f.IncId;
                    files.Add(file);
                }
            }
            // totalCount is an out parameter, so it is assigned even when fileList comes back null
            // and files stays empty.
            result["files"] = files;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// Splits the stored path on backslashes and swaps the first segment for a display name:
        /// the company name for PublicRoot, the personal space name for PersonalRoot. For
        /// PersonalRoot, the second segment is also replaced by the creator's name when the user
        /// lookup succeeds. For example, PersonalRoot\7\a.doc becomes the space name, then the
        /// user's name, then a.doc. String.Replace swaps every occurrence of a segment, not just
        /// the leading one.
        /// </summary>
        private string AuditFilepath(string path, int userId)
        {
            string[] list = path.Split('\\');
            if (list[0] == "PublicRoot")
            {
                path = path.Replace(list[0], WebsiteUtility.GetCompanyName());
            }
            else if (list[0] == "PersonalRoot")
            {
                path = path.Replace(list[0], WebsiteUtility.GetPersonalSpaceName());
            BasicInfo userInfo=   WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(userId);
                if (userInfo != null)
                {
                    path = path.Replace(list[1], userInfo.Name);
                }
            }
            return path;
        }
    }
}
