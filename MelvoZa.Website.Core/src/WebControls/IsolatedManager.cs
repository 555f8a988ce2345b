/*
 * Handlers for quarantined files: each reads fields from the current request's form, calls the
 * matching method on WebsiteUtility.Instance.FileIsolatedManagement, and writes a status code
 * under "result", plus any data, into the caller's dictionary. A missing or empty input gives
 * result 1 without calling the service, while the restore and delete handlers stop at the first id
 * the service rejects. The listing handler turns a user or department filter into a list of user
 * ids before paging, then rewrites each returned path for display. MyAsyncInfo only carries a byte
 * buffer and an SslStream together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using System.Web;
using MelvoZa.Dto.Org;
using MelvoZa.Data;
using MelvoZa.Core;
using MelvoZa.Watermark;
using System.Collections;
using System.IO.Compression;
using System.Data;
using CsQuery;
using MelvoZa.FileAgent;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Bundles a byte buffer with an SslStream so the two can be passed as one object; the
    /// constructor only stores the references it is given.
    /// </summary>
    public class MyAsyncInfo
    {
        public byte[] ByteArray
        {
            get;
            set;
        }

        public SslStream MyStream
        {
            get;
            set;
        }

        public MyAsyncInfo(byte[] array, SslStream stream)
        {
            this.ByteArray = array;
            this.MyStream = stream;
        }

    }

    /// <summary>
    /// 文件认证成功与隔离控件
    /// </summary>
    public class IsolatedManager : RichClientControl
    {
        /// <summary>
        /// 检查认证文件是否执行过了
        /// </summary>
        /// <param name="result"></param>
        public void CheckAntivirusIsExecuted(Dictionary<string, object> result)
        {
            // fileVerIds is a comma-separated list of file version ids.
            string fileVerIds = Context.Request.Form["fileVerIds"];
            if (!string.IsNullOrEmpty(fileVerIds))
            {
                // RemoveEmptyEntries drops blanks, so "3,,5" yields two ids.
                var verIds = fileVerIds.Split(",", StringSplitOptions.RemoveEmptyEntries);
                if (verIds != null && verIds.Any())
                {
                   // The string goes in by ref, so whatever value the service leaves in it is what
                   // gets returned under "fileVerIds" when ret is 0.
                   var  ret = WebsiteUtility.Instance.FileIsolatedManagement.CheckAntivirusIsExecuted(verIds.StringArrayToIntArray(), ref fileVerIds);
                    if (ret == 0)
                    {
                        result.Add("fileVerIds", fileVerIds);
                        result.Add("result", 0);
                        return;
                    }
                    else
                    {
                        result.Add("result", ret);
                        return;
                    }
                }
            }
            // Reached when the field is missing or empty, or holds only commas such as ",", so
            // nothing was checked.
            result.Add("result", 1);
        }
        /// <summary>
        /// 传回文件认证结果(接口为客户提供)
        /// </summary>
        public void PostAntivirusResult(Dictionary<string, object> result)
        {
            // Expected to be a JSON array of AntivirusResult objects; malformed JSON makes
            // JsonConvert throw out of this method.
            var antivirusResult = Context.Request.Form["antivirusResult"];
            if (!string.IsNullOrEmpty(antivirusResult))
            {
                var postResult = JsonConvert.DeserializeObject<IEnumerable<MelvoZa.Document.AntivirusResult>>(antivirusResult);
                // Both "[]" and "null" fall through to result 1.
                if (postResult != null && postResult.Any())
                {
                    var ret = WebsiteUtility.Instance.FileIsolatedManagement.PostAntivirusResult(postResult);
                    result.Add("result", ret);
                    return;
                }
            }
            result.Add("result", 1);
        }
        /// <summary>
        /// 获得被隔离文件(根据用户查询被隔离文件)
        /// </summary>
        public void GetIsolatdFiles(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            var form = Context.Request.Form;
            int pageNumber = Convert.ToInt32(form["pageNumber"]);
            int pageSize = Convert.ToInt32(form["pageSize"]);
            var sortField = form["sortField"];
            var sortOrder = form["sortOrder"];
            var fileName = form["fileName"];
            // A blank userId or departmentId becomes 0, meaning that filter is not set.
            int userId = string.IsNullOrWhiteSpace(form["userId"]) ? 0 : Convert.ToInt32(form["userId"]);
            int departmentId = string.IsNullOrWhiteSpace(form["departmentId"]) ? 0 : Convert.ToInt32(form["departmentId"]);
            // A blank date becomes DateTime.MinValue and is passed to the service unchanged.
            DateTime uploadTimeStart = string.IsNullOrWhiteSpace(form["uploadTimeStart"]) ? DateTime.MinValue : Convert.ToDateTime(form["uploadTimeStart"]);
            DateTime uploadTimeEnd = string.IsNullOrWhiteSpace(form["uploadTimeEnd"]) ? DateTime.MinValue : Convert.ToDateTime(form["uploadTimeEnd"]);
            // Only the exact text "desc" sorts descending; "DESC" or a missing value sorts
            // ascending.
            bool desc = sortOrder == "desc" ? true : false;
            List<int> userIdList = new List<int>();
            bool isUserGroup = false;
            // With only a department chosen, the ids of all its users are collected; isUserGroup
            // is set even if the department is not found, leaving the list empty.
            if (userId == 0 && departmentId != 0)
            {
                var departmentInfo = OrgServiceFactory.DepartmentService.GetDepartmentByIdentityId(departmentId);
                if (departmentInfo != null)
                {
                    userIdList = OrgServiceFactory.UserService.GetUsersInDepartment(departmentInfo.ID, false).Select(x => x.IdentityId).ToList();
                }
                isUserGroup = true;
            }
            // If both userId and departmentId are set, neither branch runs, so the list stays
            // empty and isUserGroup stays false.
            if (userId != 0 && departmentId == 0)
            {
                userIdList.Add(userId);
            }
            int ret;
            var pageCount = 0;
            var totalCount = 0;
            List<Dictionary<string, object>> files = null;
            ret = WebsiteUtility.Instance.FileIsolatedManagement.GetPagedIsolatedFiles(userToken, isUserGroup, pageNumber, pageSize, sortField, desc, userIdList, uploadTimeStart, uploadTimeEnd, fileName, ref pageCount, ref totalCount, ref files);
            // The raw path is kept in FilePath before FileNamePath is replaced with its display
            // form.
            foreach (var dic in files)
            {
                dic["FilePath"] = dic["FileNamePath"].ToString();
                dic["FileNamePath"] = ProcessingPath(dic["FileNamePath"].ToString());
            }
            result["files"] = files; ;
            result["result"] = ret;
            result["pageCount"] = pageCount;
            result["totalCount"] = totalCount;
        }
        /// <summary>
        /// Maps a leading root token to its display name, e.g. "PersonalRoot/a.doc" becomes the
        /// personal space name plus "/a.doc". Replace changes every occurrence of the token, not
        /// only the prefix, and a null name removes it, leaving "/a.doc".
        /// </summary>
        private string ProcessingPath(string path)
        {
            if (path.StartsWith("PublicRoot"))
            {
                path = path.Replace("PublicRoot", WebsiteUtility.GetCompanyName()??"");
            }
            else if (path.StartsWith("PersonalRoot"))
            {
                path = path.Replace("PersonalRoot", WebsiteUtility.GetPersonalSpaceName()??"");
            }
            else if (path.StartsWith("Team"))
            {
                path = path.Replace("Team", WebsiteUtility.GetTeamSpaceName() ?? "");
            }
            return path;
        }
        /// <summary>
        /// 恢复被隔离文件(还原文件到上传时的路径)
        /// </summary>
        public void RestoreIsolatedFiles(Dictionary<string, object> result)
        {
            // ret starts at 1, so a missing fileIds reports 1; on failure the ids before it stay
            // restored and "msg" names the failing one, e.g. "fileId:17".
            int ret = 1;
            string fileIds = Context.Request.Form["fileIds"];
            var userToken = WebsiteUtility.CurrentUserToken;
            if (!string.IsNullOrEmpty(fileIds))
            {
                var ids = fileIds.Split(",", StringSplitOptions.RemoveEmptyEntries).StringArrayToIntArray();
                foreach (var id in ids)
                {
                    ret = WebsiteUtility.Instance.FileIsolatedManagement.RestoreIsolatedFiles(userToken, id);
                    if (ret != 0)
                    {
                        result.Add("msg", $"fileId:{id.ToString()}");
                        result.Add("result", ret);
                        return;
                    }
                }
            }
            result.Add("result", ret);
        }
        /// <summary>
        /// 删除被隔离文件
        /// </summary>
        public void DeleteIsolatedFiles(Dictionary<string, object> result)
        {
            // Same flow as restore: stops at the first failing id, and the deletions already made
            // are kept.
            int ret = 1;
            string fileIds = Context.Request.Form["fileIds"];
            var userToken = WebsiteUtility.CurrentUserToken;
            if (!string.IsNullOrEmpty(fileIds))
            {
                var ids = fileIds.Split(",", StringSplitOptions.RemoveEmptyEntries).StringArrayToIntArray();
                foreach (var id in ids)
                {
                    ret = WebsiteUtility.Instance.FileIsolatedManagement.DeleteIsolatedFiles(userToken, id);
                    if (ret != 0)
                    {
                        result.Add("msg", $"fileId:{id.ToString()}");
                        result.Add("result", ret);
                        return;
                    }
                }
            }
            result.Add("result", ret);
        }
        /// <summary>
        /// 根据文件Id获得文件认证结果详情
        /// </summary>
        public void GetFileDetailsVersionInfoByFileId(Dictionary<string, object> result)
        {
            // int.Parse throws if fileId is missing or not numeric; the current user's Lang is
            // passed to the service along with the id.
            int fileId = int.Parse(Context.Request.Form["fileId"]);
            var lang = WebsiteUtility.CurrentUser.Lang;
            int ret;
            List<Dictionary<string, object>> antivirusResult;
            ret = WebsiteUtility.Instance.FileIsolatedManagement.GetFileVerAntivirusDetailsByFileId(fileId, lang, out antivirusResult);
            result["result"] = ret;
            result["fileAntivirusDetails"] = antivirusResult;
        }
    }
}
