/*
 * Serves the Outlook cloud-attachment add-in installer as a download and registers uploaded
 * installer versions. Outlookplug streams a fixed x64 or x32 executable from wwwroot/officeaddin.
 * UploadOffice writes an uploaded package into shared storage under external/officeaddin, keyed by
 * its release time, and records the version. CloudAttachment looks up the registered version and
 * streams that file from shared storage, falling back to a local copy. Both download actions write
 * headers and body straight to the response in 102400-byte chunks, close the body, and return an
 * empty result.
 */
using log4net.Util;
using MelvoZa.Api;
using MelvoZa.Api.Document;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Mail;
using MelvoZa.Organization;
using MelvoZa.Package.Log;
using MelvoZa.Website;
using MelvoZa.Website.Core.Utils;
using MelvoZa.Website.Core.OnlineEditing;
using MelvoZa.Website.Core.OnlineEditing.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Text.RegularExpressions;


namespace MelvoZa.WebApiServer.Controllers
{
    public class OfficeAddinController : BaseController
    {
        /// <summary>
        /// 下载Outlook云附件插件
        /// </summary>
        /// <returns></returns>
        public ActionResult Outlookplug()
        {
            string fileName = "CloudAttachment-x64.exe";
            // Only the exact query value "32" selects the 32-bit installer; a missing or different
            // value keeps the x64 file.
            var bitStr = Website.Core.Utils.RequestExtend.Get(Request, "bit");
            if (bitStr == "32")
            {
                fileName = "CloudAttachment-x32.exe";
            }
            string path = Path.Combine(AppContext.BaseDirectory, "wwwroot", "officeaddin");
            path = Path.Combine(path, fileName);
            // File.OpenRead throws if the installer is absent. The length read here drives both
            // the Content-Length header and the copy loop below.
            System.IO.FileStream fsf = System.IO.File.OpenRead(path); //影响下两句代码
            long FileLength = fsf.Length;

            this.Response.Clear();
            this.Response.ContentType = "application/octet-stream";
            HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(fileName));
            HttpContext.Response.Headers.Add("Content-Length", FileLength.ToString());
            byte[] outerBuffer = new byte[102400];
            // Each pass copies up to 102400 bytes and subtracts what was read. For example, a
            // 250000-byte file goes out as 102400, 102400 and 45600 bytes.
            while (FileLength > 0)
            {
                int p = fsf.Read(outerBuffer, 0, Convert.ToInt32(102400));
                this.HttpContext.Response.Body.Write(outerBuffer, 0, p); 
                this.HttpContext.Response.Body.Flush();
                FileLength = FileLength - p;
            }
            fsf.Close();
            // The response body is closed once the file is written, so the EmptyResult returned
            // below adds nothing to the output.
            this.HttpContext.Response.Body.Close();

            return new EmptyResult();
        }
        /// <summary>
        /// 上传安装包
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static int UploadOffice(string fileName, string version, string edit, string versionid, IFormFile fileOffice, string remarks)
        {
            // When editing with a version id, only that entry's remarks are updated, and no file
            // is stored. If edit is "true" but no id is given, the call falls through to a normal
            // upload.
            var reuslt = 0;
            if (edit == "true")
            {
                if (!string.IsNullOrEmpty(versionid))
                {
                    //修改
                    reuslt = WebsiteUtility.Instance.SystemManagement.UpdateUpdatedVersion(
                        WebsiteUtility.CurrentUserToken, versionid, remarks);
                    return reuslt;
                }
            }
            // The relative path external/officeaddin/<fileName> is the same one CloudAttachment
            // reads back from shared storage.
            string _storePath = System.IO.Path.Combine("external", "officeaddin");

            //获取文件名
            string finallyFileName = System.IO.Path.Combine(_storePath, fileName);
            // Formatting to seconds and parsing back drops the sub-second part. As a result, the
            // time given to AddUpdatedVersion and the ticks keying the shared file both hold whole
            // seconds; CloudAttachment later reads the file using ReleaseTime.Ticks.
            DateTime dtReleaseTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            // 存储到共享存储中
            var existsShardFile = WebsiteUtility.Instance.SharedStorageProvider.ExistsLocalFile(finallyFileName, dtReleaseTime.Ticks);
            // A file already present for the same name and ticks is not written again.
            if (!existsShardFile)
            {
                var stream = fileOffice.OpenReadStream();
                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(finallyFileName, stream, dtReleaseTime.Ticks, true, false);
            }

            //添加
            if (!string.IsNullOrEmpty(version) && IsNumber(version.Replace(".", "").Replace(".", "").Replace(".", "").Replace(".", "")))
            {
                // A version is registered only when it is non-empty and consists of digits once
                // the dots are removed. For example, "2.1.0" becomes "210" and passes, while
                // "2.1a" fails. A rejected version still leaves the file stored, but the result
                // stays 0.
                reuslt = WebsiteUtility.Instance.SystemManagement.AddUpdatedVersion(
                WebsiteUtility.CurrentUserToken, 4, version, dtReleaseTime, remarks, fileName);
            }

            // Returns 0 when nothing was added, otherwise the code from AddUpdatedVersion.
            return reuslt;
        }

