/*
 * Serves the endpoints a security-scanning client calls to read whether scanning is on and which
 * engines are configured, to walk the document tree from the public, team and personal top folders
 * through paged folder listings, and to report each file's outcome. A passing file is marked
 * complete through document management. A failing file is written to the isolation records, and
 * only if that write succeeds is an isolation message broadcast to the instance. Overlay replaces
 * a file's latest version. All actions read shared state from the WebsiteUtility singleton and the
 * current user or token, and the status-style actions return a JSON dictionary whose "result" is 0
 * on success or an error code.
 */
using MelvoZa.Api;
using MelvoZa.Document;
using MelvoZa.Message;
using MelvoZa.Package.Log;
using MelvoZa.Dto.Org;
using MelvoZa.Website;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.WebApiServer.Filters.SecurityScan;
using UserInfo = MelvoZa.Dto.Org.UserInfo;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Document.SecurityScan
{
    /// <summary>
    /// The filter attribute sits on the class, so it wraps every action of this controller.
    /// </summary>
    [Area("Api")]
    [FileSecurityScanFilter]
    public class FileSecurityScanController : Controller
    {
        /// <summary>
        /// 获取安全扫描状态
        /// </summary>
        /// <returns></returns>
        public IActionResult GetStatus()
        {
       
            // The result is fixed at 0, and "enable" comes from document management, not from
            // InstanceConfiguration.EnableSecurityScan, which GetConfiguration returns.
            bool status = WebsiteUtility.Instance.DocumentManagement.GetEnableSecurityScan();
            var dict = new Dictionary<string, object>();
            dict.Add("result", 0);
            dict.Add("reason", string.Empty);
            dict.Add("enable", status);
            // These settings write dates in the Microsoft "\/Date(...)\/" form in local time; the
            // same settings are used by every dictionary response in this controller.
            string json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
            return Content(json);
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
            // entries, always in public, team, personal order.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.Instance.TopPublicFolderId, out folderPublic);
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.Instance.TopTeamFolderId, out folderTeam);
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.Instance.TopPersonalFolderId, out folderPersonal);

            List<IEDoc2FolderSecurityScanSimple> result = new List<IEDoc2FolderSecurityScanSimple>();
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
        private IEDoc2FolderSecurityScanSimple FolderConvertTopFolderResult(IEDoc2Folder folder)
        {
            // Only these five folder fields reach the client; every other IEDoc2Folder member is
            // left out of the response.
            var entity = new IEDoc2FolderSecurityScanSimple()
            {
                FolderId = folder.FolderId,
                FolderSize = folder.FolderSize,//文件总和大小
                FolderName = folder.FolderName,
                FolderCreateTime = folder.FolderCreateTime,
                FolderModifyTime = folder.FolderModifyTime
            };
            return entity;
        }
        /// <summary>
        /// 获取配置表
        /// </summary>
        /// <returns></returns>
        public IActionResult GetConfiguration()
        {
            // The anonymous type's member names become the JSON property names EnableSecurityScan
            // and SecurityScanEngineList.
            var result = new
            {
                WebsiteUtility.Instance.InstanceConfiguration.EnableSecurityScan,
                WebsiteUtility.Instance.InstanceConfiguration.SecurityScanEngineList
            };
            return Json(result);
        }

        /// <summary>
        /// 根据文件夹ID获取当前文件夹下的所有文档
        /// 严格按照标准接口扫描
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public IActionResult GetFolderChildren(int folderId, int pageNum, int pageSize)
        {
            string token = WebsiteUtility.CurrentUserToken;
            UserInfo user = WebsiteUtility.CurrentUser;
            // A zero or negative page size becomes 500, while pageNum passes through as given;
            // pageNum=2 with pageSize=0 builds <PageNum>2</PageNum><PageSize>500</PageSize>.
            pageSize = pageSize <= 0 ? 500 : pageSize;
            // The listing is always sorted by basic:name in ascending order (SortDesc is false),
            // so paging runs through a stable order.
            string xml = string.Format("<GetListArgs><PageNum>{0}</PageNum><PageSize>{1}</PageSize><SortInfoName>basic:name</SortInfoName><SortDesc>false</SortDesc></GetListArgs>", pageNum, pageSize);
            // The listing info is serialized directly as the response body.
            int status = WebsiteUtility.Instance.DocumentManagement.GetFolderChildrenForSecurityScan(token, folderId, xml, out IDocListInfoSecurityScan info);
            return Json(info);
        }

        /// <summary>
        /// 覆盖换版
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public IActionResult Overlay(int fileId, int size, string remark)
        {
            var model = new MelvoZa.Website.WebControls.RegionDocOperationApi();
            string token = WebsiteUtility.CurrentUserToken;
            
            WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out IEDoc2File iFile);
            // An unknown file id ends here with result 601 and an empty reason, before any version
            // work starts.
            if (iFile == null)
            {
                return Content(JsonConvert.SerializeObject(new Dictionary<string, object> { { "result", 601 }, { "reason", string.Empty } }));//参数异常
            }
            // The same dictionary is the input to CheckAndCreateDocInfo and, inputs included, the
            // serialized response, so whatever that call writes into it (such as "result") reaches
            // the client.
            var dict = new Dictionary<string, object>();
            dict.Add("strategy", "overlayLatestVersion");
            dict.Add("fileModel", "UPDATE");
            dict.Add("fileName", iFile.FileName);
            dict.Add("folderId", iFile.ParentFolderId);
            dict.Add("fullPath", iFile.FilePath);
            dict.Add("fileRemark", iFile.FileRemark);
            dict.Add("token", token);
            dict.Add("fileId", fileId);
            dict.Add("size", size);
            // A value of 1 marks the request as coming from the security scan rather than an
            // ordinary upload.
            dict.Add("securityScan", 1);//#1 发起端为安全扫描
            model.CheckAndCreateDocInfo(dict);
            string json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
            int? result = dict["result"] as int?;
            return Content(json);
        }
        /// <summary>
        /// 安全扫描状态  不通过
        /// 文件隔离区相关功能
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="engine">引擎</param>
        /// <param name="remark">备注</param>
        /// <returns></returns>
        public IActionResult DeleteFile(int fileId, int engine, string remark)
        {
            string token = WebsiteUtility.CurrentUserToken;
            UserInfo userInfo = WebsiteUtility.CurrentUser;
            int result = 0;
            var dict = new Dictionary<string, object>();
             // A non-zero code from the lookup is returned as "result" on its own, with no
             // "reason" key.
             result = WebsiteUtility.Instance.DocumentManagement.GetFileById(out FileData fileData, fileId);
            if (result != 0)
            {
                dict.Add("result", result);
            }
            else
            {
                // The remark names the configured engine whose Engine value is 2; when none is
                // configured, the ?. yields null and the concatenation leaves the engine name
                // blank.
                var engineModel = WebsiteUtility._instance.InstanceConfiguration.SecurityScanEngineList.FirstOrDefault(x => x.Engine == 2);
                string newRemark = "未通过" + engineModel?.Name + "杀毒引擎扫描";
                LogManager.Info(String.Format("文件进入隔离区=》fileId:{0};User:{1};engine:{2};engineItem:{3};newRemark:{4};remark:{5}", fileId, userInfo?.Account, engine, engineModel, newRemark, remark), null);
                #region 文件添加到杀毒隔离记录中
                // The file's path is resolved to a name path that is stored with the isolation
                // record.
                WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(fileData.FilePath, out string filenamepath);
                // A single record is posted, with Status 1, the local current time as check time,
                // and the remark built above as its reason.
                AntivirusResult[] model = new AntivirusResult[] 
                {
                    new AntivirusResult()
                    {
                        FileId=fileId,
                        Status=1,
                        FileName=fileData.FileName,
                        FileVerId=fileData.FileVerId,
                        Reason=newRemark,
                        FileCheckTime=DateTime.Now,
                        FileCreateoperator=fileData.FileCreateOperator,
                        FileCreatetime=fileData.FileCreateTime,
                        FileNamepath=filenamepath
                    }
                };
                result = WebsiteUtility.Instance.FileIsolatedManagement.PostAntivirusResult(model);
                #endregion
                #region 后续操作
                //通知安全扫描迭代器关闭不通过管理端
                if (result == 0)
                {
                    // The message carries the file id, the SecurityScan_Isolated type, the current
                    // user's identity and the engine from the request, and is broadcast through
                    // the application's instance notification.
                    SecurityScanOperationMessage message = new SecurityScanOperationMessage(fileData.FileId, (int)EDoc2InstanceMessageType.SecurityScan_Isolated, userInfo.IdentityId, engine);
                    EDoc2InstanceMessageData data = new EDoc2InstanceMessageData(WebsiteUtility.Instance, message.OperateType, message);
                    EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(data);
                }

                // The response carries the isolation write's code whether or not the notification
                // was sent.
                dict.Add("result", result);
                dict.Add("reason", string.Empty);
                #endregion
            }

            string json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
            return Content(json);
        }

        /// <summary>
        /// 安全扫描状态  通过
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        public IActionResult ScanComplete(string fileid, int engine)
        {
            int result = 0;
            var dict = new Dictionary<string, object>(); 
            string json = string.Empty;
            // A missing engine list leaves engineItem null through the ?., which leads to 5707
            // below.
            var engineItem = WebsiteUtility._instance.InstanceConfiguration.SecurityScanEngineList?.FirstOrDefault(x => x.Engine == engine);
            // An id that fails to parse becomes 0, so "abc", "0" and "-5" all give 601.
            int.TryParse(fileid, out int _fileId);
            // Checks run in order, so a bad id together with an unknown engine reports 601, not
            // 5707.
            if (_fileId <= 0)
            {
                result = 601;//参数异常
            }
            else if (engineItem == null)
            {
                result = 5707;//没有此引擎
            }
            else if (!engineItem.Enable)
            {
                result = 5706;//没有开启此引擎
            }
            dict.Add("result", result);
            dict.Add("reason", string.Empty);
            if (result != 0)
            {
                json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
                return Content(json);
            }
            var userInfo = WebsiteUtility.CurrentUser;
            // Only after all three checks pass is the file marked complete, with the current
            // user's identity and the matched engine's number.
            WebsiteUtility._instance.DocumentManagement.SecurityScanSetComplete(_fileId, userInfo.IdentityId, engineItem.Engine);
            json = JsonConvert.SerializeObject(dict, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Local });
            return Content(json);
        }

    }
}
