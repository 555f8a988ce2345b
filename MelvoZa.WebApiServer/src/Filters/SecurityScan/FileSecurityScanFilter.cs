/*
 * Two action filter attributes gate endpoints before they run: FileSecurityScanFilter for file
 * security scanning and FuseBackupFilter for backup endpoints. Each one checks, in a fixed order,
 * the client IP against a comma-separated whitelist from the instance configuration, then the
 * current user's account, then a licensed module, and stops at the first failure. A failing check
 * sets context.Result to a JSON object with code and msg, which MVC returns instead of running the
 * action, and logs the attempt. FuseBackupFilter also exempts one reset action from every check
 * and reads its allowed accounts from an environment variable.
 */
using MelvoZa.Common.HttpRequest;
using MelvoZa.Package.Log;
using MelvoZa.Website;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Linq;
namespace MelvoZa.WebApiServer.Filters.SecurityScan
{
    /// <summary>
    /// 文件安全扫描防护过滤器
    /// </summary>
    public class FileSecurityScanFilter:Attribute, IActionFilter
    {
        /// <summary>
        /// The early returns only stop the later checks. The denial comes from the context.Result
        /// that each failing check sets. Passing all three leaves Result unset, and the action
        /// runs.
        /// </summary>
        void IActionFilter.OnActionExecuting(ActionExecutingContext context)
        {
           

            //IP 
            if(!ValidateIpWhite(context))
            {
                return;                
            }


            //账号
            if(!ValidateAccount(context))
            {
                return;
            }

            //授权
            if(!ValidateAntivirusLicense(context))
            {
                return;
            }


        }

        /// <summary>
        /// ip白名单验证
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool ValidateIpWhite(ActionExecutingContext context)
        {
            bool result = true;
            //IP
            var ips = (WebsiteUtility._instance.InstanceConfiguration.SecurityScanIPWhiteList??"").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var ip = HttpWebResponseUtility.GetRequestIP();
            // Each entry is trimmed and then matched exactly: a list "a, b" admits a caller whose
            // IP is b. A null or empty list gives no entries, so every caller is rejected.
            result = ips.FirstOrDefault(x => x.Trim().Equals(ip)) != null;
            if (!result)
            {
                context.Result = new JsonResult(new { code = Jalravo.API.ActionResultCode.SecurityScanFileIPError.ToString(), msg = "IP 不合法" });
                LogManager.Info($"非法的IP访问 -> 来源 {ip}", "FileSecurityScanFilter");
                return result;
            }
            return result;
        }

        /// <summary>
        /// 账户验证
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool ValidateAccount(ActionExecutingContext context)
        {
            bool result = true;
            var user = WebsiteUtility.CurrentUser;
            // A missing user is reported as an invalid token, not as an account error.
            if (user == null)
            {
                context.Result = new JsonResult(new { code = Jalravo.API.ActionResultCode.TokenInvalid.ToString(), msg = "Token失效" });
                result = false;
                return result;
            }

            // Both checks must pass; && skips the token check when the account check already
            // fails.
            result = WebsiteUtility._instance.DocumentManagement.CheckSecurityScanAccounts(user.Account) && WebsiteUtility._instance.DocumentManagement.CheckSecurityScanAccountsByToken(WebsiteUtility.CurrentUserToken);

            if (!result)
            {
                context.Result = new JsonResult(new { code = Jalravo.API.ActionResultCode.SecurityScanFileAccountError.ToString(), msg = "账号 不合法" });
                LogManager.Info($"非法的账号访问 -> 来源 {user.Account}", "FileSecurityScanFilter");
            }
            return result;
        }


        bool ValidateAntivirusLicense(ActionExecutingContext context)
        {
            bool result = true;

            var license = WebsiteUtility.Instance.License;
            // Access requires the license to list FuseAntivirus among its enabled modules.
            if (!license.EnabledModules.Contains("FuseAntivirus"))
            {
                context.Result = new JsonResult(new { code = Jalravo.API.ActionResultCode.FuseAntivirusLicenseError.ToString(), msg = "Fuse杀毒未授权" });
                result = false;
                LogManager.Info($"接口未授权", "FuseBackupFilter");
            }

            return result;
        }
        /// <summary>
        /// 在方法执行完毕后执行
        /// </summary>
        /// <param name="context"></param>
        public void OnActionExecuted(ActionExecutedContext context)
        {

        }
    }




    /// <summary>
    /// 备份过滤器
    /// </summary>
    public class FuseBackupFilter : Attribute, IActionFilter
    {
        /// <summary>
        /// IP 或账号不合法时返回的错误码
        /// </summary>
        private const Jalravo.API.ActionResultCode FuseBackupAccessDenied = (Jalravo.API.ActionResultCode)5;

