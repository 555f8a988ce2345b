/*
 * Serves two kinds of browser office editors. The WOPI routes give a WOPI client file metadata,
 * content and lock handling, and take its auto-saved content back. The WebOffice routes hand the
 * file to a document server, accept its save callbacks, and ask it to force-save. Every entry
 * point first decrypts a parameter string into a permission object (OOSManager for WOPI,
 * OnlyOfficeManager for WebOffice), checks the needed right and an age limit counted from
 * VerifyTime, then delegates the work to that manager. Failures are logged and answered with an
 * empty result, null or a default code rather than an exception.
 */
using MelvoZa.Package.Log;
using MelvoZa.Common;
using MelvoZa.Api.Region;
using MelvoZa.Document;
using MelvoZa.Website;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.OnlineEditing;
using MelvoZa.Website.Core.OnlineEditing.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelvoZa.Website.Core.Utils;
using MelvoZa.Swagger.Extensions;

namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// Hidden from Swagger and the API explorer, so these endpoints are left out of generated API
    /// documentation.
    /// </summary>
    [HiddenApi]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class OnlineEditingController : BaseController
    {

        #region office在线编辑相关接口

        /// <summary>
        /// 获取文件信息(文件在线预览服务定时刷新链接时的访问地址）
        /// </summary>
        /// <param name="id">文件标识</param>
        /// <param name="access_token">令牌</param>
        /// <returns></returns>
        [Route("wopi/files/{id}"), HttpGet, HttpPost]
        public ActionResult GetFileInfo(string id, string access_token, string clientType)
        {
            // Declared outside the try so the catch can log which file and version failed; both
            // stay 0 if decryption itself throws.
            int currentFileId = 0, currentFileVerId = 0;

            try
            {
                // A failed decryption yields null, and the client gets an empty response with
                // nothing but a log entry.
                var oosExtendInfo = OOSManager.Instance.GetOOSExtendByEncryptData(access_token);
                if (oosExtendInfo == null)
                {
                    LogManager.Error("GetFileInfo()", "access_token解密失败，oosExtendInfo为空");
                    return new EmptyResult();
                }
                currentFileId = oosExtendInfo.FileId;
                currentFileVerId = oosExtendInfo.CurrentFileVerId;
                if (!oosExtendInfo.CanPreview)
                {
                    LogManager.Error($"GetFileInfo()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"无预览权限，CanPreview:{oosExtendInfo.CanPreview}");
                    return new EmptyResult();
                }

                var date = System.DateTime.Now;
                // The link is honored for 2 days after VerifyTime. One generated at 10:00 on day 1
                // is refused from just after 10:00 on day 3.
                if (DateTime.Compare(date, oosExtendInfo.VerifyTime.AddDays(2)) > 0)
                {
                    LogManager.Error($"GetFileInfo()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"参数过期，参数生成时间:{oosExtendInfo.VerifyTime}");
                    return new EmptyResult();
                }
                // GET is answered with file metadata. POST carries the operation named in the
                // X-WOPI-Override header.
                var method = this.Request.Method ?? "";
                if (string.Compare(method, "get", true) == 0)
                {
                    var currentFile = RegionApi.GetFileById(currentFileId);
                    if (currentFile == null)
                    {
                        return new EmptyResult();
                    }
                    var isDisablePrint = !oosExtendInfo.CanPrint;
                    var isBanEditFile = !oosExtendInfo.CanPrint;
                    // On a mobile client opening a .doc or .docx file (compared
                    // case-insensitively), printing is disabled and ProtectInClient is cleared,
                    // whatever the permissions say. Other file types keep the permission-derived
                    // values.
                    if (!string.IsNullOrEmpty(clientType) && clientType.ToLower() == "mobile")
                    {
                        if (currentFile.FileExtName.ToLower() == ".doc" || currentFile.FileExtName.ToLower() == ".docx")
                        {
                            isDisablePrint = true;
                            isBanEditFile = false;
                        }
                    }
                    // The SHA256 property lets the WOPI client compare its cached copy with the
                    // stored content.
                    var sha256 = OOSManager.Instance.GetFileSHA256(oosExtendInfo);
                    // WebEditingDisabled, ReadOnly, SupportsUpdate and UserCanWrite all follow
                    // CanEdit, and Version carries the current version id as text.
                    var checkFileInfo = new WopiCheckFileInfo
                    {
                        BaseFileName = currentFile.FileName,
                        FileExtension = currentFile.FileExtName,
                        OwnerId = currentFile.FileCreateOperator.ToString() ?? "",
                        UserId = oosExtendInfo.UserAccount,
                        UserFriendlyName = oosExtendInfo.UserName,
                        DisablePrint = isDisablePrint,
                        WebEditingDisabled = !oosExtendInfo.CanEdit,
                        //不允许多人并发操作
                        ReadOnly = !oosExtendInfo.CanEdit,
                        SupportsUpdate = oosExtendInfo.CanEdit,
                        UserCanWrite = oosExtendInfo.CanEdit,
                        //不允许锁文档
                        SupportsLocks = false,
                        Size = currentFile.FileLastSize,
                        SHA256 = sha256,
                        Version = currentFileVerId.ToString() ?? "",
                        ProtectInClient = isBanEditFile
                    };
                    return new JsonResult(checkFileInfo);
                }

                if (string.Compare(method, "post", true) == 0)
                {
                    if (this.Request.Headers.ContainsKey("X-WOPI-Override"))
                    {
                        var operation = this.Request.Headers["X-WOPI-Override"].FirstOrDefault();
                        if (!string.IsNullOrWhiteSpace(operation))
                        {
                            switch (operation)
                            {
                                // COBALT requests are answered with a plain OK and no further
                                // processing.
                                case "COBALT":
                                    OOSManager.Instance.SetOkResponse(this.Response);
                                    break;
                                case "LOCK":
                                case "UNLOCK":
                                case "REFRESH_LOCK":
                                case "GET_LOCK":
                                    string refreshToken;
                                    // When there is no PublishCode and the stored token is no
                                    // longer logged in, it is swapped for an impersonated token of
                                    // the same user before locking. If none can be obtained, the
                                    // request ends with an empty response.
                                    if (string.IsNullOrEmpty(oosExtendInfo.PublishCode) && !RegionApi.IsLogin_Online(oosExtendInfo.Token))
                                    {
                                        if (OOSManager.Instance.GetImpersonateTokenByInvalidToken(oosExtendInfo.UserAccount, currentFileId, currentFileVerId, out refreshToken))
                                        {
                                            //更新token
                                            oosExtendInfo.Token = refreshToken;
                                        }
                                        else
                                        {
                                            return new EmptyResult();
                                        }
                                    }
                                    // ProcessLock answers through the Response object itself;
                                    // AutoSaveFile relies on this by reading StatusCode after the
                                    // same call.
                                    OOSManager.Instance.ProcessLock(id, oosExtendInfo, this.Request, this.Response, false);
                                    break;
                                case "PUT_RELATIVE":

                                    // PUT_RELATIVE, like any unrecognized override, is answered
                                    // with status 500.
                                    OOSManager.Instance.SetResponseInfo(500, "NotImplementedResult", "text/html", this.Response);

                                    break;
                                default:

                                    OOSManager.Instance.SetResponseInfo(500, "NotImplementedResult", "text/html", this.Response);

                                    break;
                            }
                        }
                        else
                        {
                            // A blank override value is rejected the same way as a missing header.
                            OOSManager.Instance.SetResponseInfo(500, "Invalid request parameters", "text/html", this.Response);
                        }
                    }
                    else
                    {
                        OOSManager.Instance.SetResponseInfo(500, "Invalid request parameters", "text/html", this.Response);
                    }
                }
                else
                {
                    OOSManager.Instance.SetResponseInfo(500, "Invalid request method", "text/html", this.Response);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the file and version ids, and the client then
                // receives an empty response.
                LogManager.Error($"GetFileInfo()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
            return new EmptyResult();
        }

        /// <summary>
        /// 获取文件流(文件在线预览服务定时刷新链接时的访问地址）
        /// </summary>
        /// <param name="id">文件标识</param>
        /// <param name="access_token">令牌</param>
        /// <returns></returns>
        [Route("wopi/files/{id}/contents"), HttpGet]
        public FileStreamResult GetFile(string id, string access_token)
        {
            // Stays null after any failed check or exception, so the action returns null instead
            // of a stream.
            FileStreamResult memoryStream = null;
            int currentFileId = 0, currentFileVerId = 0;
            try
            {
                var oosExtendInfo = OOSManager.Instance.GetOOSExtendByEncryptData(access_token);
                if (oosExtendInfo == null)
                {
                    LogManager.Error("GetFile()", "access_token解密失败，oosExtendInfo为空");
                    return null;
                }
                currentFileId = oosExtendInfo.FileId;
                currentFileVerId = oosExtendInfo.CurrentFileVerId;
                if (!oosExtendInfo.CanPreview)
                {
                    LogManager.Error($"GetFile()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"无预览权限，CanPreview:{oosExtendInfo.CanPreview}");
                    return null;
                }

                var date = System.DateTime.Now;
                // Same 2-day window as GetFileInfo.
                if (DateTime.Compare(date, oosExtendInfo.VerifyTime.AddDays(2)) > 0)
                {
                    LogManager.Error($"GetFile()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"参数过期，参数生成时间:{oosExtendInfo.VerifyTime}");
                    return null;
                }
                Stream stream = null;
                //历史版本 或者 收文 流程文本编辑控件，直接返回文件原始内容
                if (oosExtendInfo.IsHistoryVer || oosExtendInfo.FileState == 0)
                {
                    // History versions and FileState 0 always get the stored content, even if an
                    // auto-save temp file exists.
                    stream = OOSManager.Instance.GetFileStreamByOOSParams(oosExtendInfo);
                }
                else
                {
                    //优先判断是否有自动保存临时文件
                    var isExitsTempFile = TempFileUtils.IsExitsTempFileByVerId(oosExtendInfo.Token, EDoc2EditType.DocOffice, currentFileVerId);
                    // An auto-save temp file found for this token, the DocOffice type and the
                    // version id is served in place of the stored file.
                    if (isExitsTempFile)
                    {
                        byte[] bytes = null;
                        TempFileUtils.GetTempFileBytes(oosExtendInfo.Token, EDoc2EditType.DocOffice, currentFileVerId, out bytes);
                        // The temp bytes are wrapped in a MemoryStream; FileStreamResult disposes
                        // the stream after writing it.
                        stream = new MemoryStream(bytes);
                    }
                    else
                    {
                        stream = OOSManager.Instance.GetFileStreamByOOSParams(oosExtendInfo);
                    }
                }
                memoryStream = new FileStreamResult(stream, "application/octet-stream");

            }
            catch (Exception ex)
            {
                LogManager.Error($"GetFile()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
            return memoryStream;
        }

        /// <summary>
        /// 自动保存或者关闭完成保存office文件流(文件在线预览服务定时刷新链接时的访问地址）
        /// </summary>
        /// <param name="id">文件标识</param>
        /// <param name="access_token">令牌</param>
        /// <returns></returns>
        [Route("wopi/files/{id}/contents"), HttpPost]
        public void AutoSaveFile(string id, string access_token)
        {
            // Kept outside the try so the catch can log the ids; both stay 0 if decryption throws.
            int currentFileId = 0, currentFileVerId = 0;
            try
            {
                var oosExtendInfo = OOSManager.Instance.GetOOSExtendByEncryptData(access_token);
                if (oosExtendInfo == null)
                {
                    LogManager.Error("AutoSaveFile()", "access_token解密失败，oosExtendInfo为空");
                    return;
                }
                currentFileId = oosExtendInfo.FileId;
                currentFileVerId = oosExtendInfo.CurrentFileVerId;
                // Saving requires CanEdit, whereas the read routes only require CanPreview.
                if (!oosExtendInfo.CanEdit)
                {
                    LogManager.Error($"AutoSaveFile()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"无编辑权限，CanEdit:{oosExtendInfo.CanEdit}");
                    return;
                }
                var date = System.DateTime.Now;
                // Saves are accepted for 5 days after VerifyTime, against 2 days for reads. A
                // token made at 10:00 on day 1 can still save until 10:00 on day 6.
                if (DateTime.Compare(date, oosExtendInfo.VerifyTime.AddDays(5)) > 0)
                {
                    LogManager.Error($"AutoSaveFile()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"参数过期，参数生成时间:{oosExtendInfo.VerifyTime}");
                    return;
                }
                // As in the lock handling, a token that is no longer logged in is replaced by an
                // impersonated one when there is no PublishCode. If none is obtained, nothing is
                // saved.
                if (string.IsNullOrEmpty(oosExtendInfo.PublishCode) && !RegionApi.IsLogin_Online(oosExtendInfo.Token))
                {
                    string refreshToken;
                    if (OOSManager.Instance.GetImpersonateTokenByInvalidToken(oosExtendInfo.UserAccount, currentFileId, currentFileVerId, out refreshToken))
                    {
                        //更新token
                        oosExtendInfo.Token = refreshToken;
                    }
                    else
                    {
                        return;
                    }
                }
                // ProcessLock runs first, and its status gates the save. Any non-2xx status it
                // sets leaves the body unread and is what the client receives.
                OOSManager.Instance.ProcessLock(id, oosExtendInfo, this.Request, this.Response, false);

                var status = this.Response.StatusCode;

                if (status >= 200 && status <= 299)
                {
                    // The body is copied to memory and blocked on with Wait because this action is
                    // synchronous. The stream is then rewound so the temp-file writer reads from
                    // the start.
                    var ms = new MemoryStream();
                    Request.Body.CopyToAsync(ms).Wait();
                    ms.Seek(0, SeekOrigin.Begin);

                    //保存临时文件
                    TempFileUtils.SaveTempFileStreamByVerId(oosExtendInfo.Token, ms, currentFileVerId);
                    // The content goes to a temp file keyed by token and version id, and the
                    // client is then answered with OK.
                    OOSManager.Instance.SetOkResponse(this.Response);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the client sees whatever status the response already
                // had.
                LogManager.Error($"AutoSaveFile()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 检测office的文件是否有更新（自动保存后获取）
        /// </summary>
        /// <param name="dataParams"></param>
        /// <returns></returns>
        [Route("OnlineEditing/CheckOOSModify"), HttpPost]
        public ActionResult CheckOOSModify(string dataParams, int browserPlatform)
        {
            // 1 is the code returned whenever decryption fails, an exception occurs, or
            // CheckOnlineEditing returns no file.
            var requestCode = 1;
            int currentFileId = 0, currentFileVerId = 0;
            try
            {
                var oosExtendInfo = OOSManager.Instance.GetOOSExtendByEncryptData(dataParams);
                if (oosExtendInfo == null)
                {
                    LogManager.Error("CheckOOSModify()", "dataParams解密失败，oosExtendInfo为空");
                    return new JsonResult(new { result = requestCode });
                }
                currentFileId = oosExtendInfo.FileId;
                currentFileVerId = oosExtendInfo.CurrentFileVerId;

                // CheckOnlineEditing supplies the result code and, when it returns a file, the
                // message and file details sent below.
                requestCode = OOSManager.Instance.CheckOnlineEditing(oosExtendInfo.Token, currentFileId, currentFileVerId, oosExtendInfo.ShareCode, oosExtendInfo.PublishCode,
                    browserPlatform, out var newFile, out var errMsg);
                if (newFile != null)
                {
                    // FileState is sent twice, once more as FileEditState. Without a file, only
                    // the code is returned and errMsg is dropped.
                    return new JsonResult(new { result = requestCode, message = errMsg, data = new { newFile.FileId, newFile.FileLastVerId, newFile.FileState, FileEditState = newFile.FileState, newFile.FileModifyOperator, newFile.FileModifyTime } });
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"CheckOOSModify()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
            return new JsonResult(new { result = requestCode });
        }

        #endregion

        #region WebOffice在线编辑器相关接口

        /// <summary>
        /// Static lock shared by every SaveFile_Only call in the process, so only one WebOffice
        /// save callback is read and handled at a time.
        /// </summary>
        private static object lockWebOffice = new object();

        /// <summary>
        /// 获取WebOffice文件流
        /// </summary>
        /// <param name="dataParams">状态</param>
        /// <returns></returns>
        [Route("WebOffice/GetFile"), HttpGet, HttpPost]
        public FileStreamResult GetFile_Only(string dataParams)
        {
            // Runs the same checks as the WOPI GetFile (decrypt, CanPreview, 2 days from
            // VerifyTime), but always takes the stream from OnlyOfficeManager, with no temp-file
            // lookup.
            FileStreamResult memoryStream = null;
            int currentFileId = 0, currentFileVerId = 0;
            try
            {
                var permExtendInfo = OnlyOfficeManager.Instance.GetPermExtendByEncryptData(dataParams);
                if (permExtendInfo == null)
                {
                    LogManager.Error("GetFile_Only()", "dataParams解密失败，permExtendInfo为空");
                    return null;
                }
                currentFileId = permExtendInfo.FileInfo.FileId;
                currentFileVerId = permExtendInfo.FileInfo.CurrentFileVerId;
                if (!permExtendInfo.FileInfo.CanPreview)
                {
                    LogManager.Error($"GetFile_Only()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"无预览权限，CanPreview:{permExtendInfo.FileInfo.CanPreview}");
                    return null;
                }
                var date = System.DateTime.Now;
                if (DateTime.Compare(date, permExtendInfo.VerifyTime.AddDays(2)) > 0)
                {
                    LogManager.Error($"GetFile_Only()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"参数过期，参数生成时间:{permExtendInfo.VerifyTime}");
                    return null;
                }
                var stream = OnlyOfficeManager.Instance.GetFileStream(permExtendInfo);
                memoryStream = new FileStreamResult(stream, "application/octet-stream");
            }
            catch (Exception ex)
            {
                LogManager.Error($"GetFile_Only()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
            return memoryStream;
        }

        /// <summary>
        /// 保存WebOffice文件流
        /// </summary>
        /// <param name="dataParams"></param>
        /// <returns></returns>
        [Route("WebOffice/SaveFile"), HttpGet, HttpPost]
        public string SaveFile_Only(string dataParams)
        {
            // The empty string is returned when the callback is not handled or throws. Null is
            // returned when decryption fails or an expired session's version has moved on.
            var result = "";
            int currentFileId = 0, currentFileVerId = 0;
            try
            {
                var permExtendInfo = OnlyOfficeManager.Instance.GetPermExtendByEncryptData(dataParams);
                if (permExtendInfo == null)
                {
                    LogManager.Error("SaveFile_Only()", "dataParams解密失败，permExtendInfo为空");
                    return null;
                }
                currentFileId = permExtendInfo.FileInfo.FileId;
                currentFileVerId = permExtendInfo.FileInfo.CurrentFileVerId;
                if (!permExtendInfo.FileInfo.CanEdit)
                {
                    LogManager.Error($"SaveFile_Only()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                        $"无编辑权限，CanEdit:{permExtendInfo.FileInfo.CanEdit}");
                    //无编辑权限时，虽然不保存，但是提示成功
                    return @"{""error"":0}";
                }
                var date = System.DateTime.Now;
                // Expiry alone does not reject the save. After 5 days, it proceeds only while the
                // file's last version id still equals the session's; for example, session version
                // 17 against a file now at 18 returns null.
                if (DateTime.Compare(date, permExtendInfo.VerifyTime.AddDays(5)) > 0)
                {
                    //抄送添加阅读信息时，会停止编辑，但是这时候文件没保存，会调用这个回调，此时再判断一次版本是否已经发生改变
                    var tempCurrentFile = RegionApi.GetFileById(permExtendInfo.FileInfo.FileId);
                    if (tempCurrentFile == null || tempCurrentFile.FileLastVerId != currentFileVerId)
                    {
                        LogManager.Error($"SaveFile_Only()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                            $"参数过期，参数生成时间:{permExtendInfo.VerifyTime}");
                        return null;
                    }
                }

                lock (lockWebOffice)
                {
                    string body = "";
                    // Disposing the reader also disposes Request.Body. The body is read by
                    // blocking on .Result while the lock is held.
                    using (var reader = new StreamReader(Request.Body))
                    {
                        body = reader.ReadToEndAsync().Result;
                    }
                    // The callback JSON becomes a string-to-object map, and its meaning is left
                    // entirely to ProcessCallbackHandler.
                    var dataObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(body);

                    if (OnlyOfficeManager.Instance.ProcessCallbackHandler(dataObj, permExtendInfo))
                    {
                        // {"error":0} is the success reply. When ProcessCallbackHandler returns
                        // false, the reply stays an empty string.
                        result = @"{""error"":0}";
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"SaveFile_Only()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 发送强制保存命令
        /// </summary>
        /// <param name="webofficeUrl">webOffice服务地址</param>
        /// <param name="fileKey">文件标识(permExtendInfo.FileInfo.FileId)</param>
        /// <returns></returns>
        [Route("WebOffice/SendForceSaveMsg"), HttpPost]
        public async Task<string> SendForceSaveMsg_Only(string webofficeUrl, string fileKey)
        {
            // Stays empty when the address is not configured or the send throws.
            var resultStr = "";
            try
            {
                //只向配置的在线编辑服务地址发送命令
                if (!WebsiteUtility.Instance.DataProviderManager.ConverterRegionPreviewUrlDataProvider.Select()
                    .Any(u => !string.IsNullOrEmpty(u.PreviewerUrl) && string.Equals(u.PreviewerUrl.TrimEnd('/'), webofficeUrl?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)))
                {
                    // The match ignores a trailing slash and letter case. A null webofficeUrl
                    // never matches, so it returns the empty string here.
                    return resultStr;
                }
                // The delay and send run on a pool thread; because the task is awaited, its
                // exceptions still reach the catch below.
                await Task.Run(() =>
                {
                    //考虑到JS编辑保存 和 保存次数记录的按钮不在同一个页面，后台延迟100ms再发送命令
                    System.Threading.Thread.Sleep(100);
                    var url = webofficeUrl.TrimEnd('/') + "/coauthoring/CommandService.ashx";
                    resultStr = OnlyOfficeManager.Instance.SendWebOfficeMsg(url, "forcesave", fileKey, "exitedit_update");
                });
            }
            catch (Exception ex)
            {
                LogManager.Error("SendForceSaveMsg_Only()    webofficeUrl:" + webofficeUrl + ",fileKey:" + fileKey,
                    ex.Message + "\n" + ex.StackTrace);
            }
            return resultStr;
        }

        /// <summary>
        /// 检测webOffice的文件是否有更新（自动保存后获取）
        /// </summary>
        /// <param name="dataParams"></param>
        /// <returns></returns>
        [Route("OnlineEditing/CheckWebOfficeModify"), HttpPost]
        public ActionResult CheckWebOfficeModify(string dataParams, int browserPlatform)
        {
            // Same result contract as CheckOOSModify, except that a failed decryption here returns
            // code 1 without logging.
            var requestCode = 1;
            int currentFileId = 0, currentFileVerId = 0;
            try
            {
                var permExtendInfo = OnlyOfficeManager.Instance.GetPermExtendByEncryptData(dataParams);
                if (permExtendInfo == null)
                {
                    return new JsonResult(new { result = requestCode });
                }
                currentFileId = permExtendInfo.FileInfo.FileId;
                currentFileVerId = permExtendInfo.FileInfo.CurrentFileVerId;

                // The ids, share code and publish code come from permExtendInfo.FileInfo, while
                // the token is read from permExtendInfo itself.
                requestCode = OnlyOfficeManager.Instance.CheckOnlineEditing(permExtendInfo.Token, permExtendInfo.FileInfo.FileId, permExtendInfo.FileInfo.CurrentFileVerId,
                    permExtendInfo.FileInfo.ShareCode, permExtendInfo.FileInfo.PublishCode, browserPlatform, out var newFile, out var errMsg);
                if (newFile != null)
                {
                    return new JsonResult(new { result = requestCode, message = errMsg, data = new { newFile.FileId, newFile.FileLastVerId, newFile.FileState, FileEditState = newFile.FileState, newFile.FileModifyOperator, newFile.FileModifyTime } });
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"CheckWebOfficeModify()   currentFileId:{currentFileId},currentFileVerId:{currentFileVerId}",
                    ex.Message + "\n" + ex.StackTrace);
            }
            return new JsonResult(new { result = requestCode });
        }
        #endregion
    }
}
