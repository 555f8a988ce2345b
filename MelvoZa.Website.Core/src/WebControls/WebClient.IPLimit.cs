/*
 * Sets, reads and deletes a folder's IP restriction record, and reports two permission flags for a
 * file. The folder handlers look up the folder's existing limits through SystemManagement and act
 * only on the first record returned, updating it if present or creating one if not. Every handler
 * puts a status code in result["result"]; failure paths that the code detects itself are reported
 * as 1.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MelvoZa.Dto.Org;
using Newtonsoft.Json;
using MelvoZa.Document;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// IP限制
    /// </summary>
    public partial class WebClient
    {

        /// <summary>
        /// 设置文件夹IP限制
        /// </summary>
        public void SetFolderIPLimit(Dictionary<String, Object> result)
        {
            var folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            var IPLimit = (string)Context.Request.Form["IPLimit"];
            // The signed-in user's id is stored with the limit on both update and create.
            var userList = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
            var id = 0;
            List<EDoc2FolderIPLimit> folderIpLimits = new List<EDoc2FolderIPLimit>();
            var res = WebsiteUtility.Instance.SystemManagement.GetFolderIpLimit(folderId, out folderIpLimits);
            // Create or update happens only when the lookup returns 0; if several limits exist,
            // only the first is updated.
            if (res == 0)
            {
                if (folderIpLimits.Count > 0)
                {
                    // Update
                    id = folderIpLimits[0].id;
                    res = WebsiteUtility.Instance.SystemManagement.UpdateForderIPLimit(id, folderId, userList, IPLimit);
                }
                else
                {
                    // Create
                    res = WebsiteUtility.Instance.SystemManagement.CreateForderIPLimit(folderId, userList, IPLimit);
                }
            }
            else
            {
                // Any nonzero lookup status is reported as 1 rather than passed through.
                res = 1; //修改失败
            }
            result["result"] = res;
        }

        /// <summary>
        /// 获取文件夹IP限制
        /// </summary>
        public void GetFolderIPLimit(Dictionary<String, Object> result)
        {
            var folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            List<EDoc2FolderIPLimit> folderIpLimits = new List<EDoc2FolderIPLimit>();
            var res = WebsiteUtility.Instance.SystemManagement.GetFolderIpLimit(folderId, out folderIpLimits);
            result["result"] = res;
            result["folderIPLimits"] = folderIpLimits;
        }

        /// <summary>
        /// 删除文件夹IP限制
        /// </summary>
        public void DeleteFolderIPLimit(Dictionary<String, Object> result)
        {
            var folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            List<EDoc2FolderIPLimit> folderIpLimits = new List<EDoc2FolderIPLimit>();
            var res = WebsiteUtility.Instance.SystemManagement.GetFolderIpLimit(folderId, out folderIpLimits);
            // Deletion depends only on whether a limit record was returned, not on the lookup
            // status; it removes just the first record.
            if (folderIpLimits != null && folderIpLimits.Count > 0)
            {
                var id = folderIpLimits[0].id;
                res = WebsiteUtility.Instance.SystemManagement.deleteFolderIPLimit(id);
            }
            else
            {
                res = 1; //修改失败
            }
            result["result"] = res;
        }

        /// <summary>
        /// 文件权限
        /// </summary>
        public void GetPermByFileId(Dictionary<String, Object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
            IEDoc2File fileInfo;
            int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out fileInfo);
            result["result"] = res;
            // Both flags default to false, so the keys are present even when the file is not
            // found.
            result["metadataPerm"] = false;//元数据编辑权限
            result["setLvlPerm"] = false;//密级设置权限
            if (fileInfo != null)
            {
                int permission;
                // The permission value is a bit mask; the status returned by this call is not
                // checked.
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(GetTokenByCondition(), fileInfo.FileId, out permission, "");
                // Bit 8 (256) marks metadata editing and bit 30 (1073741824) marks
                // classification-level setting, per the labels above; for example 1073742080 sets
                // both flags to true.
                result["metadataPerm"] = (permission & 256) > 0;
                result["setLvlPerm"] = (permission & 1073741824) > 0;
            }
        }
    }
}
