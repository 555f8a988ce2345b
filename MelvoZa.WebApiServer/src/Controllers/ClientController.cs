/*
 * Serves desktop client installers and update checks. Upload helpers store a package in shared
 * storage, keyed by its path and a release time cut to whole seconds, and register it as a
 * version. The download actions stream a package from the local web root or, failing that, from
 * shared storage using the recorded release ticks. GetNewVersion compares the caller's version
 * with the latest registered one and picks an upgrading strategy matched by IP range or by user
 * and department membership. It then returns a DownloadPack URL carrying that strategy's file name
 * and ticks. DownloadPackSuccess records the outcome as an installation log row, and actions
 * without a caller token impersonate the admin login to query versions.
 */
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.IAppService.Model;
using log4net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using MelvoZa.Website;
using MelvoZa.Core;
using MelvoZa.Website.Core.Utils;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http.Features;

namespace MelvoZa.WebApiServer.Controllers
{
    using Utils = MelvoZa.Website.Core.Utils;

    /// <summary>
    /// Each download action writes the file straight to Response.Body in 100 KB chunks and sets
    /// Content-Disposition and Content-Length itself, so the result object it returns carries none
    /// of the file.
    /// </summary>
    public class ClientController : BaseController
    {
        /// <summary>
        /// 上传windows包
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <param name="edit"></param>
        /// <param name="versionid"></param>
        /// <param name="fileWin"></param>
        /// <param name="remarks"></param>
        /// <returns></returns>
        public static int UploadWomdons(string fileName, string version, string edit, string versionid, IFormFile fileWin, string remarks)
        {
            // In edit mode (edit exactly "true" and a non-empty versionid) only the remarks of the
            // existing version are updated and the service result is returned as is; no file is
            // read or stored.
            int success = 0;
            if (edit == "true" && !string.IsNullOrEmpty(versionid))
            {
                success = WebsiteUtility.Instance.SystemManagement.UpdateUpdatedVersion(WebsiteUtility.CurrentUserToken, versionid, remarks);
                return success;
            }
            // Relative path inside shared storage; Download and DownloadPack rebuild the same path
            // from the registered file name to read the package back.
            string path = Path.Combine("external", "client");

            string uploadFile = Path.Combine(path, fileName);
            // Formatting to "yyyy-MM-dd HH:mm:ss" and parsing back drops the sub-second part, e.g.
            // 10:15:30.742 becomes 10:15:30.000, so the Ticks used as the storage key equal the
            // Ticks of the releaseTime saved with the version, which Download later passes to
            // ReadFile.
            DateTime releaseTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // Storing is skipped when a file with this path and these release ticks already
            // exists; the version is still registered below.
            bool isExists = WebsiteUtility.Instance.SharedStorageProvider.ExistsLocalFile(uploadFile, releaseTime.Ticks);
            if (!isExists)
            {
                var fileStream = fileWin.OpenReadStream();
                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(uploadFile, fileStream, releaseTime.Ticks, true, false);

            }
            if (!string.IsNullOrEmpty(version) && (IsNumber(version.Replace(".", "").Replace(".", "").Replace(".", "").Replace(".", ""))))
            {
                // The product type recorded here is what Download and GetNewVersion look up; the
                // other upload helpers differ in this value, the storage folder and how an edit
                // result is reported.
                success = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(WebsiteUtility.CurrentUserToken, (int)ProudctType.VBoxWindows, version, releaseTime, remarks, fileName);
            }
            return success;
        }

