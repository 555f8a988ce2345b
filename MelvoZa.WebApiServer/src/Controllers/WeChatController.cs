/*
 * Handles mobile sign-in from WeChat Work and DingTalk and sends the user on to a page of the h5
 * client. Redirect serves the WeChat path. It reads menu, type, app and scheme from the
 * underscore-separated OAuth state, turns the code into an account with ConvertCodeToUserInfo,
 * maps that account to a local one, logs in with UserLogin and builds the target with MenuUrl. The
 * DingTalk path runs About, then OAuth to fetch a code, then LoginIn, carrying menuId and isHttps
 * between requests in cookies that LoginIn deletes. Both paths first check the license with
 * ISLicense, and GetWeixinInfo separately builds JS-SDK signing values for a web page.
 */
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.InBiz.Grpc;
using MelvoZa.InBizGrpcClient;
using MelvoZa.Website;
using MelvoZa.Website.WebControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Text;
using System.Web;
using static MelvoZa.WebApiServer.Common.WebUtilities;
using MelvoZa.WebApiServer.DingModel;
using MelvoZa.WebApiServer.DingModel.Models;

namespace MelvoZa.WebApiServer.Controllers
{
    public class WeChatController : Controller
    {
        /// <summary>
        /// 微信接口，点击微信链接的特殊情况处理
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        public ContentResult Index(string appId)
        {
            // Looks up the app record by appId with the current user's token, blocking on the
            // async gRPC call.
            var weChatApp = _eformAppService.GetWeChatAppByAppIDAsync(appId, WebsiteUtility.CurrentUserToken).GetAwaiter().GetResult();

            if (weChatApp == null)
            {
                // An unknown app gets the same empty response as a known one.
                return Content("");
            }

            string token = weChatApp.Token;
            string encodingAESKey = weChatApp.EncodingAESKey;

            return Content("");
        }


