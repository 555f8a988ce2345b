/*
 * Serves the fuse-backup counterpart of the security-scan endpoints: reading whether fuse backup
 * is enabled, listing the top folders and paged folder contents, marking a file as backed up, and
 * resetting backup status. Complete and ResetFuseBackup hand off to document management and return
 * its code as "result" in a JSON dictionary, and Complete refuses to run while FuseBackupEnable is
 * off.
 */
using MelvoZa.Api;
using MelvoZa.Document;
using MelvoZa.Message;
using MelvoZa.Package.Log;
using MelvoZa.Website;
using MelvoZa.Website.WebControls;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using MelvoZa.WebApiServer.Filters.SecurityScan;
using LogManager = MelvoZa.Package.Log.LogManager;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Document.SecurityScan
{
    /// <summary>
    /// The filter attribute sits on the class, so it wraps every action of this controller.
    /// </summary>
    [Area("Api")]
    [FuseBackupFilter]
    public class FuseBankupController : Controller
    {
        /// <summary>
        /// 获取配置表
        /// </summary>
        /// <returns></returns>
        public IActionResult GetConfiguration()
        {
            // Only the FuseBackupEnable flag is returned, under that same property name.
            var result = new
            {
                WebsiteUtility.Instance.InstanceConfiguration.FuseBackupEnable
            };
            return Json(result);
        }
        /// <summary>
        /// 获取顶级文件夹
        /// [{"FolderId":3,"FolderName":"全部文档","FolderSize":2148333066,"FolderCreateTime":"2018/4/19 9:57:37","FolderModifyTime":"2018/4/19 9:57:37"}]
        /// </summary>
        /// <returns></returns>
        public IActionResult GetTopFolder()
        {
            IEDoc2Folder folderPublic, folderTeam, folderPersonal;
            // A lookup that leaves its out folder null is dropped, so the list holds zero to three
            // entries in public, team, personal order.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.Instance.TopPublicFolderId, out folderPublic);
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.Instance.TopTeamFolderId, out folderTeam);
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.Instance.TopPersonalFolderId, out folderPersonal);

            List<IEDoc2FolderFuseBackupSimple> result = new List<IEDoc2FolderFuseBackupSimple>();
            if (folderPublic != null) { result.Add(FolderConvertTopFolderResult(folderPublic)); }// 公共目录
            if (folderTeam != null) { result.Add(FolderConvertTopFolderResult(folderTeam)); }// 团队目录
            if (folderPersonal != null) { result.Add(FolderConvertTopFolderResult(folderPersonal)); }// 个人目录

            return Json(result);
        }
        /// <summary>
        /// 顶级文件夹返回结果修饰
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private IEDoc2FolderFuseBackupSimple FolderConvertTopFolderResult(IEDoc2Folder folder)
        {
            // Only these five folder fields reach the client.
            var entity = new IEDoc2FolderFuseBackupSimple()
            {
                FolderId = folder.FolderId,
                FolderSize = folder.FolderSize,//文件总和大小
                FolderName = folder.FolderName,
                FolderCreateTime = folder.FolderCreateTime,
                FolderModifyTime = folder.FolderModifyTime
            };
            return entity;
        }
        public IActionResult GetFolderChildren(int folderId, int pageNum, int pageSize)
        {
            string token = WebsiteUtility.CurrentUserToken;
            var user = WebsiteUtility.CurrentUser;
            // A zero or negative page size becomes 500; pageNum=1 with pageSize=-1 requests
            // <PageNum>1</PageNum><PageSize>500</PageSize>, sorted by name in ascending order.
            int _pagesize = pageSize <= 0 ? 500 : pageSize;
            string xml = string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize><SortInfoName>basic:name</SortInfoName><SortDesc>false</SortDesc></GetListArgs>", pageNum, _pagesize); 
            // The listing info from the fuse-backup variant is serialized directly as the
            // response.
            int status = WebsiteUtility.Instance.DocumentManagement.GetFolderChildrenForFuseBackup(token, folderId, xml, out IDocListInfoFuseBackup info);
            return Json(info);
        }

        public IActionResult Complete(string fileid)
        {
            int result = 0;
            var dict = new Dictionary<string, object>(); 
            string json = string.Empty;
            // An id that fails to parse becomes 0 and is rejected with 601 below.
            int.TryParse(fileid, out int _fileId);
            string msg = string.Empty;
            // The id is checked before the feature flag, so a bad id reports 601 even while fuse
            // backup is off.
            if (_fileId <= 0)
            {
                result = 601;//参数异常
            }
            else if(!WebsiteUtility._instance.InstanceConfiguration.FuseBackupEnable)
            {
                // A disabled feature reports result 1 with this text as its reason, and nothing is
                // marked.
                msg = "功能未启用";
                result = 1;
            }
            dict.Add("result", result);
            dict.Add("reason", msg);
            if (result != 0)
            {
                json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
                return Content(json);
            }
            var userInfo = WebsiteUtility.CurrentUser;
            // The placeholder 0 is replaced by the code from FuseBackupSetComplete, which is
            // called with the current user's identity and a fixed third argument of 1.
            dict["result"] = WebsiteUtility._instance.DocumentManagement.FuseBackupSetComplete(_fileId, userInfo.IdentityId, 1);
            json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
            return Content(json);
        }


        public IActionResult ResetFuseBackup()
        {
            var dict = new Dictionary<string, object>();
            int result = 0;
            string msg = string.Empty;
            // These defaults exist only to hold the keys; "result" is overwritten by the reset's
            // code.
            dict.Add("result", result);
            dict.Add("reason", msg);
            // The same Guid tags the start and end log lines, so the two entries for one reset
            // call can be paired.
            Guid guid = Guid.NewGuid();
            LogManager.Info(string.Format("{0} ResetFuseBackup -> Start", guid) , nameof(FuseBankupController));
            // Unlike Complete, this action does not consult FuseBackupEnable itself before
            // resetting.
            dict["result"] = WebsiteUtility._instance.DocumentManagement.FuseBackupResetStatus();
            LogManager.Info(string.Format("{0} ResetFuseBackup -> End", guid), nameof(FuseBankupController));
            string json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
            return Content(json);
        }
    }
}