        /// <summary>
        /// 上传Linux Rpm种类型包
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <param name="edit"></param>
        /// <param name="versionid"></param>
        /// <param name="fileLinuxRpm"></param>
        /// <param name="remarks"></param>
        /// <returns></returns>
        public static int UploadLinuxRpm(string fileName, string version, string edit, string versionid, IFormFile fileLinuxRpm, string remarks)
        {
            // Same flow as UploadWomdons, except that an edit reports the service result as 0 or
            // 1.
            int success = 0;
            if (edit == "true" && !string.IsNullOrEmpty(versionid))
            {
                success = WebsiteUtility.Instance.SystemManagement.UpdateUpdatedVersion(WebsiteUtility.CurrentUserToken, versionid, remarks);
                if (success == 0)
                {
                    return success;
                }
                else
                {
                    // Any non-zero service code collapses to 1, so callers of an edit see only 0
                    // or 1.
                    return 1;
                }
            }
            string path = Path.Combine("external", "client");

            string uploadFile = Path.Combine(path, fileName);
            DateTime releaseTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            bool isExists = WebsiteUtility.Instance.SharedStorageProvider.ExistsLocalFile(uploadFile, releaseTime.Ticks);
            if (!isExists)
            {
                var fileStream = fileLinuxRpm.OpenReadStream();
                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(uploadFile, fileStream, releaseTime.Ticks, true, false);

            }
            // Regex.Replace with "\\." removes every literal dot, giving the same digit string as
            // the Replace chain in UploadWomdons.
            if (!string.IsNullOrEmpty(version) && (IsNumber(Regex.Replace(version, "\\.", ""))))
            {
                success = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(WebsiteUtility.CurrentUserToken, (int)ProudctType.VBoxLinuxrpm, version, releaseTime, remarks, fileName);
            }
            return success;
        }


        /// <summary>
        /// 上传Linux Deb种类型包
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <param name="edit"></param>
        /// <param name="versionid"></param>
        /// <param name="fileLinuxDeb"></param>
        /// <param name="remarks"></param>
        /// <returns></returns>
        public static int UploadLinuxDeb(string fileName, string version, string edit, string versionid, IFormFile fileLinuxDeb, string remarks)
        {
            // Same flow as UploadLinuxRpm; only the registered product type differs.
            int success = 0;
            if (edit == "true" && !string.IsNullOrEmpty(versionid))
            {
                success = WebsiteUtility.Instance.SystemManagement.UpdateUpdatedVersion(WebsiteUtility.CurrentUserToken, versionid, remarks);
                if (success == 0)
                {
                    return success;
                }
                else
                {
                    return 1;
                }
            }
            string path = Path.Combine("external", "client");

            string uploadFile = Path.Combine(path, fileName);
            DateTime releaseTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            bool isExists = WebsiteUtility.Instance.SharedStorageProvider.ExistsLocalFile(uploadFile, releaseTime.Ticks);
            if (!isExists)
            {
                var fileStream = fileLinuxDeb.OpenReadStream();
                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(uploadFile, fileStream, releaseTime.Ticks, true, false);

            }
            if (!string.IsNullOrEmpty(version) && (IsNumber(Regex.Replace(version, "\\.", ""))))
            {
                success = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(WebsiteUtility.CurrentUserToken, (int)ProudctType.VBoxLinuxdeb, version, releaseTime, remarks, fileName);
            }
            return success;
        }



        /// <summary>
        /// 上传InWriterWindows安装包
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <param name="edit"></param>
        /// <param name="versionid"></param>
        /// <param name="fileInWriterWindows"></param>
        /// <param name="remarks"></param>
        /// <returns></returns>
        public static int UploadInWriterWindows(string fileName, string version, string edit, string versionid, IFormFile fileInWriterWindows, string remarks)
        {
            // Same flow as UploadLinuxRpm, but the package is kept in its own folder and
            // registered as InWriterWindows.
            int success = 0;
            if (edit == "true" && !string.IsNullOrEmpty(versionid))
            {
                success = WebsiteUtility.Instance.SystemManagement.UpdateUpdatedVersion(WebsiteUtility.CurrentUserToken, versionid, remarks);
                if (success == 0)
                {
                    return success;
                }
                else
                {
                    return 1;
                }
            }
            string path = Path.Combine("external", "InWriterwindows");

            string uploadFile = Path.Combine(path, fileName);
            DateTime releaseTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            bool isExists = WebsiteUtility.Instance.SharedStorageProvider.ExistsLocalFile(uploadFile, releaseTime.Ticks);
            if (!isExists)
            {
                var fileStream = fileInWriterWindows.OpenReadStream();
                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(uploadFile, fileStream, releaseTime.Ticks, true, false);

            }
            if (!string.IsNullOrEmpty(version) && (IsNumber(Regex.Replace(version, "\\.", ""))))
            {
                success = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(WebsiteUtility.CurrentUserToken, (int)ProudctType.InWriterWindows, version, releaseTime, remarks, fileName);
            }
            return success;
        }