        /// <summary>
        /// 读取微信OAuth
        /// </summary>
        /// <param name="code"></param>
        /// <param name="state"></param>
        public ActionResult Redirect(string code, string state)
        {
            // Without a license the user is sent to IsLIc with isWeChat=true, which picks the
            // WeChat texts there.
            bool isLic = ISLicense();
            if (!isLic)
            {
                return RedirectToAction("IsLIc", "WeChat", new { isWeChat = true });
            }
            // A missing state is logged and sent to the generic error page, because the menu and
            // the scheme are taken from it.
            if (state == null)
            {
                Helper.WriteLog(DateTime.Now.ToString() + "   state参数没有传值");
                return new RedirectResult("~/Error/InnerError?appid=1");
            }
            string[] stateArr = state.Split("_");//微信的state长度最大为128，它有截断
            // Request values serve as defaults and are replaced only when state has at least two
            // parts.
            string entCode = PageHelper.GetRequestValue("userName");
            string ip = PageHelper.GetRequestValue("ip");
            string menuId = PageHelper.GetRequestValue("MenuId");
            var appId = PageHelper.GetRequestValue("appId");
            var type = PageHelper.GetRequestValue("type");
            var isHttps = "";

            WeChatAssociated cc = new WeChatAssociated();
            // State layout is menuId_type_appId_isHttps. For example "Share_1_app01_true" gives
            // menuId Share, type 1, appId app01 and isHttps true, while "Share" alone keeps every
            // request value and leaves isHttps empty.
            if (stateArr.Length > 1)
            {
                menuId = stateArr[0];
                type = stateArr[1];//1是微信2是钉钉
                if (stateArr.Length > 2)
                {
                    appId = stateArr[2];
                }
                if (stateArr.Length > 3)
                {
                    isHttps = stateArr[3];
                }
            }


            UserInfo oauthUserUm;
            string toke = string.Empty;

            //获取微信用户

            oauthUserUm = ConvertCodeToUserInfo(code, appId);
            // A failed exchange makes ConvertCodeToUserInfo return null, and an empty UserId gives
            // an empty Account; both end at the error page.
            if (oauthUserUm == null || string.IsNullOrEmpty(oauthUserUm.Account))
            {
                Helper.WriteLog(DateTime.Now.ToString() + "   取得用户数据为空");
                return new RedirectResult("~/Error/InnerError?appid=1");
            }

            // Maps the WeChat user id to a linked local account by filling cc through ref. cc
            // starts as a new object, so it is null only if the call sets it so.
            WebsiteUtility.Instance.OrgnizationManagement.GetUserNameByWechatName(oauthUserUm.Account, ref cc);

            // When a mapping exists, the local user is loaded and logged in. Otherwise toke stays
            // empty, and the menu builders then return a login page URL that carries the WeChat
            // account instead.
            if (cc != null)
            {
                UserInfo userAnCHK = WebApiServer.Common.WebUtilities.UserService.GetUserByAccount(cc.Account);
                toke = UserLogin(userAnCHK);
            }
            string url = string.Empty;

            // true sets isWechatType in any login URL built, marking this as the WeChat path.
            url = MenuUrl(menuId, toke, oauthUserUm.Account, true, isHttps);
            return new RedirectResult(url);
        }
        /// <summary>
        /// 微信OAuth登录2
        /// </summary>
        /// <param name="code"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        private UserInfo ConvertCodeToUserInfo(string code, string appId)
        {
            List<Api.Docker.ServerNode> serverNodes = null;
            WebsiteUtility.Instance.SystemManagement.GetServerNodes(ref serverNodes);

            // The corp id is a single instance setting, while the secret is per app and stored
            // under the key weixin_ plus appId.
            var corpId = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("weixin_CorpId", string.Empty);
            UserInfo userInfo = null;
            var corpSecret = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("weixin_" + appId, string.Empty);
            Senparc.Weixin.Work.AdvancedAPIs.OAuth2.GetUserInfoResult result = null;
            try
            {
                // AccessTokenContainer supplies a token for the corp id and secret pair.
                string access_token = Senparc.Weixin.Work.Containers.AccessTokenContainer.GetToken(corpId, corpSecret);
                try
                {
                    result = Senparc.Weixin.Work.AdvancedAPIs.OAuth2Api.GetUserId(access_token, code, appId);
                }
                catch (Exception ce)
                {
                    var t = Senparc.Weixin.Work.Containers.AccessTokenContainer.GetToken(corpId, corpSecret);
                    // If the user id call throws, the token is fetched again with the
                    // force-refresh flag and the call is retried once; a second failure falls to
                    // the outer catch.
                    access_token = Senparc.Weixin.Work.Containers.AccessTokenContainer.GetToken(corpId, corpSecret, true);
                    result = Senparc.Weixin.Work.AdvancedAPIs.OAuth2Api.GetUserId(access_token, code, appId);
                }

                // Only UserId is copied, so the returned UserInfo carries nothing but Account.
                if (result != null)
                {
                    userInfo = new UserInfo()
                    {
                        Account = result.UserId
                    };
                }
            }
            catch (Exception ex)
            {
                // Any error is logged and null is returned, which Redirect treats as an empty
                // user.
                WebApiServer.Common.WebUtilities.Logger.Error(ex.Message, ex);
            }

            return userInfo;
        }
        /// <summary>
        /// 取得钉钉access_token
        /// </summary>
        /// <param name="corpId"></param>
        /// <param name="corpSecret"></param>
        /// <returns></returns>
        public static Senparc.Weixin.Work.Entities.AccessTokenResult GetAccessToken(string corpId, string corpSecret)
        {
            // Puts the given id and secret into the DingTalk sns gettoken URL and parses the JSON
            // reply into the WeChat Work token result type.
            string token_url = string.Format("https://oapi.dingtalk.com/sns/gettoken?appid={0}&appsecret={1}", corpId, corpSecret);
            Senparc.Weixin.Work.Entities.AccessTokenResult result = Senparc.CO2NET.HttpUtility.Get.GetJson<Senparc.Weixin.Work.Entities.AccessTokenResult>(null, token_url);
            return result;
        }


