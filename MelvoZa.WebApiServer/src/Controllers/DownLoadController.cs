/*
 * Serves the client's download endpoints. Index starts a download job, either synchronously or in
 * the background under a generated task id, and GetZipProgress reports progress for that id.
 * GetFile streams a finished zip from the downloader's temp folder, and DownLoadCheck runs the
 * pre-download checks and returns region and file details as JSON. The other actions stream a
 * registration file, a temporary edit file found by token and version id, an encrypted file whose
 * source depends on the configured engine name, and a shared-storage object read for a chosen
 * region. The streaming actions write the file to the response body in chunks, flushing after each
 * one, and then return an EmptyResult.
 */
using MelvoZa.Document;
using MelvoZa.Downloader;
using MelvoZa.Encryption;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.Website;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.Utils;
using MelvoZa.Website.Download;
using MelvoZa.Website.Download.Downloader;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;

namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// 客户端下载控制器
    /// </summary>
    public class DownLoadController : BaseController
    {
        /// <summary>
        /// 客户端下载
        /// </summary>
        /// <returns></returns>
        public async Task< ActionResult> Index()
        {
            // Only a POST can switch to asynchronous mode; any other method keeps "false". A POST
            // without an async field gives an empty value, and the checks below treat that the
            // same as false.
            string isAsync = "false";
            if (this.Request.Method == "POST")
                isAsync = this.Request.Form["async"];
            // With no regionHash the request goes to a new AutoDownloaderCheck; with a non-empty
            // one it goes to the shared DownloadManager.Downloader.
            string regionHash = PageHelper.GetQueryStringValue("regionHash", "");
            if (String.IsNullOrEmpty(regionHash))
            {
                AutoDownloaderCheck autoDownloader = new AutoDownloaderCheck();
                int result = autoDownloader.Download();
                // Boolean.Parse accepts only true or false text, ignoring case and surrounding
                // whitespace. Any other async value throws, so the action fails instead of falling
                // back to synchronous mode.
                if (String.IsNullOrEmpty(isAsync) || Boolean.Parse(isAsync) == false)
                {
                    // In synchronous mode, success returns an empty body with the default status.
                    // A non-zero code comes back as JSON with status 201, so the client can tell
                    // the two apart by status alone.
                    if (result != 0)
                    {
                        this.Response.StatusCode = 201;   // 抛出异常，让http客户端捕获
                        return Json(new { nResult = result });
                    }
                    else
                    {
                        return new EmptyResult();
                    }
                }
                else
                {
                    // Asynchronous mode always returns the code as JSON with the default status,
                    // whatever its value.
                    return Json(new { nResult = result });
                }
            }
            else
            {
                if (String.IsNullOrEmpty(isAsync) || Boolean.Parse(isAsync) == false)
                {
                    int result = await DownloadManager.Downloader.Download();
                    if (result != 0)
                    {
                        this.Response.StatusCode = 201;   // 抛出异常，让http客户端捕获
                        return Json(new { nResult = result });
                    }
                    else
                    {
                        return new EmptyResult();
                    }
                }
                else
                {
                    // A fresh GUID names the background task. It is returned with the code, and
                    // the client sends it back as pTaskId when polling GetZipProgress.
                    string pTaskId = Guid.NewGuid().ToString();
                    int result = await DownloadManager.Downloader.Download(pTaskId, true);
                    return Json(new { nResult = result, pTaskId = pTaskId });
                }
            }
        }

        /// <summary>
        /// 获取Zip压缩的业务
        /// </summary>
        /// <returns></returns>
        public ActionResult GetFile()
        {
            // The raw query value is kept as StringValues; if several fileName values are sent,
            // ToString joins them with commas.
            StringValues fileNameValues = this.Request.Query["fileName"];
            try
            {
                string fileNameTemp = fileNameValues.ToString();

                // Names containing a slash or backslash are rejected, and so are names with more
                // than one dot. For example, a.b.zip splits into three parts and is refused.
                string[] strParames = fileNameTemp.Split('.');
                //判断文件格式以及文件名
                if (fileNameTemp.IndexOf("/") > -1 || fileNameTemp.IndexOf("\\") > -1 || strParames.Length > 2)
                {
                    return new EmptyResult();
                }

                // The zips are named "{time}_{random hex}.zip", the time to the second or to the millisecond.
                DateTime date = DateTime.ParseExact(strParames[0].Split('_')[0],
                new[] { "yyyyMMddHHmmss", "yyyyMMddHHmmssfff" }, CultureInfo.CurrentCulture, DateTimeStyles.None);
                
            }
            catch (Exception)
            {
                // Any exception in the checks above lands here and ends the request with an empty
                // 200 response. Examples are an empty name, or a first segment that is not a 14-
                // or 17-digit timestamp in the expected formats.
                return new EmptyResult();
            }


            // The file is looked up directly under DownloaderBase.TempPath, using the query value
            // as given.
            string tempPath = DownloaderBase.TempPath;
            string downloadTempPath = tempPath + Path.DirectorySeparatorChar.ToString() + (string)fileNameValues;
            string fileName = Path.GetFileName(downloadTempPath);
            // Each pass reads at most 102400 bytes, so the file is sent in chunks rather than
            // loaded whole.
            byte[] buffer = new byte[102400];
            Response.Clear();
            using (FileStream fs = System.IO.File.OpenRead(downloadTempPath))
            {
                long fileLength = fs.Length;
                Response.ContentType = "application/octet-stream";
                // Both headers are set before the first body write, because response headers can
                // no longer change once the body has started.
                HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(fileNameValues));
                HttpContext.Response.Headers.Add("Content-Length", fileLength.ToString());
                // The loop counts down the bytes left to send. For example, a 250000-byte file
                // takes reads of 102400, 102400 and 45200.
                while (fileLength > 0)
                {
                    int i = fs.Read(buffer, 0, buffer.Length);
                    HttpContext.Response.Body.Write(buffer, 0, i);
                    HttpContext.Response.Body.Flush();
                    fileLength -= i;
                }
            }
            // The body is closed only after the file stream is disposed; the EmptyResult returned
            // next has nothing left to write.
            HttpContext.Response.Body.Close();
            return new EmptyResult();
        }

        /// <summary>
        /// 下载压缩进度
        /// </summary>
        /// <returns></returns>
        public ActionResult GetZipProgress()
        {
            // Uses a dictionary so that each branch can return a different set of keys. result is
            // -1 for a missing task id, -2 for an unknown one and 0 when progress is reported.
            Dictionary<string, Object> pPorgressInfo = new Dictionary<string, object>();
            // The task id is read from the form body; it is the pTaskId that Index returned in
            // asynchronous mode.
            string pTaskId = this.Request.Form["pTaskId"];
            if (String.IsNullOrEmpty(pTaskId))
            {
                pPorgressInfo.Add("result", -1);
                return Json(pPorgressInfo);
            }

            // A null status means the downloader has no entry for this id, which is reported as -2
            // along with the id.
            ZipStatus zipStatus = DownloadManager.Downloader.GetZipStatus(pTaskId);
            if (zipStatus == null)
            {
                pPorgressInfo.Add("pTaskId", pTaskId);
                pPorgressInfo.Add("result", -2);
                return Json(pPorgressInfo);
            }

            pPorgressInfo.Add("currentFileName", zipStatus.CurrentFileName);
            pPorgressInfo.Add("ex", zipStatus.Ex);
            pPorgressInfo.Add("remainTime", zipStatus.RemainTime);
            pPorgressInfo.Add("status", zipStatus.Status);
            pPorgressInfo.Add("zipName", zipStatus.ZipName);
            pPorgressInfo.Add("pTaskId", pTaskId);
            // A zero total is replaced by 1 to avoid dividing by zero. The change is written into
            // the returned status object itself.
            if (zipStatus.TotalSize == 0) zipStatus.TotalSize = 1;
            // Convert.ToInt32 rounds the float to the nearest integer. For example, 512 of 2048
            // bytes gives 25, and 1 of 3 gives 33.
            int percent = Convert.ToInt32(((float)zipStatus.ZipedSize / (float)zipStatus.TotalSize) * 100);
            pPorgressInfo.Add("percent", percent);
            pPorgressInfo.Add("result", 0);
            return Json(pPorgressInfo);
        }

        /// <summary>
        /// 获取系统授权文件
        /// </summary>
        /// <returns></returns>
        public ActionResult GetLicense()
        {
            // The download name carries the local server time to the second and the .rgf
            // extension.
            Response.Headers.Add("Content-Disposition", "attachment; filename=" + "register-file-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".rgf");
            Response.ContentType = "text/plain";
            // The body is the text returned by SystemManagement.GetRegisterInfo, sent as plain
            // text.
            Response.WriteAsync(WebsiteUtility.Instance.SystemManagement.GetRegisterInfo());
            return new EmptyResult();
        }

        /// <summary>
        /// 下载检查
        /// </summary>
        /// <returns></returns>
        public ActionResult DownLoadCheck()
        {
            // nResult and msg are declared outside the try so that the catch block can still build
            // its reply from them.
            int nResult = 0;
            string msg = String.Empty;

            try
            {

                // The "merge" form flag picks MergeDownloaderCheck, which returns a list of files.
                // Otherwise GetCheckDownloader picks a checker whose reply describes a single
                // region.
                if (PageHelper.GetFormValue("merge", false))
                {
                    MergeDownloaderCheck downloader = new MergeDownloaderCheck();
                    var (nResult1, msg1, checkResult) = downloader.Check();
                    dynamic result = new ExpandoObject();
                    result.nResult = nResult1;
                    result.msg = msg1;
                    nResult = nResult1;
                    if (nResult == 0)
                    {
                        var files = new List<dynamic>();
                        foreach (var item in checkResult.DownloadDocInfos)
                        {
                            // Direct connection to object storage is offered only for files that
                            // are not on Local storage, and then only when the instance
                            // configuration enables it.
                            bool enable = item.StoragePlatform != StoragePlatform.Local ? (WebsiteUtility.InstanceConfig.DirectConnectionObjectStorage) : false;
                            // Each file is projected into an anonymous object, so the JSON carries
                            // exactly these fields plus the computed DirectConnectionObjectStorage
                            // flag.
                            files.Add(new
                            {
                                FileId = item.FileId,
                                FileVerId = item.FileVerId,
                                ObjectId = item.ObjectId,
                                StoragePlatform = item.StoragePlatform,
                                RegionId = item.RegionId,
                                RegionType = item.RegionType,
                                IsIntranet = item.IsIntranet,
                                RegionUrl = item.RegionUrl,
                                FileSize = item.FileSize,
                                nResult = item.nResult,
                                RegionHash = item.RegionHash,
                                StorageId = item.StorageId,
                                DirectConnectionObjectStorage = enable,
                                EncryptFileSize = item.EncryptFileSize
                            });
                        }

                        result.Files = files;
                        return Json(result);
                    }
                    else
                    {
                        return Json(new { nResult = nResult, msg = msg });
                    }
                }
                else
                {
                    // GetCheckDownloader chooses the concrete checker; on success its result
                    // supplies the region id, type, hash and URL for the reply.
                    DownloaderCheckBase downloaderCheck = DownloaderCheckBase.GetCheckDownloader();
                    var (nResult2, msg2, checkResult) = downloaderCheck.Check();
                    nResult = nResult2;
                    msg = msg2;
                    if (nResult == 0)
                    {
                        dynamic result = new ExpandoObject();
                        result.nResult = nResult;
                        result.msg = msg;
                        result.RegionId = checkResult.RegionId;
                        result.RegionType = checkResult.RegionType;
                        result.RegionHash = checkResult.RegionHash;
                        result.RegionUrl = checkResult.RegionUrl;
                        // Only a DiffDownloaderCheck adds FileVerId, taken from the first
                        // DownloadDocInfos entry. An empty list throws and ends in the catch below
                        // with code 614.
                        if (downloaderCheck is DiffDownloaderCheck)
                        {
                            result.FileVerId = checkResult.DownloadDocInfos[0].FileVerId;
                        }
                        return Json(result);
                    }
                    else
                    {
                        return Json(new { nResult = nResult, msg = msg });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and reported as code 614, still
                // with HTTP status 200.
                LogManager.Error("DownloadManager " + ex.Message, ex.StackTrace);
                nResult = 614;
                return Json(new { nResult = nResult, msg = msg });
            }


        }

        /// <summary>
        /// 下载文件内容块
        /// </summary>
        /// <returns></returns>
        public ActionResult DownloadTempFile()
        {
            // fileVerId and token are required. EDoc2EditType is optional and stays 0 when it is
            // missing or cannot be parsed.
            string fileVerId = (string)Request.Query["fileVerId"];
            string token = (string)Request.Query["token"];
            EDoc2EditType editType = 0;
            if (this.Request.Query.ContainsKey("EDoc2EditType"))
            {
                Enum.TryParse((string)Request.Query["EDoc2EditType"], out editType);
            }
            int verId = 0;
            if (String.IsNullOrEmpty(fileVerId) || String.IsNullOrEmpty(token))
            {
                // A string passed to JsonResult is serialized as a JSON string, so the client
                // receives this text as a quoted string, not as an object.
                return new JsonResult("{1, \"参数错误\" }");
            }
            if (!Int32.TryParse(fileVerId, out verId))
            {
                return new JsonResult("{1, \"参数错误\" }");
            }
            // The file's existence is checked by token, edit type and version id before its path
            // is resolved.
            if (!TempFileUtils.IsExitsTempFileByVerId(token, editType, verId))
            {
                return new JsonResult("{2, \"未找到版本id为" + verId + "的临时文件\" }");
            }

            string downloadTempPath = string.Empty;
            // The path to stream comes back through the out parameter, and the name offered to the
            // client is that path's last segment.
            int nResult = TempFileUtils.GetTempFilePathByVerId(token, editType, verId, out downloadTempPath, out bool isTrueVerId);
            string fileName = Path.GetFileName(downloadTempPath);

            byte[] buffer = new byte[102400];
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            // Unlike GetFile, no Content-Length header is set here, so the body is sent without a
            // declared length.
            HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + fileName);
            using (FileStream fs = System.IO.File.OpenRead(downloadTempPath))
            {
                long fileLength = fs.Length;

                //下载
                while (fileLength > 0)
                {
                    // This is the same countdown loop as in GetFile, reading up to 102400 bytes
                    // per pass.
                    int i = fs.Read(buffer, 0, buffer.Length);
                    HttpContext.Response.Body.Write(buffer, 0, i);
                    HttpContext.Response.Body.Flush();
                    fileLength -= i;
                }
            }
            HttpContext.Response.Body.Close();
            return new EmptyResult();
        }

        /// <summary>
        /// 下载独立编辑文件
        /// </summary>
        /// <returns></returns>
        public ActionResult DownLoadSecFile()
        {
            // A new EncryptedEngine is created for each request. Its EncryptInfo.Name decides
            // which of the three branches below serves the file: Drm, Dse or VtExt.
            EncryptedEngine encryptedEngine = new EncryptedEngine();
            string uri = RequestExtend.Get(Request, "uri");
            //Drm的uri为加密引擎答复的包地址^文件名，其余引擎的uri为GUID
            if (encryptedEngine.EncryptInfo?.Name == "Drm" ? !uri.StartsWith(encryptedEngine.EncryptInfo.Uri + "/api/package/") || !uri.Contains('^') : !WebsiteUtility.IsGuidByParse(uri))
            {
                // The uri failed validation. For Drm it must start with the engine's package API
                // prefix and contain '^'. For any other engine, or when EncryptInfo is null, it
                // must parse as a GUID.
                return new EmptyResult();
            }
            // For Dse and VtExt, name is the download name shown to the client; for Dse it also
            // supplies the extension of the stored file.
            string name = RequestExtend.Get(Request, "name");
            if (encryptedEngine.EncryptInfo.Name == "Drm")
            {
                // For Drm the uri splits at '^' into the package URL and a file name. The local
                // copy is named after the part of that name before its first dot, plus .exe, so
                // a^report.v2.pdf gives report.exe.
                string[] urlInfo = uri.Split('^');
                string tempName = Path.GetFileName(urlInfo[1]).Split('.')[0] + ".exe";
                // The copy is staged under Temp/SecFile in the application base directory, and
                // that folder is created if it is missing.
                string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "SecFile");
                string localPath = Path.Combine(tempPath, string.Format("{0}", tempName));
                long localBlockSize = 0;
                FileStream fileLstream;
                string directoryName = Path.GetDirectoryName(localPath);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                // An existing copy is opened for writing and moved to its end, so the downloaded
                // bytes are appended after what it already holds.
                if (System.IO.File.Exists(localPath))
                {
                    fileLstream = System.IO.File.OpenWrite(localPath);
                    localBlockSize = fileLstream.Length;
                    fileLstream.Seek(localBlockSize, SeekOrigin.Current);
                }
                else
                {
                    fileLstream = new FileStream(localPath, FileMode.Create);
                    localBlockSize = 0;
                }
                // The package is fetched with username and password headers taken from the
                // DRMUSERNAME and DRMPASSWORD environment variables.
                WebRequest request = HttpWebRequest.Create(urlInfo[0]);
                request.Method = "GET";
                request.Headers.Add("username", Environment.GetEnvironmentVariable("DRMUSERNAME"));
                request.Headers.Add("password", Environment.GetEnvironmentVariable("DRMPASSWORD"));
                Stream stream = request.GetResponse().GetResponseStream();
                // The response is copied in 512-byte reads until Read returns 0.
                byte[] bytes = new byte[512];
                int count = stream.Read(bytes, 0, bytes.Length);
                while (count > 0)
                {
                    fileLstream.Write(bytes, 0, count);
                    count = stream.Read(bytes, 0, bytes.Length);
                }
                fileLstream.Close();
                stream.Close();

                // The staged file is then sent with its length and a URL-encoded .exe name, and it
                // is deleted once the body is closed.
                FileStream fs = System.IO.File.OpenRead(localPath);
                long fileLength = fs.Length;

                //下载
                byte[] buffer = new byte[102400];
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebUtility.UrlEncode(tempName));
                HttpContext.Response.Headers.Add("Content-Length", fileLength.ToString());
                while (fileLength > 0)
                {
                    int i = fs.Read(buffer, 0, buffer.Length);
                    HttpContext.Response.Body.Write(buffer, 0, i);
                    HttpContext.Response.Body.Flush();
                    fileLength -= i;
                }

                fs.Close();
                HttpContext.Response.Body.Close();
                if (System.IO.File.Exists(localPath))
                {
                    System.IO.File.Delete(localPath);
                }

            }
            // These are separate if statements rather than else-ifs, but the three names differ,
            // so at most one branch runs.
            if (encryptedEngine.EncryptInfo.Name == "Dse")
            {
                try
                {
                    // The Dse file sits under wwwroot/external/SecFile, named as the uri plus the
                    // extension of name (with this marker removed) plus the marker. For example,
                    // name doc.pdf.DLPOut gives {uri}.pdf.DLPOut.
                    string extPath =
                            ".DLPOut";
                    string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "SecFile");
                    string tempSecPath = Path.Combine(fullPath, uri) + Path.GetExtension(name.Replace(extPath, String.Empty)) + extPath;
                    using (FileStream fs = System.IO.File.OpenRead(tempSecPath))
                    {
                        Response.Clear();
                        Response.ContentType = "application/octet-stream";
                        HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebUtility.UrlEncode(name));
                        long fileLength = fs.Length;
                        HttpContext.Response.Headers.Add("Content-Length", fileLength.ToString());

                        // The chunk size comes from GetPushBlockLength for this file's length, not
                        // the fixed 102400 used by the other actions.
                        int weihuncount = WebsiteUtility.GetPushBlockLength(fileLength);
                        byte[] buffer = new byte[weihuncount];
                        while (fileLength > 0)
                        {
                            int i = fs.Read(buffer, 0, Convert.ToInt32(weihuncount));
                            HttpContext.Response.Body.Write(buffer, 0, i);
                            HttpContext.Response.Body.Flush();
                            fileLength -= i;
                        }
                    }
                    HttpContext.Response.Body.Close();
                    // The stored file is removed after it has been sent; a later request for the
                    // same uri then fails to open it and only logs the error.
                    if (System.IO.File.Exists(tempSecPath))
                    {
                        System.IO.File.Delete(tempSecPath);
                    }

                }
                catch (Exception ex)
                {
                    // Any failure, including a missing file, is only logged; the action still
                    // returns an empty result.
                    LogManager.Error("secpublish", ex.ToString());
                }

            }
            if (encryptedEngine.EncryptInfo.Name == "VtExt")
            {
                try
                {
                    // VtExt reads {uri}.zip under wwwroot/external/secfile. The folder name is
                    // lower case here, unlike the Dse path, which matters on case-sensitive file
                    // systems.
                    string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "secfile");
                    string tempSecPath = Path.Combine(fullPath, uri) + ".zip";
                    Console.WriteLine("fullpath = " + tempSecPath);
                    using (FileStream fs = System.IO.File.OpenRead(tempSecPath))
                    {
                        Response.Clear();
                        Response.ContentType = "application/octet-stream";
                        HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebUtility.UrlEncode(name));
                        long fileLength = fs.Length;
                        HttpContext.Response.Headers.Add("Content-Length", fileLength.ToString());

                        int weihuncount = WebsiteUtility.GetPushBlockLength(fileLength);
                        byte[] buffer = new byte[weihuncount];
                        while (fileLength > 0)
                        {
                            int i = fs.Read(buffer, 0, Convert.ToInt32(weihuncount));
                            HttpContext.Response.Body.Write(buffer, 0, i);
                            HttpContext.Response.Body.Flush();
                            fileLength -= i;
                        }
                    }
                    HttpContext.Response.Body.Close();
                    // After a successful send, both the zip and the matching src/{uri} folder are
                    // removed.
                    if (System.IO.File.Exists(tempSecPath))
                    {
                        System.IO.File.Delete(tempSecPath);
                        if (Directory.Exists(Path.Combine(fullPath, "src", uri)))
                            Directory.Delete(Path.Combine(fullPath, "src", uri), true);
                    }

                }
                catch (Exception ex)
                {
                    LogManager.Error("secpublish", ex.ToString());
                }

            }
            return new EmptyResult();
        }

        /// <summary>
        /// 下载存储区域日志归档文件或者备份文件
        /// </summary>
        /// <returns></returns>
        public ActionResult DownLoadSharedStorage()
        {
            // A missing regionId casts to a null string, which Convert.ToInt32 turns into 0.
            // Non-numeric text throws before the parameter checks below are reached.
            int regionId = Convert.ToInt32((string)Request.Query["regionId"]);
            string key = (string)Request.Query["key"];
            string fileName = (string)Request.Query["fileName"];
            string token = (string)Request.Query["token"];
            if (String.IsNullOrEmpty(key) || String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(token))
            {
                return new JsonResult("{1, \"参数错误\" }");
            }
            // The token must belong to a logged-in session, according to
            // OrgnizationManagement.IsLogin.
            if (!WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token))
            {
                return new JsonResult("{2, \"暂未登录\" }");
            }

            IEDoc2Region iEDoc2Region = null;
            var primaryUrl = string.Empty;
            // For the current region, the descriptor is copied field by field from
            // RegionConfig.CurrentRegion. A secondary current region uses RegionConfig.PrimaryUrl
            // as its primary URL.
            if (regionId == RegionConfig.CurrentRegion.RegionId)
            {
                iEDoc2Region = new IEDoc2Region()
                {
                    RegionId = RegionConfig.CurrentRegion.RegionId,
                    RegionServer = RegionConfig.CurrentRegion.RegionServer,
                    RegionType = RegionConfig.CurrentRegion.RegionType,
                    RegionPort = RegionConfig.CurrentRegion.RegionPort,
                    RegionName = RegionConfig.CurrentRegion.RegionName,
                    IntranetAddress = RegionConfig.CurrentRegion.IntranetAddress,
                    TSAP = RegionConfig.CurrentRegion.TSAP,
                    StoragePlatform = RegionConfig.CurrentRegion.StoragePlatform
                };
                primaryUrl = iEDoc2Region.RegionType == RegionTypes.SecondaryRegion ? RegionConfig.PrimaryUrl : string.Empty;
            }
            else
            {
                // Any other region is looked up by id; a secondary one takes its primary URL from
                // the PRIMARYURL environment variable.
                WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out iEDoc2Region);
                if (iEDoc2Region != null && iEDoc2Region.RegionType == RegionTypes.SecondaryRegion)
                {
                    primaryUrl = System.Environment.GetEnvironmentVariable("PRIMARYURL");
                }
            }
            // An id that the lookup does not find leaves the region null, which is reported as
            // code 3.
            if (iEDoc2Region == null)
            {
                return new JsonResult("{3, \"未找到存储区域\" }");
            }
            Console.WriteLine("下载日志归档文件：" + "primaryUrl:" + primaryUrl + ";" + "region:" + JsonConvert.SerializeObject(iEDoc2Region) + ";" + "key:" + key);
            // The file agent is created for this region and primary URL, then opens the object
            // named by key. Reading .Result blocks the request until the stream is available.
            IFileAgent fileAgent = FA.FAInstance.Create(iEDoc2Region, primaryUrl);
            Stream stream = fileAgent.OpenReadAsync(0, key).Result;

            Console.WriteLine($"下载日志归档文件大小：{stream.Length}");
            // The loop takes its byte count from stream.Length and counts down from it, the same
            // way GetFile does.
            long fileLength = stream.Length;
            byte[] buffer = new byte[102400];
            // The key's extension is appended to the requested name; for example, fileName backup
            // with key a/b.tar gives backup.tar.
            fileName = fileName + Path.GetExtension(key);
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(fileName));
            HttpContext.Response.Headers.Add("Content-Length", fileLength.ToString());
            //下载
            while (fileLength > 0)
            {
                int i = stream.Read(buffer, 0, buffer.Length);
                HttpContext.Response.Body.Write(buffer, 0, i);
                HttpContext.Response.Body.Flush();
                fileLength -= i;
            }

            HttpContext.Response.Body.Close();
            return new EmptyResult();
        }
    }
}