        /// <summary>
        /// 上传Mac安装包
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <param name="edit"></param>
        /// <param name="versionid"></param>
        /// <param name="fileMac"></param>
        /// <param name="remarks"></param>
        /// <returns></returns>
        public static int UploadMac(string fileName, string version, string edit, string versionid, IFormFile fileMac, string remarks)
        {
            // Same flow as UploadWomdons, registered as VBoxMac; an edit returns the raw service
            // result.
            int success = 0;
            if (edit == "true" && !string.IsNullOrEmpty(versionid))
            {
                success = WebsiteUtility.Instance.SystemManagement.UpdateUpdatedVersion(WebsiteUtility.CurrentUserToken, versionid, remarks);
                return success;
            }
            string path = Path.Combine("external", "client");

            string uploadFile = Path.Combine(path, fileName);
            DateTime releaseTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            bool isExists = WebsiteUtility.Instance.SharedStorageProvider.ExistsLocalFile(uploadFile, releaseTime.Ticks);
            if (!isExists)
            {
                var fileStream = fileMac.OpenReadStream();
                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(uploadFile, fileStream, releaseTime.Ticks, true, false);

            }
            if (!string.IsNullOrEmpty(version) && (IsNumber(Regex.Replace(version, "\\.", ""))))
            {
                success = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(WebsiteUtility.CurrentUserToken, (int)ProudctType.VBoxMac, version, releaseTime, remarks, fileName);
            }

            return success;
        }

        /// <summary>
        /// Resolves the installer for the numeric type query value and streams it, looking first at
        /// the registered file under WebRootPath/external, then at the bundled default under the
        /// app's wwwroot, then in shared storage.
        /// </summary>
        public ActionResult Download()
        {
            string clientBackPath = Path.Combine(System.AppContext.BaseDirectory, "wwwroot", "client");

            // Only types "2", "3", "8", "9" and "10" map to a default file; any other value leaves
            // clientFileName empty, which skips the version lookup and, with clientInfo still
            // null, ends in an empty response.
            string type = Utils.RequestExtend.Get(Request, "type");
            string clientFileName = "";
            if (type == "2")
            {
                clientFileName = "VBoxWindows.exe";
            }
            else if (type == "3")
            {
                clientFileName = "VBoxMac.dmg";
            }
            else if (type == "8")
            {
                clientFileName = "VBoxLinuxrpm.rpm";
            }
            else if (type == "9")
            {
                clientFileName = "VBoxLinuxdeb.dmg";
            }
            else if (type == "10")
            {
                clientFileName = "InWriterWindows.exe";
                // InWriterWindows has its own bundled folder; every other type uses
                // wwwroot/client.
                clientBackPath = Path.Combine(System.AppContext.BaseDirectory, "wwwroot", "InWriterWindows");
            }
            string clientPath = Path.Combine(clientBackPath, clientFileName);
            EDoc2UpdatedVersion clientInfo = null;
            string currenttoken = WebsiteUtility.CurrentUserToken;
            // Without a current user token the admin account is impersonated so the version lookup
            // can still run for an anonymous download.
            if (string.IsNullOrEmpty(currenttoken))
            {
                WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName("admin", "", ImpersonateHelper.GetAccessToken(), out currenttoken);
            }
            if (!string.IsNullOrEmpty(clientFileName))
            {
                // Type 10 uses the overload that also takes a package type, here 1; the others
                // pass only the type number.
                if (type == "10")
                {
                    WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(currenttoken, 10, 1, out clientInfo);
                }
                else
                {
                    WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(currenttoken, Convert.ToInt32(type), out clientInfo);
                }

                // A registered file name replaces the default one, so the lookups below search for
                // the uploaded package rather than, e.g., "VBoxWindows.exe".
                if (clientInfo != null && !string.IsNullOrEmpty(clientInfo.FileName))
                {
                    clientFileName = clientInfo.FileName;
                }
                string backInstallPath;
                if (type != "10")
                {
                    backInstallPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "client", clientFileName);
                }
                else
                {
                    backInstallPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "InWriterWindows", clientFileName);
                }

                // A registered file present under the web root wins over the bundled default
                // chosen before.
                if (System.IO.File.Exists(backInstallPath))
                {
                    clientPath = backInstallPath;
                }
            }