        /// <summary>
        /// 判断是否是数字
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNumber(string s)
        {
            // Null, empty or whitespace input is rejected first, because the pattern below would
            // also match an empty string.
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            // Only the ASCII digits 0-9 are accepted; a sign, space or dot makes the match fail.
            var pattern = @"^[0-9]*$";

            var regex = new Regex(pattern);

            return regex.IsMatch(s);
        }
        /// <summary>
        /// 下载最新版本的云附件插件
        /// </summary>
        /// <returns></returns>
        public ActionResult CloudAttachment()
        {
            // CloudAttachment.exe under wwwroot/officeaddin is used when no version is registered
            // or the registered file name is empty.
            string fileName = "CloudAttachment.exe";
            string path = Path.Combine(AppContext.BaseDirectory, "wwwroot", "officeaddin");
            path = Path.Combine(path, fileName);

            var token = WebsiteUtility.CurrentUserToken;

            if (string.IsNullOrEmpty(token))
            {
                // Without a current user token, a token is obtained by impersonating the login
                // name "admin", so the version lookup below can still run.
                WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName("admin", "", ImpersonateHelper.GetAccessToken(), out token);
            }

            EDoc2UpdatedVersion updatedVersion;
            // The argument 4 is the same value UploadOffice passes to AddUpdatedVersion, which
            // ties this lookup to the entries that upload registers.
            WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(token, 4, out updatedVersion);
            if (updatedVersion != null)
            {
                if (!string.IsNullOrEmpty(updatedVersion.FileName))
                {
                    fileName = updatedVersion.FileName;
                }
            }


            // A copy of the registered file under the web root's external/officeaddin folder
            // replaces the default path when it exists.
            var realPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "officeaddin",
                fileName);

            if (System.IO.File.Exists(realPath))
            {
                path = realPath;
            }

            FileStream fsf = null;
            long FileLength = 0;
            // If neither local path exists, fsf stays null and FileLength stays 0.
            if (System.IO.File.Exists(path))
            {
                fsf = System.IO.File.OpenRead(path); //影响下两句代码
                FileLength = fsf.Length;
            }
            var isupload = false;
            Stream fs = null;
            var sharedRelativePath = Path.Combine("external", "officeaddin", fileName);
            if (updatedVersion != null)
            {
                // The shared copy is read with the version's release ticks, the same ticks
                // UploadOffice stored it under.
                fs = WebsiteUtility.Instance.SharedStorageProvider.ReadFile(sharedRelativePath, updatedVersion.ReleaseTime.Ticks, false, null);
            }
            // A non-empty shared-storage stream takes precedence over the local file and supplies
            // the length. If neither source is found, the response declares length 0 and sends an
            // empty body.
            if (fs != null && fs.Length > 0)
            {
                isupload = true;
                FileLength = fs.Length;
            }
            this.Response.Clear();
            this.Response.ContentType = "application/octet-stream";
            HttpContext.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(fileName));
            HttpContext.Response.Headers.Add("Content-Length", FileLength.ToString());
            byte[] outerBuffer = new byte[102400];
            while (FileLength > 0)
            {
                // The loop reads from whichever source was chosen above, in 102400-byte chunks,
                // until FileLength reaches zero.
                int p = isupload == true ? fs.Read(outerBuffer, 0, Convert.ToInt32(102400)) : fsf.Read(outerBuffer, 0, Convert.ToInt32(102400));
                this.HttpContext.Response.Body.Write(outerBuffer, 0, p);
                this.HttpContext.Response.Body.Flush();
                FileLength = FileLength - p;
            }
            // Either stream may be null depending on which source was found, hence the
            // null-conditional closes.
            fsf?.Close();
            fs?.Close();
            this.HttpContext.Response.Body.Close();

            return new EmptyResult();
        }

    }
}