        /// <summary>
        /// 是否许可
        /// </summary>
        /// <returns></returns>
        public bool ISLicense()
        {
            // S-series products are refused outright. Otherwise "WeChat" must be found in
            // EnabledModules at an index greater than zero. The same check gates the DingTalk path
            // in About.
            LicenseInfo licenseInfo = SystemManager.LicenseInfo;
            if (licenseInfo.IsSProductSeries)
            {
                return false;
            }
            else if (licenseInfo.EnabledModules.IndexOf("WeChat") <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否许可
        /// </summary>
        /// <param name="isWeChat"></param>
        /// <returns></returns>
        public ActionResult IsLIc(bool isWeChat)
        {
            // Title and message come from localized strings chosen by isWeChat; false, as passed
            // by About, selects the other pair.
            ViewBag.Title = isWeChat ? CurrentUserSR.GetString("weChat") : CurrentUserSR.GetString("nailing");
            ViewBag.Message = isWeChat ? CurrentUserSR.GetString("weChatNoLicense") : CurrentUserSR.GetString("nailingNoLicense");
            return View();
        }

        /// <summary>
        /// 加载微信菜单
        /// </summary>
        /// <param name="MenuId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private string MenuUrl(string MenuId, string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            // Unknown or empty menu ids, including the empty cookie value in LoginIn, fall to the
            // navigation page.
            switch (MenuId)
            {
                case "PublicRoot":
                    Url = PublicRootMenuUrl(token, Account, isWechatType, isHttps);
                    break;
                case "PersonalRoot":
                    Url = PersonalMenuUrl(token, Account, isWechatType, isHttps);
                    break;
                case "Team":
                    Url = TeamMenuUrl(token, Account, isWechatType, isHttps);
                    break;
                case "Share":
                    Url = ShareMenuUrl(token, Account, isWechatType, isHttps);
                    break;
                case "Favorite"://我的收藏
                    Url = FavoriteMenuUrl(token, Account, isWechatType, isHttps);
                    break;
                default:
                    Url = NavigationMenuUrl(token, Account, isWechatType, isHttps);
                    break;
            }
            return Url;
        }
        /// <summary>
        /// 个人文档
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private string PersonalMenuUrl(string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            string path = GetRequestPath(isHttps);
            // With a token, the personal root folder id is looked up and placed in the document
            // URL. Without one it defers to NavigationMenuUrl, which builds a login URL.
            if (token != "")
            {
                int personalFolderId;
                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(token, out personalFolderId);
                return Url = string.Format("{0}/h5.html#document/index?folderId={1}&IsModifyItem=1&Type=doc&token={2}", path, personalFolderId, token);
            }
            return NavigationMenuUrl(token, Account, isWechatType, isHttps);
        }
        /// <summary>
        /// 导航页
        /// </summary>
        /// <param name="token"></param>
        /// <param name="Account"></param>
        /// <returns></returns>
        private string NavigationMenuUrl(string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            string path = GetRequestPath(isHttps);
            // An empty token means no linked local account was logged in.
            if (token != "")
            {
                Url = string.Format("{0}/h5.html#navigation/index?&token={1}", path, token);
            }
            else
            {
                // The return target is folder 1. It is URL-encoded so that its own hash and query
                // survive inside the login URL's returnUrl parameter.
                string url = string.Format("{0}/h5.html#document/index?folderId=1&IsModifyItem=1&Type=doc", path);
                string returnUrl = HttpUtility.UrlEncode(url);
                // Placeholders are out of order: {2} is the account and {1} the encoded return
                // URL. isWechatType is formatted from the bool as True or False.
                Url = string.Format("{0}/h5.html#login/index?WeChatName={2}&isWechatType={3}&returnUrl={1}", path, returnUrl, Account, isWechatType);
            }
            return Url;

        }


        /// <summary>
        /// 公共文档
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private string PublicRootMenuUrl(string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            string path = GetRequestPath(isHttps);
            if (token != "")
            {
                // Public documents open folder 1, the same id NavigationMenuUrl uses as its login
                // return target.
                return Url = string.Format("{0}/h5.html#document/index?folderId={1}&IsModifyItem=1&Type=doc&token={2}", path, 1, token);
            }
            string url = string.Format("{0}/h5.html#document/index?folderId=1&IsModifyItem=1&Type=do", path);
            string returnUrl = HttpUtility.UrlEncode(url);
            return Url = string.Format("{0}/h5.html#login/index?WeChatName={2}&isWechatType={3}&returnUrl={1}", path, returnUrl, Account, isWechatType);
        }
        /// <summary>
        /// 团队文件
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private string TeamMenuUrl(string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            string path = GetRequestPath(isHttps);
            if (token != "")
            {
                return Url = string.Format("{0}/h5.html#default/index?token={1}", path, token);
            }
            // After login the user returns to the same page, this time without a token in the
            // address.
            string url = string.Format("{0}/h5.html#default/index", path);
            string returnUrl = HttpUtility.UrlEncode(url);
            return Url = string.Format("{0}/h5.html#login/index?WeChatName={2}&isWechatType={3}&returnUrl={1}", path, returnUrl, Account, isWechatType);
        }
        /// <summary>
        /// 共享给我的
        /// </summary>
        /// <param name="token"></param>
        /// <param name="Account"></param>
        /// <returns></returns>
        private string ShareMenuUrl(string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            string path = GetRequestPath(isHttps);
            if (token != "")
            {
                return Url = string.Format("{0}/h5.html#sharetome/sharetome?token={1}", path, token);
            }
            // Same shape as the other menu builders. A token yields a direct link; otherwise the
            // result is a login URL whose returnUrl is the encoded page address.
            string url = string.Format("{0}/h5.html#sharetome/sharetome", path);
            string returnUrl = HttpUtility.UrlEncode(url);
            return Url = string.Format("{0}/h5.html#login/index?WeChatName={2}&isWechatType={3}&returnUrl={1}", path, returnUrl, Account, isWechatType);
        }
        /// <summary>
        /// 我的收藏
        /// </summary>
        /// <param name="token"></param>
        /// <param name="Account"></param>
        /// <param name="isWechatType"></param>
        /// <param name="isHttps"></param>
        /// <returns></returns>
        private string FavoriteMenuUrl(string token, string Account, bool isWechatType, string isHttps)
        {
            string Url = "";
            string path = GetRequestPath(isHttps);
            if (token != "")
            {
                return Url = string.Format("{0}/h5.html#myfavorite/myfavorite?token={1}", path, token);
            }
            // The favorites page follows the same token-or-login pattern as ShareMenuUrl.
            string url = string.Format("{0}/h5.html#myfavorite/myfavorite", path);
            string returnUrl = HttpUtility.UrlEncode(url);
            return Url = string.Format("{0}/h5.html#login/index?WeChatName={2}&isWechatType={3}&returnUrl={1}", path, returnUrl, Account, isWechatType);
        }

        /// <summary>
        /// 微信登录生成token
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public string UserLogin(UserInfo userInfo)
        {
            string token = string.Empty;
            // A null user yields an empty token, which sends the caller down the login URL path.
            if (userInfo != null)
            {
                // A fresh GUID is made for each call, so no two logins share a device id.
                string deviceId = Guid.NewGuid().ToString();

                // Logs in with the mapped user's stored account and password, with ClientType sent
                // as 256. result.Data holds the token that the menu builders append to their URLs.
                var result = new AppService.OrgAppService().UserLogin(new IAppService.Model.UserLoginDto()
                {
                    ClientType = "256",
                    DeviceId = deviceId,
                    DomainIp = "",
                    UserHostAddress = WebsiteUtility.UserHostAddress,
                    IsWechatType = "",
                    Password = userInfo.Password,
                    UserName = userInfo.Account,
                    WeChatName = ""
                });
                token = result.Data;
            }


            return token;
        }
        /// <summary>
        ///获取链接地址
        /// </summary>
        /// <param name="isHttps"></param>
        /// <returns></returns>
        public string GetRequestPath(string isHttps)
        {
            var path = "";
            if (isHttps == "true")
            {
                path = "https://";
            }
            else
            {
                path = "http://";
            }
            // The returned value is the publishExternalAddress instance setting, or an empty
            // string when that setting is absent.
            return path = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("publishExternalAddress", string.Empty);
        }
        /// <summary>
        /// 钉钉回调
        /// </summary>
        /// <returns></returns>
        public ActionResult About(string code, string menuId, string isHttps)
        {
            bool isLic = ISLicense();
            if (!isLic)
            {
                // Unlicensed requests go to IsLIc with isWeChat=false.
                return RedirectToAction("IsLIc", "WeChat", new { isWeChat = false });
            }
            if (string.IsNullOrEmpty(code))
            {
                // On the first visit there is no code. menuId and isHttps are stored in cookies so
                // they survive the round trip through the DingTalk authorize page, which calls
                // back here with a code.
                Response.Cookies.Append("menuId", menuId ?? string.Empty);
                Response.Cookies.Append("isHttps", isHttps ?? string.Empty);
                return RedirectToAction("OAuth", "WeChat");
            }
            else
            {
                // On return with a code, LoginIn takes over and reads the cookies saved above.
                return RedirectToAction("LoginIn", "WeChat", new { code = code });
            }
        }
        /// <summary>
        /// 获取code
        /// </summary>
        /// <returns></returns>
        public ActionResult OAuth()
        {
            DingConfig iniModel = GetParam();
            var isHttps = Request.Cookies["isHttps"];
            var myIsHttps = isHttps ?? string.Empty;
            // The callback is About on the configured external address, so the code arrives in
            // About's second branch.
            string path = GetRequestPath(myIsHttps) + "/wechat/About";

            // The app id sent is the configured ding_CorpID setting.
            string url = "https://oapi.dingtalk.com/connect/oauth2/authorize?appid=" + iniModel.CorpID + "&redirect_uri=" + path + "&response_type=code&scope=snsapi_base";
            return Redirect(url);
        }
        /// <summary>
        /// 登陆主页
        /// </summary>
        /// <returns></returns>
        public ActionResult LoginIn(string code)
        {
            // Tries the cached access token first.
            string key = Get_Cache_Access_Token(false);
            UserModel user = EnterpriseBusiness.GetCurrentUser(key, code);
            WeChatAssociated cc = new WeChatAssociated();
            string auth_code = "tmp_auth_code=" + code;
            string ip = PageHelper.GetRequestValue("ip");
            string tken = string.Empty;
            if (user != null)
            {
                // An empty userid is taken as a stale token. The cache entry is dropped and the
                // lookup retried once with a fresh token.
                if (string.IsNullOrEmpty(user.userid))
                {
                    key = Get_Cache_Access_Token(true);
                    user = EnterpriseBusiness.GetCurrentUser(key, code);
                }

                Helper.WriteLoginfo(
                    string.Format("access_token:{0} userid={1},deviceId={2},sys_level={3}", key, user.userid, user.deviceId,
                        user.sys_level));
            }
            else
            {
                // A null user from the lookup ends at the error page.
                ViewBag.error = "取得用户数据为空 出错了";
                Helper.WriteLog("取得用户数据为空 出错了");
                return new RedirectResult("~/Error/InnerError?appid=1");
            }
            // The DingTalk userid is mapped to a local account through the same lookup Redirect
            // uses for WeChat ids.
            WebsiteUtility.Instance.OrgnizationManagement.GetUserNameByWechatName(user.userid, ref cc);

            if (cc != null)
            {
                UserInfo userAnCHK = WebApiServer.Common.WebUtilities.UserService.GetUserByAccount(cc.Account);
                tken = UserLogin(userAnCHK);
            }
            string url = string.Empty;

            var menuId = Request.Cookies["menuId"];
            var isHttps = Request.Cookies["isHttps"];
            var myMenuId = menuId ?? string.Empty;
            var myIsHttps = isHttps ?? string.Empty;

            // The cookies are cleared after reading, so a later callback does not reuse an old
            // menu or scheme.
            Response.Cookies.Delete("menuId");
            Response.Cookies.Delete("isHttps");
            // false sets isWechatType in any login URL built, marking this as the DingTalk path.
            url = MenuUrl(myMenuId, tken, user.userid, false, myIsHttps);
            return new RedirectResult(url);
        }

        /// <summary>
        /// 获取并缓存AccessToken
        /// </summary>
        /// <param name="isremove"></param>
        /// <returns></returns>
        private string Get_Cache_Access_Token(bool isremove)
        {
            // One fixed cache key holds the token for the whole application, shared by all
            // requests.
            string key = "Get_Cache_Access_Token";
            // isremove forces a refresh by dropping the entry before the lookup.
            if (isremove)
            {
                HttpCache.RemoveKey(key);
            }
            string access_token = string.Empty;
            object Cache = HttpCache.GetCache(key);
            if (Cache == null)
            {
                //获取配置项
                DingConfig iniModel = GetParam();
                TokenModel token = EnterpriseBusiness.GetToken(iniModel.CorpID, iniModel.SuitSecret);
                // A failed fetch returns an empty string and caches nothing, so the next call
                // tries again.
                if (token == null)
                {
                    return "";
                }
                access_token = token.access_token;
                // The fetch time is stored with the token so its age can be checked later.
                HttpCache.SetCache(key, new Cache_AccessToken() { access_token = access_token, tick = DateTime.Now });
            }
            else
            {
                var model = (Cache_AccessToken)Cache;
                if (model != null)
                {
                    // Entries older than 7195 seconds are refetched by calling again with
                    // isremove=true. For example, a token cached at 10:00:00 is reused until
                    // 11:59:55 and replaced after that.
                    if ((DateTime.Now - model.tick).TotalSeconds > 7195)
                    {
                        return Get_Cache_Access_Token(true);
                    }
                }
                else
                {
                    Get_Cache_Access_Token(false);
                }
                access_token = model.access_token.ToString();
            }

            return access_token;
        }

        /// <summary>
        /// 获取配置的参数
        /// </summary>
        /// <returns></returns>
        private DingConfig GetParam()
        {
            // Reads the DingTalk corp id and secret from instance settings on every call; missing
            // settings give empty strings.
            return new DingConfig()
            {
                CorpID = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("ding_CorpID", string.Empty),
                SuitSecret = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("ding_SuitSecret", string.Empty)
            };
        }

        /// <summary>
        /// 获取微信的参数
        /// </summary>
        /// <param name="webpageid"></param>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetWeixinInfo(string webpageid, string url, string token)
        {
            // result is "1" on every failure and "0" only on success. Each failure carries its
            // reason under the key messge.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                dic["result"] = "1";
                // All three inputs are required.
                if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(webpageid) || string.IsNullOrEmpty(url))
                {
                    dic["messge"] = "token/webpageid/url IsNullOrEmpty";
                    return dic;
                }

                //判断基础数据是否正确
                if (token != WebsiteUtility.CurrentUserToken)
                {
                    dic["messge"] = "token!= WebsiteUtility.CurrentUserToken";
                    return dic;
                }
                // Takes the first app configured for the web page id.
                var weChatApp = _eformAppService.GetByWebSiteIdAsync(webpageid, token).GetAwaiter().GetResult().FirstOrDefault();
                if (weChatApp == null)
                {
                    dic["messge"] = "weChatApp == null,webpageid=" + webpageid;
                    return dic;
                }
                var access_token = Senparc.Weixin.Work.Containers.AccessTokenContainer.GetToken(weChatApp.CorpID, weChatApp.Appkey);
                // Registers the corp id and app key with the Senparc container before the JS-API
                // ticket is requested.
                Senparc.Weixin.Work.Containers.AccessTokenContainer.Register(weChatApp.CorpID, weChatApp.Appkey);
                var noncestr = CommonPage.GetNoncestr();
                var timestamp = CommonPage.GetTimestamp();
                var jsapi_ticket = Senparc.Weixin.Work.Containers.JsApiTicketContainer.GetTicketResult(weChatApp.CorpID, weChatApp.Appkey).ticket;
                // CommonPage.GetSignature combines the ticket, nonce, timestamp and the exact url
                // passed in.
                var signature = CommonPage.GetSignature(jsapi_ticket, noncestr, timestamp, url);
                // The same values are returned both as one query string and as separate keys.
                var queryString = string.Format("appid={0}&noncestr={1}&timestamp={2}&signature={3}", weChatApp.CorpID, noncestr, timestamp, signature);
                dic["result"] = "0";
                dic["queryString"] = queryString;
                dic["appid"] = weChatApp.CorpID;
                dic["noncestr"] = noncestr;
                dic["timestamp"] = timestamp;
                dic["signature"] = signature;
                return dic;
            }
            catch (Exception ex)
            {
                // Exceptions, including those from the token and ticket lookups, return result "1"
                // with the exception message.
                dic["result"] = "1";
                dic["messge"] = ex.Message;
                return dic;
            }
        }
        /// <summary>
        /// A gRPC client is created by InBizGrpcServerFactory for each controller instance and used
        /// by Index and GetWeixinInfo.
        /// </summary>
        IEFormServiceGrpc _eformAppService = InBizGrpcServerFactory.Create<IEFormServiceGrpc>();
    }
}