            long fileSize = 0;
            System.IO.Stream stream = null;
            // The storage fallback needs the release ticks of the registered version, so without
            // clientInfo no stream is opened and the response stays empty.
            if (System.IO.File.Exists(clientPath))
            {
                stream = System.IO.File.OpenRead(clientPath);
                fileSize = stream.Length;
            }
            else
            {
                string relativePath;
                if (type != "10")
                {
                    relativePath = Path.Combine("external", "client", clientFileName);
                }
                else
                {
                    relativePath = Path.Combine("external", "InWriterWindows", clientFileName);
                }

                if (clientInfo != null)
                {
                    stream = WebsiteUtility.Instance.SharedStorageProvider.ReadFile(relativePath, clientInfo.ReleaseTime.Ticks, true);
                    fileSize = stream.Length;
                }
            }
            // Registered names look like "<prefix>-<download name>"; for the five known prefixes
            // only the part after the first '-' is offered to the browser, e.g.
            // "macclient-VBox_2.3.dmg" is sent as "VBox_2.3.dmg", while other names keep their
            // full form.
            string fileName = clientFileName.Split("-").Length > 1 ? clientFileName.Split("-")[0] : clientFileName;
            if (fileName.ToLower() == "windowsclient" || fileName.ToLower() == "macclient" || fileName.ToLower() == "linuxrpmclient" || fileName.ToLower() == "linuxdebclient" || fileName.ToLower() == "inwriterwindows")
            {
                clientFileName = clientFileName.Split("-").Length > 1 ? clientFileName.Split("-")[1] : clientFileName;
            }
            if (stream != null)
            {
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                this.HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(clientFileName));
                this.HttpContext.Response.Headers.Add("Content-Length", fileSize.ToString());
                // The loop copies 100 KB at a time and counts the announced length down by the
                // bytes actually read, stopping at zero; each chunk is flushed so it reaches the
                // client at once.
                byte[] buffer = new byte[1024 * 100];
                while (fileSize > 0)
                {
                    int length = stream.Read(buffer, 0, Convert.ToInt32(1024 * 100));
                    this.HttpContext.Response.Body.Write(buffer, 0, length);
                    this.HttpContext.Response.Body.Flush();
                    fileSize -= length;
                }
                // The body is closed after the file stream is released, so the EmptyResult
                // returned adds nothing to the response.
                stream.Dispose();
                this.HttpContext.Response.Body.Close();
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Reports the latest registered version for a strategy type and package type using the
        /// token from the query, without impersonation; Result holds the service status and Data
        /// the version, which may be null.
        /// </summary>
        public ActionResult GetServerVersion()
        {
            // Convert.ToInt32 yields 0 for a missing parameter and throws for a non-numeric one.
            int startegyType = Convert.ToInt32(Utils.RequestExtend.Get(Request, "startegyType"));
            int packageType = Convert.ToInt32(Utils.RequestExtend.Get(Request, "packageType"));
            string token = Utils.RequestExtend.Get(Request, "token");

            ReturnValueResult<EDoc2UpdatedVersion> result = new ReturnValueResult<EDoc2UpdatedVersion>();

            EDoc2UpdatedVersion v2;
            int success = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(token, startegyType, packageType, out v2);

            result.Result = success;
            result.Data = v2;
            return Json(result);
        }

