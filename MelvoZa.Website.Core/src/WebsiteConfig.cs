/*
 * Exposes static site settings: library, script and style paths built from an app-settings base
 * path, page URLs read through PageHelper with fallback defaults, a replaceable user-configuration
 * holder, and a download cache time. The script and style paths are derived from EDoc2LibPath, and
 * the style path also depends on whatever UserConfiguration holds when it is read. Most values are
 * re-read on every access, and only the cache time is kept after its first load.
 */
using System;
using System.Configuration;
using MelvoZa;
using Code_Expand;
using melvoza_Code.Common;

namespace MelvoZa.Website
{
    /// <summary>
    /// 本站点配置文件
    /// </summary>
    public class WebsiteConfig
    {
        /// <summary>
        /// eDoc2图片、JS、类库服务器路径
        /// </summary>
        public static string EDoc2LibPath
        {
            get
            {
                string libPath = ConfigurationSettings.AppSettings["edoc2LibPath"];

                // A missing or empty setting falls back to the app-relative default folder.
                if (string.IsNullOrEmpty(libPath))
                {
                    libPath = "~/_edocLib/";
                }

                // Guarantees a trailing slash so derived paths can append folder names directly;
                // e.g. "/lib" becomes "/lib/", giving a script path of "/lib/Js/".
                if (!libPath.EndsWith("/"))
                {
                    libPath += "/";
                }
                return libPath;
            }
        }



        /// <summary>
        /// melvoZa Js文件夹路径
        /// </summary>
        public static string EDoc2ScriptLibPath
        {
            get
            {
                return EDoc2LibPath + "Js/";
            }
        }


        /// <summary>
        ///当前使用的样式在样式文件夹中的路径，如/_edocLib/Styles/{主题}/，可用此路径替换HTML中的css路径
        /// </summary>
        public static string EDoc2CurrentUserStyleLibPath
        {
            get
            {
                // The theme is read from the current UserConfiguration, so replacing that object
                // through the setter changes this path; e.g. the default library and theme "Blue"
                // give "~/_edocLib/Styles/Blue/".
                return EDoc2LibPath + "Styles/" + UserConfiguration.CurUserTheme + "/";
            }
        }


        /// <summary>
        /// eDoc2登录页面地址
        /// </summary>
        public static string EDoc2LoginPageUrl
        {
            get
            {
                string tempLoginPageUrl = WebsiteUtility.InstanceConfig.LoginPageUrl;
                // A null or empty configured login URL falls back to the relative API route.
                if (string.IsNullOrEmpty(tempLoginPageUrl))
                {
                    return "api/auth/login";
                }
                else
                {
                    return tempLoginPageUrl;
                }
            }
        }

        /// <summary>
        /// eDoc2组织公文平台主页
        /// </summary>
        public static string EDoc2OrgWebSiteUrl
        {
            get
            {
                return PageHelper.GetConfigurationSettingsValue("MelvoZa.OrgWebSiteUrl", string.Empty);
            }
        }
        /// <summary>
        /// eDoc2默认主页
        /// </summary>
        public static string EDoc2DefaultPageUrl
        {
            get
            {
                // Appends the current request's query string, then removes only the literal
                // "?action=logout"; e.g. query "?action=logout" yields "~/Default.aspx", while
                // "?a=1&action=logout" stays unchanged.
                return (PageHelper.GetConfigurationSettingsValue("MelvoZa.defaultPageUrl", "~/Default.aspx") + Code_Expand.HttpContext.Current.Request.Query?.ToString()).Replace("?action=logout", "");
            }
        }
        /// <summary>
        /// eDoc2消息登陆主页
        /// </summary>
        public static string EDoc2MessageUrl
        {
            get
            {
                return PageHelper.GetConfigurationSettingsValue("MelvoZa.MessageUrl", "~/My/MessageList.aspx");
            }
        }

        /// <summary>
        /// eDoc2门户默认主页
        /// </summary>
        public static string EDoc2PortalDefaultPageUrl
        {
            get
            {
                return PageHelper.GetConfigurationSettingsValue("MelvoZa.portalDefaultPageUrl", "~/Portal/Default.aspx");
            }
        }

        /// <summary>
        /// A single static instance shared by every caller, and the setter replaces it for all of
        /// them.
        /// </summary>
        private static UserConfiguration _userConfiguration = new UserConfiguration();
        public static UserConfiguration UserConfiguration
        {
            get
            {
                return WebsiteConfig._userConfiguration;
            }
            set
            {
                WebsiteConfig._userConfiguration = value;
            }
        }

        private static int downLoadFileCacheTime = 0;
        public static int DownLoadFileCacheTime
        {
            get
            {
                // Zero means not yet loaded, so the first read loads the setting with a default of
                // 24 and keeps it. A configured value of 0 is therefore reloaded on every access.
                if (downLoadFileCacheTime == 0)
                {
                    downLoadFileCacheTime = PageHelper.GetConfigurationSettingsValue("DownLoadFileCacheTime", 24);
                }
                return downLoadFileCacheTime;
            }
        }
    }
}
