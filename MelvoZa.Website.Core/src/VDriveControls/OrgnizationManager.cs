/*
 * Serves the VDrive desktop client: sign-in, the current user's profile and avatar, sign-out,
 * license and password-policy queries, update checks and the start-up bundle the client loads when
 * it opens. Each public handler reads its inputs from the current request through PageHelper and
 * calls the website's management services. It then writes its answer into the caller's result
 * dictionary, usually as a ResultCode plus a JSON string. VdLoad builds its answer from
 * GetProdMesInfo, GetLimitDict, GetRegion and GetTopFolders, which can also be called on their
 * own. The class keeps no fields of its own, so handlers share nothing between calls except the
 * services and the lockout cache that sign-in reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Website.Core.Model.VDriveModels;
using MelvoZa.Website.Core.Model.VDriveModels.Orgnization;
using MelvoZa.Website.Core.Model.VDriveModels.Version;
using MelvoZa.Website.WebControls;
using Newtonsoft.Json;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using Nest;
using MelvoZa.Website.Core.Utils.VDriveUtils;
using MelvoZa.Common.Cache;
using MelvoZa.Share;
using MelvoZa.AppService;
using MelvoZa.Dto;

namespace MelvoZa.Website.VDriveControls
{
    /// <summary>
    /// Inherits RichClientControl for access to the current HttpContext; every handler takes the
    /// result dictionary it fills instead of returning a value.
    /// </summary>
    public class OrgnizationManager : RichClientControl
    {
        /// <summary>
        /// 登录
        /// </summary>
        public void LoginDomainByVDrive(Dictionary<string, object> result)
        {
            // All credentials come from the request; when IsEncrypt is "1" the Password value is
            // treated as Base64 text and decoded below.
            string userName = PageHelper.GetRequestValue("UserName");
            string password = PageHelper.GetRequestValue("Password");
            string domainIp = PageHelper.GetRequestValue("DomainIp");
            string isEncrypt = PageHelper.GetRequestValue("IsEncrypt");
            string clientId = PageHelper.GetRequestValue("clientId");
            string validateCodeSms = PageHelper.GetRequestValue("ValidateCodeSms");

            // ClientType falls back to 128 when it is missing, blank or not an integer, so "abc"
            // keeps 128 while "64" gives 64.
            int clientType = 128;
            var strClientType = PageHelper.GetRequestValue("ClientType");
            int iout;
            if (!string.IsNullOrWhiteSpace(strClientType) && int.TryParse(strClientType, out iout))
            { clientType = (int)iout; }

            // The license is checked before any credential work: a missing license, a failed
            // verification or a past expiry time each return LicenseException and stop the method.
            LicenseInfo license = WebsiteUtility.Instance.SystemManagement.GetLicenseInfo();
            if (license == null)
            {
                result["ResultCode"] = MelvoZa.Dto.Org.LoginErrorCode.LicenseException;
                return;
            }
            if (!license.VerifiedOk)
            {
                result["ResultCode"] = MelvoZa.Dto.Org.LoginErrorCode.LicenseException;
                return;
            }
            // An expiry time earlier than the server's local time counts as expired.
            if (DateTime.Compare(license.ExpiredTime, DateTime.Now) < 0)
            {
                result["ResultCode"] = MelvoZa.Dto.Org.LoginErrorCode.LicenseException;
                return;
            }
            if (isEncrypt == "1")
            {
                // Base64Decode gives back the input unchanged when it is not valid Base64, so a
                // password sent in plain text with IsEncrypt=1 still reaches the login call as
                // typed.
                password = Base64Decode(Encoding.UTF8, password);
            }
            MelvoZa.Dto.Org.LoginStrategyInfo xdd;
            // The login strategy read here is handed to the validate-code check, which needs it
            // before the credentials are tried.
            WebsiteUtility.Instance.SystemManagement.GetLoginStrategy(out xdd);
            try
            {
                // A result of 0 lets the real login run; any other value skips LoginByClient and
                // is reported as the ResultCode with an empty Token. Verification failures can
                // also come back as exceptions, which the catch blocks below turn into codes.
                int result2 = WebsiteUtility.Instance.OrgnizationManagement.CheckLoginValidateCode(xdd, userName, password, validateCodeSms, WebsiteUtility.UserHostAddress, AuthenticationClientType.VDrive);
                string userHost = WebsiteUtility.UserHostAddress;
                string token = "";
                if (result2 == 0)
                {
                    // LoginByClient fills the token through ref; when this call is skipped, Token
                    // is returned as the empty string.
                    result2 = WebsiteUtility.Instance.OrgnizationManagement.LoginByClient(domainIp, userName, password, userHost,
                        clientType, clientId, ref token);
                }
                // Read after login so the lock period in days is returned together with the token;
                // ResultCode, Token and AutomaticLock are written only when nothing above threw.
                int lockDay = Convert.ToInt32(WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("automaticLock", string.Empty));
                result["ResultCode"] = result2;
                result["Token"] = token;
                result["AutomaticLock"] = lockDay;
                // For a wrong password the client is told how many tries remain when the policy
                // limits tries: with AllowTryTimes 5 and PasswordWrongCount 2 it gets 3. A
                // LockedOut code is instead re-thrown as AccountLockedTimerException so it shares
                // the lock-time handling with the thrown form.
                if (result2 == (int)LoginErrorCode.WrongPassword)
                {
                    //提示密码还有几次输入的机会
                    MelvoZa.Dto.Org.PasswordStrategy pwdStrategy;
                    WebsiteUtility.Instance.OrgnizationManagement.GetUserPwdStrategy(out pwdStrategy);
                    if (pwdStrategy.AllowTryTimes > 0)
                    {
                        int limitCount = pwdStrategy.AllowTryTimes;
                        UserInfo userInfo = OrgServiceFactory.UserService.GetUserByAccount(userName);
                        int passwordresiduecount = limitCount - userInfo.PasswordWrongCount;
                        result["PassWordResidueCount"] = passwordresiduecount;
                    }
                }
                else if (result2 == (int)LoginErrorCode.LockedOut)
                {
                    //账户已被锁定，返回对应的锁定剩余时间
                    throw new AccountLockedTimerException();
                }
            }
            catch (PasswordWrongException)
            {
                // Each catch below overwrites ResultCode with the LoginErrorCode for one service
                // exception; Token and AutomaticLock are then absent from the result.
                result["ResultCode"] = LoginErrorCode.WrongPassword;
            }
            catch (MelvoZa.Dto.Org.Exceptions.AccountPhoneWrongException)
            {
                result["ResultCode"] = LoginErrorCode.WrongPhone;
            }
            catch (ValidateMobileCodeException ex)
            {
                // Data carries the mobile number and key joined by "|", and the key is then used
                // to send the SMS code.
                result["ResultCode"] = LoginErrorCode.WrongMonbile;
                result["Data"] = ex.Mobile + "|" + ex.Key;

                // A nonzero send result replaces the WrongMonbile code, and a failing send gives
                // SendMobileCodeFailed; Data stays set in both cases.
                try
                {
                    //发送手机验证码
                    int resultInt = WebsiteUtility.Instance.OrgnizationManagement.SendLoginValidateCode(ex.Key);
                    
                    if (resultInt != 0)
                    {
                        result["ResultCode"] = resultInt;
                    }
                }
                catch (Exception)
                {
                    result["ResultCode"] = LoginErrorCode.SendMobileCodeFailed;
                }
            }
            catch (MelvoZa.Dto.Org.Exceptions.ValidateCodeException)
            {
                result["ResultCode"] = LoginErrorCode.WrongValidateCode;
            }
            catch (GoogleAuthenticatorCodeNotValidateExpcetion ex)
            {
                // The authenticator exception carries its own code, which is passed through
                // unchanged.
                result["ResultCode"] = ex.Result;
            }
            catch (NeedModifyDefaultPasswordException)
            {
                result["ResultCode"] = LoginErrorCode.NeedModifyPassword;
            }
            catch (PasswordExpiredException)
            {
                result["ResultCode"] = LoginErrorCode.PasswordExpired;
            }
            catch (AccountLogoffException)
            {
                result["ResultCode"] = LoginErrorCode.AccountLogoff;
            }
            catch (AccountLockedException)
            {
                result["ResultCode"] = LoginErrorCode.LockedOut;
            }
            catch (AccountNotFoundException)
            {
                result["ResultCode"] = LoginErrorCode.UserNotFounded;
            }
            catch (AccountExpiredException)
            {
                result["ResultCode"] = LoginErrorCode.UserExpired;
            }
            catch (IPDenyExpcetion)
            {
                result["ResultCode"] = LoginErrorCode.UserIPDeny;
            }
            catch (AccountSignedException)
            {
                result["ResultCode"] = LoginErrorCode.UserIsLogined;
            }
            catch (SecretErrorException)
            {
                result["ResultCode"] = LoginErrorCode.AdminIsProtect;
            }
            catch (DeviceStrategyException ex)
            {
                // The device-strategy exception supplies its own code.
                result["ResultCode"] = ex.errorCode;
            }
            catch (LicenseException)
            {
                result["ResultCode"] = LoginErrorCode.LicenseException;
            }
            catch (IntegrateException)
            {
                result["ResultCode"] = LoginErrorCode.IntegrateLoginError;
            }
            catch (IntegrateAuthException)
            {
                result["ResultCode"] = LoginErrorCode.IntegrateLoginError;
            }
            catch (IntegrateConnectException)
            {
                result["ResultCode"] = LoginErrorCode.IntegrateLoginConnectError;
            }
            //提示锁定剩余时间
            catch (AccountLockedTimerException)
            {
                // Remaining lock time is looked up only when the policy both limits tries and
                // locks for some minutes; otherwise only LockedOut is returned, without
                // LockMinutes.
                MelvoZa.Dto.Org.PasswordStrategy pwdStrategy;
                WebsiteUtility.Instance.OrgnizationManagement.GetUserPwdStrategy(out pwdStrategy);
                if (pwdStrategy.AllowTryTimes > 0 && pwdStrategy.LockMinutes > 0)
                {
                    // LockMinutes defaults to 0, so the key is present even when the cache holds
                    // no entry or the unlock time has already passed.
                    result["LockMinutes"] = 0;
                    // Unlock times are read from the cache named lockUserCacheManager, keyed by
                    // the user's ID.
                    EDoc2CacheManager cacheManager = new EDoc2CacheManager(new CacheConfig { CacheName = "lockUserCacheManager", Appendonly = true });
                    //通过账户获取id
                    var userBasic = OrgServiceFactory.UserService.GetUserByAccount(userName);
                    var lockTime = cacheManager.Get(userBasic.ID);
                    if (lockTime != null)
                    {
                        // A cached value that does not parse leaves time at DateTime.MinValue,
                        // which is never later than now, so LockMinutes stays 0.
                        DateTime.TryParse(lockTime.ToString(), out DateTime time);
                        if (time > DateTime.Now)
                        {
                            TimeSpan ts = time - DateTime.Now;
                            // Minutes are truncated and then 1 is added, so 4.2 minutes left
                            // reports 5, and exactly 4.0 also reports 5.
                            result["LockMinutes"] = (int)ts.TotalMinutes + 1;
                        }
                    }
                }
                result["ResultCode"] = LoginErrorCode.LockedOut;
            }
            catch (Exception ex)
            {
                // Any exception not listed above gives code 1 with its message in Msg.
                result["ResultCode"] = 1;
                result["Msg"] = ex.Message;
            }
        }

        /// <summary>
        /// 获取当前用户自身信息
        /// </summary>
        public void GetCurrentUserInfo(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            UserInfo userInfo;
            int iout;
            // The service returns the result code and fills userInfo through out; the code is sent
            // back as ResultCode as it is.
            iout = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(token, out userInfo,true);
            // Only these fields are sent. Gender goes out as its integer value, and Status
            // collapses to 1 for Normal and 2 for every other status.
            var info = new
            {
                MainDepartmentName = userInfo.MainDepartmentName,
                MainDepartmentIdentityId = userInfo.MainDepartmentIdentityId,
                Birthday = userInfo.Birthday,
                Code = userInfo.Code,
                Email = userInfo.Email,
                ExpirationDate = userInfo.ExpirationDate,
                Gender = (int)userInfo.Gender,
                IdentityId = userInfo.IdentityId,
                Account = userInfo.Account,
                Mobile = userInfo.Mobile,
                Name = userInfo.Name,
                CreateTime = userInfo.CreateTime,
                Status = userInfo.Status == UserStatus.Normal ? 1 : 2,
                Telephone = userInfo.Telephone,
            };
            result["ResultCode"] = iout;
            // UserInfo is a JSON string nested inside the result, not an object, so the client
            // must parse it a second time.
            result["UserInfo"] = JsonConvert.SerializeObject(info);
        }

        /// <summary>
        /// 获取vd 头像
        /// </summary>
        /// <param name="result"></param>
        public void GetUserFace(Dictionary<string, object> result)
        {
            // ResultCode stays 1 unless the token resolves to a positive identity id, and in that
            // case it is 0 even when the default avatar is used.
            int resultCode = 1;
            string token = PageHelper.GetRequestValue("token");
            int userIdentityId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
            string extension = "";
            byte[] face = null;
            if (userIdentityId > 0)
            {
                face = WebsiteUtility.Instance.OrgnizationManagement.GetUserFace(token, userIdentityId, out extension);
                //如果没有取到用户头像，则显示默认头像
                if (face == null || face.Length < 1)
                {
                    // With no stored avatar, the file noavatar.gif under external/useravatar in
                    // the web root is returned; Extension keeps whatever the service gave back
                    // through out.
                    string path = WebsiteUtility.WebRootPath +
                    Path.Combine("external", "useravatar");
                    path = string.Format("{0}{1}noavatar.gif", path, Path.DirectorySeparatorChar);
                    face = File.ReadAllBytes(path);
                }
                resultCode = 0;
            }
            result["ResultCode"] = resultCode;
            result["Extension"] = extension;
            // When the token gives no identity, no image is read and UserFaceData is the empty
            // string.
            result["UserFaceData"] = face == null ? string.Empty : Convert.ToBase64String(face);
        }

        /// <summary>
        /// 上传用户头像流
        /// </summary>
        /// <param name="result"></param>
        public void UploadUserFaceNew(Dictionary<string, object> result)
        {
            ResultInfo resultInfo = new ResultInfo();
            string token = PageHelper.GetRequestValue("token");
            string faceData = PageHelper.GetRequestValue("userFaceData");
            string extension = PageHelper.GetRequestValue("extension");
            int userIdentityId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
            // Spaces are turned back into '+' because form URL decoding turns '+' into a space,
            // which would corrupt the Base64 text before Convert.FromBase64String reads it.
            resultInfo.ResultCode = WebsiteUtility.Instance.OrgnizationManagement.ChangeUserFace(token, userIdentityId, Convert.FromBase64String(faceData.Replace(" ", "+")), extension);
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 修改用户当前信息
        /// </summary>
        /// <param name="result"></param>
        public void ChangeCurrentUserInfo(Dictionary<string, object> result)
        {
            ResultInfo resultInfo = new ResultInfo();
            string token = PageHelper.GetRequestValue("token");
            string realName = PageHelper.GetRequestValue("realName");
            string email = PageHelper.GetRequestValue("email");
            // Gender and birthday are read with defaults of 0 and DateTime.MinValue.Date, while
            // the other fields are passed on exactly as the request gives them.
            int gender = PageHelper.GetFormValue("gender", 0);
            DateTime birthday = PageHelper.GetFormValue("birthday", DateTime.MinValue.Date);
            string telephone = PageHelper.GetRequestValue("telephone");
            string mobile = PageHelper.GetRequestValue("mobile");
            string sFace = PageHelper.GetRequestValue("face");
            resultInfo.ResultCode = WebsiteUtility.Instance.OrgnizationManagement.ChangeCurrentUserInfo(token, realName, email, gender, birthday, telephone, mobile, sFace);
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 退出接口
        /// </summary>
        public void Logout(Dictionary<string, object> result)
        {
            ResultInfo resultInfo = new ResultInfo();
            string token = PageHelper.GetRequestValue("token");
            // The sign-out result code from the service is returned as it is, wrapped in a JSON
            // ResultInfo.
            resultInfo.ResultCode = WebsiteUtility.Instance.OrgnizationManagement.LogoutWs(token);
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// vd查询许可详情
        /// </summary>
        /// <param name="result"></param>
        public void GetLicenseInfo(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            LicenseInfo licenseInfo = WebsiteUtility.Instance.SystemManagement.GetLicenseInfo();
            // The license fields are copied one to one into the response DTO.
            LicenseResultInfo licenseResultInfo = new LicenseResultInfo()
            {
                VerifiedOk = licenseInfo.VerifiedOk,
                CustomerName = licenseInfo.CustomerName,
                InstanceName = licenseInfo.InstanceName,
                Sn = licenseInfo.Sn,
                MachineCode = licenseInfo.MachineCode,
                ExpiredTime = licenseInfo.ExpiredTime,
                MaxUsers = licenseInfo.MaxUsers,
                MaxSignedInUsers = licenseInfo.MaxSignedInUsers,
                AllowSimulSignIn = licenseInfo.AllowSimulSignIn,
                MaxFileSize = licenseInfo.MaxFileSize,
                MaxSpaces = licenseInfo.MaxSpaces,
                MaxStorageServers = licenseInfo.MaxStorageServers,
                MaxRegionServers = licenseInfo.MaxRegionServers,
                EnabledModules = licenseInfo.EnabledModules,
                IsFree = licenseInfo.IsFree,
                ProductSeries = licenseInfo.ProductSeries,
                ProductType = licenseInfo.ProductType
            };
            // ResultCode is set to 0 whatever the license says; the client has to read VerifiedOk
            // and ExpiredTime itself.
            licenseResultInfo.ResultCode = 0;
            result["Result"] = JsonConvert.SerializeObject(licenseResultInfo);
        }

        /// <summary>
        /// 通过账户名获取账户密码错误次数
        /// </summary>
        /// <param name="result"></param>
        public void GetUserWrongCountByLoginName(Dictionary<string, object> result)
        {
            var resultInfo = new IntResultInfo();
            var userName = PageHelper.GetRequestValue("loginName");
            if (string.IsNullOrEmpty(userName))
            {
                // An empty login name and an unknown account both report UserNotFounded; otherwise
                // the wrong-password count is returned in Content with code 0.
                resultInfo.ResultCode = LoginErrorCode.UserNotFounded;
            }
            else
            {
                var userInfo = OrgServiceFactory.UserService.GetUserByAccount(userName);
                if (userInfo == null)
                {
                    resultInfo.ResultCode = LoginErrorCode.UserNotFounded;
                }
                else
                {
                    resultInfo.ResultCode = 0;
                    resultInfo.Content = userInfo.PasswordWrongCount;
                }
            }
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 连接测试
        /// </summary>
        /// <param name="result"></param>
        public void LinkTest(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            // Convert.ToBoolean accepts "true" or "false" in any case and gives false for a null
            // value; any other text throws.
            var checkLogin = Convert.ToBoolean(PageHelper.GetRequestValue("checkLogin"));
            var resultInfo = new IntResultInfo();
            if (checkLogin)
            {
                //登录状态验证
                var isValid = WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token);
                if (!isValid)
                {
                    // Content 1 means the token is not signed in, and 0 means the server answered
                    // (and, when checked, the token is valid); ResultCode is 0 either way.
                    resultInfo.Content = 1;
                    resultInfo.ResultCode = 0;
                    result["Result"] = JsonConvert.SerializeObject(resultInfo);
                    return;
                }
            }
            resultInfo.Content = 0;
            resultInfo.ResultCode = 0;
            result["Result"] = JsonConvert.SerializeObject(resultInfo);

        }

        /// <summary>
        /// 获取用户密码策略
        /// </summary>
        /// <param name="result"></param>
        public void GetUserPwdStrategy(Dictionary<string, object> result)
        {
            var strategyResultInfo = new UserPwdStrategyResultInfo();
            int resultInt;
            MelvoZa.Dto.Org.PasswordStrategy passwordStrategy;
            var token = PageHelper.GetRequestValue("token");
            // The service result code is returned even when it fills no strategy.
            resultInt = WebsiteUtility.Instance.OrgnizationManagement.GetUserPwdStrategy(out passwordStrategy);

            strategyResultInfo.ResultCode = resultInt;
            // With no strategy, UserPwdStrategy is left unset in the JSON.
            if (passwordStrategy != null)
            {
                // ValidDays maps to PwdExpirationTime and Length to PwdMinLength, and Complicated
                // becomes 1 or 0. The default password is included only when the token is signed
                // in, and PwdConfig is always empty.
                strategyResultInfo.UserPwdStrategy = new UserPwdStrategy()
                {
                    AllowTryTimes = passwordStrategy.AllowTryTimes,
                    PwdExpirationTime = passwordStrategy.ValidDays,
                    PwdMinLength = passwordStrategy.Length,
                    PwdStrength = passwordStrategy.Complicated ? 1 : 0,
                    PwdDefaultValue = WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token) ? passwordStrategy.DefaultPassword : string.Empty,
                    PwdConfig = string.Empty
                };
            }
            result["Result"] = JsonConvert.SerializeObject(strategyResultInfo);
        }
        


        /// <summary>
        /// 获取VD新版本信息
        /// </summary>
        /// <param name="result"></param>
        public void GetVdriveNewVersion(Dictionary<string, object> result)
        {
            string localVerNumber = PageHelper.GetRequestValue("localVerNumber");//当前客户端版本号
            string localIp = PageHelper.GetRequestValue("localIp");//客户端所在服务器
            // ResultCode stays 1 when the VDriveVersion environment variable is missing or empty,
            // or when it holds no version higher than the client's.
            VDriveVersionResultInfo resultInfo = new VDriveVersionResultInfo() { ResultCode = 1 };
            // The environment variable holds a JSON VDriveVersionModel that describes the latest
            // client build.
            string dictionaryValue = Environment.GetEnvironmentVariable("VDriveVersion");
            if (!string.IsNullOrEmpty(dictionaryValue))
            {
                var vdriveVersion = JsonConvert.DeserializeObject<VDriveVersionModel>(dictionaryValue);
                // Versions are compared part by part on '.', numerically where both parts are
                // numbers, otherwise as text ignoring case. Example: "1.10" is higher than "1.9".
                if (CompareVersion(vdriveVersion.VerNumber, localVerNumber) > 0)
                {
                    // Patch details are copied only when the server version is higher, and
                    // ResultCode becomes 0 to tell the client an update exists.
                    resultInfo.VerNumber = vdriveVersion.VerNumber;
                    resultInfo.PatchName = vdriveVersion.PatchName;
                    resultInfo.PatchUrl = vdriveVersion.PatchUrl;
                    resultInfo.Level = vdriveVersion.Level;
                    resultInfo.Description = vdriveVersion.Description;
                    resultInfo.VersionDate = vdriveVersion.VersionDate;
                    resultInfo.ResultCode = 0;
                }
            }
            result["Result"] = JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// base64解码
        /// </summary>
        /// <param name="encodeType"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string Base64Decode(Encoding encodeType, string result)
        {
            // Any failure, including text that is not Base64 or a null input, returns the input
            // unchanged instead of throwing.
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                return encodeType.GetString(bytes);
            }
            catch
            {
                return result;
            }
        }

        /// <summary>
        /// Returns a negative, zero or positive value in the manner of string.Compare;
        /// GetVdriveNewVersion treats a positive value as "a is newer".
        /// </summary>
        private static int CompareVersion(string a, string b)
        {
            // With a null argument, string.Compare puts null before any string, so a missing local
            // version makes any server version count as newer; two nulls compare equal.
            if (a == null || b == null)
            {
                return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            }
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int i = 0; i < Math.Min(pa.Length, pb.Length); i++)
            {
                long na, nb;
                // A part is compared numerically only when both sides parse as long; otherwise the
                // parts are compared as text, so "2a" against "10" is positive because '2' sorts
                // after '1'.
                int c = long.TryParse(pa[i], out na) && long.TryParse(pb[i], out nb)
                    ? na.CompareTo(nb)
                    : string.Compare(pa[i], pb[i], StringComparison.OrdinalIgnoreCase);
                if (c != 0)
                {
                    return c;
                }
            }
            // When all shared parts are equal, the version with more parts is higher, so "1.2.1"
            // beats "1.2" and "1.2.0" also beats "1.2".
            return pa.Length.CompareTo(pb.Length);
        }
               
        
        /// <summary>
        /// 生成附属令牌--urlencode临时接口
        /// </summary>
        /// <param name="result"></param>
        public void GenerateAttachedToken(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            // Unlike the other handlers, this one uses the lowercase keys "data" and "result", and
            // result is always 0.
            result["data"] = WebsiteUtility.Instance.OrgnizationManagement.GenerateAttachedToken(token);
            result["result"] = 0;
        }

        /// <summary>
        /// 获取自动锁定的时间（单位：天）
        /// </summary>
        public void GetAutomaticLock(Dictionary<string,object> result)
        {
            string token = PageHelper.GetRequestValue("token");//在线目录调用接口必传
            // This is the same automaticLock value in days that the login response carries, read
            // here without signing in again.
            int lockday = Convert.ToInt32(WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("automaticLock", string.Empty));
            result["AutomaticLock"] = lockday;
        }

        /// <summary>
        /// 打开VDrive客户端数据接口调用，获取环境信息
        /// </summary>
        /// <param name="result"></param>
        public void VdLoad(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");//在线目录调用接口必传
            // userId comes from the form and is used only to look up the user's speed limits.
            string userId = PageHelper.GetFormValue("userId", "");//在线目录调用接口必传，后端用户自己id
            string version = PageHelper.GetRequestValue("vdlang");

            //1-英文  2-日文  3-繁体
            string lcid = "zh-cn";
            // vdlang 1, 2 and 3 pick en, ja and zh-tw; an empty value or any other number keeps
            // zh-cn, and non-numeric text makes Convert.ToInt32 throw.
            switch (version.Length > 0 ? Convert.ToInt32(version) : 0)
            {
                case 1:
                    lcid = "en";
                    break;
                case 2:
                    lcid = "ja";
                    break;
                case 3:
                    lcid = "zh-tw";
                    break;
                default:
                    break;
            }
            //初始化
            var vdLoadInfo = new VDLoadInfo();
            List<Navigation> resultNavandhomeIds = new List<Navigation>();

            //配置值
            InstanceConfigInfo instanceConfig = WebsiteUtility.InstanceConfig;
            // AutomaticLock and IsSynChro come from the cached instance configuration rather than
            // a fresh config read.
            vdLoadInfo.AutomaticLock = instanceConfig.AutomaticLock;
            vdLoadInfo.IsSynChro = instanceConfig.IsSynChro;//配置信息

            //子菜单
            List<MelvoZa.UI.ISubNavigation> subNavigationList;
            WebsiteUtility.Instance.SystemManagement.GetVdSubNav(token, 4, out subNavigationList);//id=4为客户端子菜单
            //返回结果
            foreach (MelvoZa.UI.ISubNavigation sub in subNavigationList)
            {
                // Only id, nav and moduleId of each client submenu entry are passed to the client.
                var navigation = new Navigation();
                navigation.id = sub.id;
                navigation.nav = sub.nav;
                navigation.moduleId = sub.moduleId;
                resultNavandhomeIds.Add(navigation);
            }
            vdLoadInfo.Navigation = resultNavandhomeIds;

            //获取版权信息 
            vdLoadInfo.ProdMesInfo = GetProdMesInfo(lcid);

            //磁盘空间
            var diskResultInfo = SystemManager.GetResultInfo(token);//磁盘空间
            // Disk space figures come from SystemManager for this token.
            vdLoadInfo.AvailableFreeSpace = diskResultInfo.AvailableFreeSpace;
            vdLoadInfo.TotalFreeSpace = diskResultInfo.TotalFreeSpace;
            
            //最大权限文件夹
            vdLoadInfo.TopFolders = GetTopFolders(token);

            //pdf解决方式
            vdLoadInfo.ProcessStrategy = instanceConfig.VDriveProcessStrategy;

            //限速
            var dictlimit = GetLimitDict(userId);
            // GetLimitDict stores a boxed long under both keys in every branch, so these unboxing
            // casts match.
            vdLoadInfo.DownloadLimit = (long)dictlimit["DownloadLimit"];
            vdLoadInfo.UploadLimit = (long)dictlimit["UploadLimit"];
            //加载服务器
            vdLoadInfo.RegionInfos = GetRegion();

            //是否加密
            if (!string.IsNullOrEmpty(instanceConfig.Encrypted))
            {
                // IsOpen is true whenever the Encrypted setting holds any non-empty text.
                vdLoadInfo.IsOpen = true;
            }
            else
            {
                vdLoadInfo.IsOpen = false;
            }
            vdLoadInfo.ResultCode = 0;
            // VdLoadInfo is stored as an object, not a JSON string as most other handlers do.
            result["VdLoadInfo"] = vdLoadInfo;
        }
        /// <summary>
        /// 获取版权信息
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public ProdMesInfo GetProdMesInfo(string lang)
        {
            ProdMesManager prodMesManager = new ProdMesManager();

            // The three product names are taken for the language code chosen in VdLoad and cast to
            // string.
            var reslut = prodMesManager.GetProdVDMesPage(lang);
            ProdMesInfo prodMesInfo = new ProdMesInfo()
            {
                DocFuncCompanyName = (string)reslut["DocFuncCompanyName"],
                DocFuncPersonalName = (string)reslut["DocFuncPersonalName"],
                DocFuncTeamName = (string)reslut["DocFuncTeamName"]
            };
            return prodMesInfo;
        }
        /// <summary>
        /// 获取限速接口
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <returns></returns>
        public Dictionary<string, object> GetLimitDict(string userId)
        {
            // Each limit is the smallest non-zero value among the user's entries, so 0 only wins
            // when it is the sole value. With no entries, both limits are 0.
            Dictionary<string, object> dicDate = new Dictionary<string, object>();
            //上传下载
            long downLimit = 0;//上传下载
            long upLimit = 0;
            List<MelvoZa.PermCtrl.PermissionEntry> listpe = WebsiteUtility.Instance.SystemManagement.GetUserSpeedLimitDates(userId);
            if (listpe != null && listpe.Count > 0)
            {
                if (listpe.Count > 1)
                {
                    List<long> downLimitList = new List<long>();
                    List<long> upLimitList = new List<long>();
                    for (int j = 0; j < listpe.Count; j++)
                    {
                        var pePermissionStr = listpe[j];
                        // Each entry's PermissionStr is JSON that must hold DownloadLimitVal and
                        // UploadLimitVal.
                        Dictionary<string, object> valueObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(pePermissionStr.PermissionStr);
                        long downLimitVal = Convert.ToInt64(valueObj["DownloadLimitVal"]);
                        long upLimitVal = Convert.ToInt64(valueObj["UploadLimitVal"]);
                        // Values are kept distinct, so once the sorted list starts with 0 the next
                        // item is non-zero.
                        if (!downLimitList.Contains(downLimitVal))
                        {
                            downLimitList.Add(downLimitVal);
                        }
                        if (!upLimitList.Contains(upLimitVal))
                        {
                            upLimitList.Add(upLimitVal);
                        }
                    }
                    if (downLimitList.Count > 1)
                    {
                        // Sorted ascending: for values 0, 512 and 1024 the first is 0, so 512 is
                        // chosen instead.
                        var downLoad = (from x in downLimitList orderby x select x).ToList();
                        downLimit = downLoad[0];
                        if (downLimit == 0)
                        {
                            downLimit = downLoad[1];
                        }
                    }
                    else
                    {
                        // With only one distinct value, for example two entries both at 0, that
                        // value is used even if it is 0.
                        downLimit = downLimitList[0];
                    }
                    if (upLimitList.Count > 1)
                    {
                        var upLoad = (from x in upLimitList orderby x select x).ToList();
                        upLimit = upLoad[0];
                        if (upLimit == 0)
                        {
                            upLimit = upLoad[1];
                        }
                    }
                    else
                    {
                        upLimit = upLimitList[0];
                    }
                    dicDate["DownloadLimit"] = downLimit;
                    dicDate["UploadLimit"] = upLimit;
                }
                else
                {
                    // A single entry is used exactly as stored, 0 included.
                    var pePermissionStr = listpe[0];
                    Dictionary<string, object> valueObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(pePermissionStr.PermissionStr);
                    dicDate["DownloadLimit"] = Convert.ToInt64(valueObj["DownloadLimitVal"]);
                    dicDate["UploadLimit"] = Convert.ToInt64(valueObj["UploadLimitVal"]);
                }

            }
            else
            {
                dicDate["DownloadLimit"] = downLimit;
                dicDate["UploadLimit"] = upLimit;
            }
            return dicDate;

        }

        /// <summary>
        /// 获取可用域(上传或者下载或者上传下载)
        /// </summary>
        /// <returns></returns>
        public List<MelvoZa.Region.IEDoc2Region> GetRegion()
        {
            RegionManager regionManager = new RegionManager();
            List<MelvoZa.Region.IEDoc2Region> regionList;
            // Regions are listed with WebsiteUtility's current-user token; this method takes no
            // token argument.
            WebsiteUtility.Instance.RegionManagement.GetAllRegions(WebsiteUtility.CurrentUserToken, out regionList);
            return regionList;
        }


        public List<TopFolder> GetTopFolders(string token)
        {
            DocumentManager documentManager = new DocumentManager();
            List<MelvoZa.Document.IEDoc2Folder> resultList;
            // The service fills the top-level folders for this token through out.
            documentManager.GetTopFolderListData(token, out resultList);
            
            List<TopFolder> result = new List<TopFolder>();
            foreach (MelvoZa.Document.IEDoc2Folder folder in resultList)
            {
                TopFolder topFolder = new TopFolder();
                topFolder.FolderId = folder.FolderId;
                topFolder.FolderMaxFolderSize = folder.FolderMaxFolderSize;
                int permData;
                // Permission is worked out per folder, so the number of service calls grows with
                // the number of top folders.
                WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out permData);
                topFolder.FolderPermData = permData;
                topFolder.FolderSize = folder.FolderSize;
                result.Add(topFolder);
            }
            return result;
        }
    }
}