        /// <summary>
        /// Records an installation reported by a client: the account comes from the given token,
        /// the time is the current second, and logtype (0 when absent) is stored as the update
        /// state.
        /// </summary>
        public ActionResult DownloadPackSuccess()
        {
            string type = Utils.RequestExtend.Get(Request, "type");
            string userToken = Utils.RequestExtend.Get(Request, "token");
            string localIp = Utils.RequestExtend.Get(Request, "localIp");
            string remarks = Utils.RequestExtend.Get(Request, "remarks");
            string strategyid = Utils.RequestExtend.Get(Request, "strategyid");
            int logtype = 0;
            if (!string.IsNullOrEmpty(Utils.RequestExtend.Get(Request, "logtype")))
            {
                logtype = int.Parse(Utils.RequestExtend.Get(Request, "logtype"));
            }
            UserInfo userInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(userToken, out userInfo, false);
            // The JSON Result is AddInstallationlog's code, 0 on success or 2 when the insert
            // failed.
            int result = AddInstallationlog(strategyid, userInfo.Account, localIp, Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), logtype, remarks, Convert.ToInt32(type));
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["Result"] = result;
            return Json(dictionary);
        }

        /// <summary>
        /// Streams the package named by fileName, the form GetNewVersion puts into DownloadUrl,
        /// then writes a JSON Result: 0 when the name had a known client prefix, otherwise 1, also
        /// when fileName is empty and nothing is sent.
        /// </summary>
        public ActionResult DownloadPack()
        {
            string type = Utils.RequestExtend.Get(Request, "type");
            string fileName = Utils.RequestExtend.Get(Request, "fileName");
            long ticks = 0;
            long.TryParse(Utils.RequestExtend.Get(Request, "ticks"), out ticks);

            int result = 1;
            if (!string.IsNullOrEmpty(fileName))
            {

                string clientBackPath = Path.Combine(System.AppContext.BaseDirectory, "wwwroot", "client");

                // Resolving the full path and requiring it to start with the client folder plus a
                // separator rejects names that climb out of it, e.g. "../appsettings.json", with
                // Result 1 and no file.
                string clientPath = Path.GetFullPath(Path.Combine(clientBackPath, fileName));
                string clientBaseFullPath = Path.GetFullPath(clientBackPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!clientPath.StartsWith(clientBaseFullPath, StringComparison.Ordinal))
                {
                    Dictionary<string, object> rejected = new Dictionary<string, object>();
                    rejected["Result"] = result;
                    return Json(rejected);
                }
                long fileSize = 0;
                Stream stream = null;
                // When the file is not found locally it is read from shared storage under
                // external/client with the ticks from the query, which are 0 when absent or
                // non-numeric.
                if (System.IO.File.Exists(clientPath))
                {
                    stream = System.IO.File.OpenRead(clientPath);
                    fileSize = stream.Length;
                }
                else
                {
                    string relativePath = Path.Combine("external", "client", fileName);
                    stream = WebsiteUtility.Instance.SharedStorageProvider.ReadFile(relativePath, ticks, true);
                    fileSize = stream.Length;
                }
                // Same prefix rule as in Download, except that here a known prefix also sets
                // Result to 0.
                string newfileName = fileName.Split("-").Length > 1 ? fileName.Split("-")[0] : fileName;
                if (newfileName.ToLower() == "windowsclient" || newfileName.ToLower() == "macclient" || newfileName.ToLower() == "linuxrpmclient" || newfileName.ToLower() == "linuxdebclient" || newfileName.ToLower() == "inwriterwindows")
                {
                    fileName = fileName.Split("-").Length > 1 ? fileName.Split("-")[1] : fileName;
                    result = 0;
                }

                Response.Clear();
                Response.ContentType = "application/octet-stream";
                this.HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(fileName));
                this.HttpContext.Response.Headers.Add("Content-Length", fileSize.ToString());
                byte[] buffer = new byte[1024 * 100];
                while (fileSize > 0)
                {
                    int length = stream.Read(buffer, 0, Convert.ToInt32(1024 * 100));
                    this.HttpContext.Response.Body.Write(buffer, 0, length);
                    this.HttpContext.Response.Body.Flush();
                    fileSize -= length;
                }
                stream.Dispose();
                this.HttpContext.Response.Body.Close();
            }
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["Result"] = result;
            return Json(dictionary);
        }

        /// 检查是否有客户端升级
        public JsonResult GetNewVersion()
        {
            // Result stays 404 unless a newer version with a matching strategy is found; any
            // exception, such as a version string System.Version cannot parse, becomes Result 1
            // with the exception text as the message.
            string type = Utils.RequestExtend.Get(Request, "type");
            string version = Utils.RequestExtend.Get(Request, "version");
            string userToken = Utils.RequestExtend.Get(Request, "token");
            string localIp = Utils.RequestExtend.Get(Request, "localIp");
            int level = 0;
            UserInfo userInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(userToken, out userInfo, false);

            ReturnValueResult<EDoc2UpdatedVersion> v = new ReturnValueResult<EDoc2UpdatedVersion>();
            v.Result = 404;
            v.Message = "未找到新的版本";

            EDoc2UpdatedVersion updatedVersion = null;
            try
            {
                if (string.IsNullOrEmpty(userToken))
                {
                    // 如果token为空的话 那么用admin 的 token
                    WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName("admin", "", ImpersonateHelper.GetAccessToken(), out userToken);
                }
                int success = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(userToken, Convert.ToInt32(type), out updatedVersion);
                string newFileName = "";
                string strategyid = "";
                long ticks = 0;
                if (success == 0)
                {
                    if (updatedVersion != null)
                    {
                        // System.Version needs two to four numeric parts: "3.1.0" parses, "3.1-rc"
                        // throws into the catch; comparison is numeric per part, so "3.10.0" is
                        // greater than "3.9.0".
                        System.Version lv = new Version(version);
                        Version v2 = new Version(updatedVersion.VersionNumber);
                        if (v2 > lv)
                        {
                            // 获取所有的升级策略
                            List<EDoc2UpgradingStrategy> list;
                            EDoc2UpgradingStrategy stra = new EDoc2UpgradingStrategy();
                            WebsiteUtility.Instance.SystemManagement.GetUpgradingStrategyByType(userToken, Convert.ToInt32(type), out list);

                            // Every strategy newer than the client that applies to this IP or user
                            // is accepted in turn, so the last match in list order wins, not the
                            // highest version: with client 1.0 and matching strategies 1.5 then
                            // 1.2, version 1.2 is offered.
                            foreach (EDoc2UpgradingStrategy strategy in list)
                            {
                                Version lv1 = new Version(strategy.Version);
                                if (lv1 > lv)
                                {
                                    // 解析策略
                                    if (CheckUpdateStrategy(strategy,localIp,userInfo))
                                    {
                                        // The offered name is the latest file name with its
                                        // version swapped for the strategy's: FileName
                                        // "windowsclient-VBox_2.0.0.exe", VersionNumber "2.0.0"
                                        // and strategy "1.5.0" give
                                        // "windowsclient-VBox_1.5.0.exe".
                                        newFileName = updatedVersion.FileName.Replace(updatedVersion.VersionNumber, strategy.Version);
                                        strategyid = strategy.Strategyid;
                                        ticks = strategy.ReleaseTime.Ticks;
                                        stra = strategy;
                                        level = strategy.Level;
                                    }
                                }
                            }
                            // stra is the last matching strategy, or the instance created before
                            // the loop when none matched; the update is offered only if it passes
                            // this check again.
                            if (CheckUpdateStrategy(stra, localIp, userInfo))
                            {
                                v.Message = "发现新的版本";
                                // The URL targets DownloadPack with the chosen name and that
                                // strategy's release ticks, which DownloadPack hands to shared
                                // storage; the r value changes with the current time.
                                updatedVersion.DownloadUrl = string.Format("/Client/DownloadPack?fileName={0}&ticks={1}&r={2}", newFileName, ticks, DateTime.Now.ToString("yyyymmddHHmmss"));
                                updatedVersion.Level = level;
                                updatedVersion.strategyid = strategyid;
                                v.Result = 0;
                                v.Data = updatedVersion;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                v.Result = 1;
                v.Message = ex.ToString();
            }
            return Json(v);
        }

        /// <summary>
        /// Returns true only for a non-blank string of ASCII digits; blank input is rejected first
        /// because the "*" pattern would also match an empty string.
        /// </summary>
        public static bool IsNumber(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            Regex r = new Regex("^[0-9]*$");
            return r.IsMatch(s);
        }


        /// <summary>
        /// A null StrategyContent never matches; content containing "ip" anywhere, in any case, is
        /// read as an IP range, and anything else as user and department id lists.
        /// </summary>
        private bool CheckUpdateStrategy(EDoc2UpgradingStrategy strategy,string localIp,UserInfo userInfo)
        {
            bool result = false;
            if (strategy.StrategyContent != null)
            {
                if (strategy.StrategyContent.ToLower().Contains("ip"))
                {
                    var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(strategy.StrategyContent);
                    string iplist = dic["IP"].ToString();
                    string[] ipSplit = iplist.Split("-");
                    if (ipSplit.Length > 1)
                    {
                        string startIp = iplist.Split("-")[0];
                        string endIp = iplist.Split("-")[1];
                        // 验证设置ip

                        if ((!string.IsNullOrEmpty(startIp)) && (!string.IsNullOrEmpty(endIp)))
                        {
                            long start = IPLong(startIp);
                            long end = IPLong(endIp);
                            long current = IPLong(localIp);
                            if (!(current < start || current > end))
                            {
                                result = true;
                            }
                        }
                    }
                }else
                {
                    Dictionary<string, object> dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(strategy.StrategyContent);
                    string userIds = string.Empty;
                    string deptIds = string.Empty;
                    // A missing key throws KeyNotFoundException, caught here so that list simply
                    // stays empty.
                    try
                    {
                        userIds = dic["userIds"].ToString();
                    }
                    catch
                    {
                        
                    }

                    try
                    {
                        deptIds = dic["detpIds"].ToString();
                    }
                    catch
                    {
                        
                    }

                    // The user's IdentityId is compared as text with each comma-separated entry by
                    // exact match, without trimming.
                    string identityId = userInfo?.IdentityId.ToString();
                    if (!string.IsNullOrEmpty(userIds))
                    {
                        result = userIds.Split(",").Where(a => a == identityId).Count() > 0;
                    }

                    // Departments are checked only when no user id matched and the user is known,
                    // stopping at the first that contains the user; each entry must parse as an
                    // integer, or Convert.ToInt32 throws to the caller.
                    if (!result && userInfo != null && !string.IsNullOrEmpty(deptIds))
                    {
                        foreach (string orgId in deptIds.Split(","))
                        {
                            bool inRes = WebsiteUtility.Instance.OrgnizationManagement.IsUserInDepartment(userInfo.IdentityId, System.Convert.ToInt32(orgId), true);
           
                            if (inRes)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
                
            }
            return result;
        }


        private long IPLong(string ip)
        {

            // IP地址转换成整数
            // IPv4地址 = (第1段值 * 256 的3次方) + (第2段值 * 256 的2次方) + (第3段值 * 256 的1次方) + (第4段值 * 256 的0次方)
            // 分割IP地址值为4段值的数组
            string[] ipNumberArr;

            // IPv4地址整数结果
            Double ipResult = 0;

            // 判断IP地址是否为空
            if (!string.IsNullOrEmpty(ip))
            {

                // 分割IPv4地址
                ipNumberArr = ip.Split('.');

                // 循环累加计算结果
                for (int i = ipNumberArr.Length - 1; i >= 0; i--)
                {

                    // “^”为次方，“^2”为2次方；C# 中需用“Math.Pow(底,次方)”代替“^”次方
                    ipResult += (int.Parse(ipNumberArr[i]) % 256) * Math.Pow(256, 3 - i);

                }
            }

            return (long)ipResult;
        }
       

        /// <summary>
        /// Inserts one installation log row under a new GUID id and returns 0, or 2 when building
        /// or inserting throws, so the exception never reaches the caller.
        /// </summary>
        public int AddInstallationlog(string startegyId, string user_account, string ipaddress, DateTime updateTime, int updateState, string remarks, int Type)
        {
            try
            {
                Dms_installationLogDataEntity data = new Dms_installationLogDataEntity()
                {
                    Installid = Guid.NewGuid().ToString(),
                    Strategyid = startegyId,
                    ProductType = Type,
                    User_account = user_account,
                    IpAddress = ipaddress,
                    UpdateTime = updateTime,
                    UpdateState = updateState,
                    Remarks = remarks
                };
                WebsiteUtility.Instance.DataProviderManager.Dms_installationLogDataProvider.Insert(data);
            }
            catch (Exception)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Streams the fixed file SafetyReader.exe from the app's wwwroot/client with the same
        /// chunked copy as Download; File.OpenRead throws when it is absent, and there is no
        /// shared-storage fallback.
        /// </summary>
        public ActionResult DlpOutCtrl()
        {
            string clientFileName = "SafetyReader.exe";
            string clientBackPath = Path.Combine(System.AppContext.BaseDirectory, "wwwroot", "client");

            string clientPath = Path.Combine(clientBackPath, clientFileName);
            FileStream fs = System.IO.File.OpenRead(clientPath);
            long fileSize = fs.Length;
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            this.HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(clientFileName));
            this.HttpContext.Response.Headers.Add("Content-Length", fileSize.ToString());
            byte[] buffer = new byte[1024 * 100];
            while (fileSize > 0)
            {
                int length = fs.Read(buffer, 0, Convert.ToInt32(1024 * 100));
                this.HttpContext.Response.Body.Write(buffer, 0, length);
                this.HttpContext.Response.Body.Flush();
                fileSize -= length;
            }
            fs.Dispose();
            this.HttpContext.Response.Body.Close();

            return new EmptyResult();
        }
    }
}