        /// <summary>
        /// The field is static, so every FuseBackupFilter instance shares the parsed list. The
        /// environment is read only once per process, so later changes to FuseBackupAccounts are
        /// not seen.
        /// </summary>
        private static string[] _fuseBankupAccounts;
        public string[] FuseBankupAccounts
        {
            get
            {
                if (_fuseBankupAccounts == null)
                {
                    var config = System.Environment.GetEnvironmentVariable("FuseBackupAccounts") ?? "";
                    // Split keeps empty entries. An unset variable gives a one-element array
                    // holding an empty string, and "x, y," gives x, y and an empty entry, each
                    // trimmed.
                    _fuseBankupAccounts = config.Trim().Split(",", StringSplitOptions.None).Select(x =>
                    {
                        return x.Trim();
                    }).ToArray();
                }
                return _fuseBankupAccounts;
            }
        }
        void IActionFilter.OnActionExecuting(ActionExecutingContext context)
        {


            // This runs before the IP check, so the reset action bypasses the whitelist, account
            // and license checks alike.
            if (ValidateIgnore(context))
            {
                return;
            }

            //IP  
            if (!ValidateIpWhite(context))
            {
                return;
            }


            //账号
            if (!ValidateAccount(context))
            {
                return;
            }

            //保护器授权
            if (!ValidateBackupLicense(context))
            {
                return;
            }
        }

        /// <summary>
        /// 发生请求强制忽略验证时
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool ValidateIgnore(ActionExecutingContext context)
        {
            // The action and controller route values are compared with ordinal, case-sensitive
            // string equality against exactly ResetFuseBackup and FuseBankup.
            bool result = false;
            //FuseBankup/ResetFuseBackup 重置备份状态接口请求时
            if (context.ActionDescriptor.RouteValues["action"] == "ResetFuseBackup" && context.ActionDescriptor.RouteValues["controller"] == "FuseBankup")
            {
                result = true;
                return result;
            }
            return result;
        }

        /// <summary>
        /// ip白名单验证
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool ValidateIpWhite(ActionExecutingContext context)
        {
            bool result = true;
            //IP
            var ips = (WebsiteUtility._instance.InstanceConfiguration.FuseBackupIPWhitelist??"").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var ip = HttpWebResponseUtility.GetRequestIP();
            // Matching works as in the scan filter, but against FuseBackupIPWhitelist, and a
            // failure reports FuseBackupAccessDenied as its code.
            result = ips.FirstOrDefault(x=>x.Trim().Equals(ip)) != null;
            if (!result)
            {
                context.Result = new JsonResult(new { code = FuseBackupAccessDenied.ToString(), msg = "IP 不合法" });
                LogManager.Info($"非法的IP访问 -> 来源 {ip}", "FuseBackupFilter");
                return result;
            }
            return result;
        }

        /// <summary>
        /// 账户验证
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool ValidateAccount(ActionExecutingContext context)
        {
            bool result = true;
            var user = WebsiteUtility.CurrentUser;
            if (user == null)
            {
                context.Result = new JsonResult(new { code = Jalravo.API.ActionResultCode.TokenInvalid.ToString(), msg = "Token失效" });
                result = false;
                return result;
            }

            // The account must exactly and case-sensitively equal one of the trimmed
            // FuseBackupAccounts entries. Unlike the scan filter, no token check is made.
            result = FuseBankupAccounts.Contains(user.Account);
            if (!result)
            {
                context.Result = new JsonResult(new { code = FuseBackupAccessDenied.ToString(), msg = "账号 不合法" });
                LogManager.Info($"非法的账号访问 -> 来源 {user.Account}", "FuseBackupFilter");
            }
            return result;
        }

        /// <summary>
        /// 备份授权验证
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool ValidateBackupLicense(ActionExecutingContext context)
        {
            bool result = true;

            var license = WebsiteUtility.Instance.License;
            // This check runs last, after IP and account, and requires FuseBackup among the
            // license's enabled modules.
            if (!license.EnabledModules.Contains("FuseBackup"))
            {
                context.Result = new JsonResult(new { code = Jalravo.API.ActionResultCode.FuseBackupLicenseError.ToString(), msg = "Fuse备份未授权" });
                result = false;
                LogManager.Info($"备份接口未授权", "FuseBackupFilter");
            }

            return result;
        }
        /// <summary>
        /// 在方法执行完毕后执行
        /// </summary>
        /// <param name="context"></param>
        public void OnActionExecuted(ActionExecutedContext context)
        {

        }
    }
}
