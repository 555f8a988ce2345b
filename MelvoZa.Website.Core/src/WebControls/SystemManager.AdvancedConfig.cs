/*
 * Handles the advanced system-settings requests; each handler writes its outcome into a
 * caller-supplied result dictionary, where "result" 0 means success and other codes mean failure.
 * Setters read posted form values and persist them through
 * WebsiteUtility.Instance.SystemManagement.SetConfigValue, while getters read either stored
 * instance config values or the in-memory WebsiteUtility.InstanceConfig. The Send helpers compare
 * proposed values with WebsiteUtility.InstanceConfig and broadcast a SignalR strategy message when
 * something differs, so if InstanceConfig already holds the new values no message goes out.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using MelvoZa.Common;
using MelvoZa.Core.SignalrService;
using Newtonsoft.Json.Linq;
using MelvoZa.Common.Cache;
using MelvoZa.Form.Core;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 后台设置
    /// </summary>
    public partial class SystemManager : RichClientControl
    {

        protected static readonly string menuinfoCacheKey = "menuinfoCache";

        /// <summary>
        /// Cached entries last one hour. The entries are append-only and have cross-server cache
        /// sync turned on.
        /// </summary>
        private EDoc2CacheManager orgConfigInfoCache = new EDoc2CacheManager(new CacheConfig() { CacheName = "orgConfigInfoCache", Appendonly = true, EnableCSC = true, ExpiredSeconds = TimeSpan.FromHours(1).TotalSeconds });
        /// <summary>
        /// Key under which SetInstanceOrgfConfigs stores the timestamp version of the last saved
        /// org advanced config in orgConfigInfoCache.
        /// </summary>
        private string orgConfigKey = "OrgAdvancedConfigversion";

        /// <summary>
        /// Static, so this cache and menuinfoCache are shared by every SystemManager instance in
        /// the process.
        /// </summary>
        protected static readonly EDoc2CacheManager addMenuCache = new EDoc2CacheManager("AddMenuCache", false);

        protected static readonly EDoc2CacheManager menuinfoCache = new EDoc2CacheManager("menuinfoCache", false);

        #region 设置企业绩效的独立部署的服务地址
        /// <summary>
        /// 设置企业绩效的独立部署的服务地址
        /// </summary>
        /// <param name="result"></param>
        protected void SetInstanceOrgfConfigs(Dictionary<string, object> result)
        {
            // Result codes here: 0 when the value was saved, 7 when the posted value is missing or
            // whitespace, 1 with the exception object when saving throws.
            try
            {
                // The empty default sends a missing form field down the code-7 branch.
                var orgadvancedconfig = PageHelper.GetFormValue("orgadvancedconfig", "");
                if (!string.IsNullOrWhiteSpace(orgadvancedconfig))
                {

                    // The posted JSON text is stored as-is under OrgAdvancedConfig, with an empty
                    // token string.
                    WebsiteUtility.Instance.SystemManagement.SetConfigValue("", "OrgAdvancedConfig", orgadvancedconfig, true);

                    // Fourteen digits from year down to second in local time, so two saves within
                    // the same second produce the same version string.
                    var version = DateTime.Now.ToString("yyyyMMddHHmmss");

                    // Records the new version after the config write succeeded; if SetConfigValue
                    // throws, no version is recorded.
                    orgConfigInfoCache.Add(orgConfigKey, version);
                    result["result"] = 0;
                }
                else
                {
                    result["result"] = 7;
                }
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                // The exception object itself is stored, not just its message text.
                result["msg"] = ex;
            }

        }
        #endregion

        #region 获取企业绩效的独立部署的服务地址
        /// <summary>
        /// 获取企业绩效的独立部署的服务地址
        /// </summary>
        /// <param name="result"></param>
        protected void GetInstanceOrgfConfigs(Dictionary<string, object> result)
        {
            try
            {
                // An empty string comes back when nothing has been saved, which selects the
                // default-object branch below.
                string OrgportalJson = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("OrgAdvancedConfig", "");
                string jsondata = "";
                if (!string.IsNullOrEmpty(OrgportalJson))
                {
                    // Round-tripping through OrgConfigInfo reshapes the stored JSON: properties
                    // the type lacks are dropped by Newtonsoft's default settings and absent ones
                    // take the type's defaults.
                    var CfgOrgInfo = JsonConvert.DeserializeObject<MelvoZa.Dto.Org.OrgConfigInfo>(OrgportalJson);
                    jsondata = JsonConvert.SerializeObject(CfgOrgInfo);
                }
                else
                {
                    // Without stored config the caller still gets a JSON string of a default
                    // OrgConfigInfo, so "data" always has the same shape.
                    jsondata = JsonConvert.SerializeObject(new MelvoZa.Dto.Org.OrgConfigInfo());
                }
                result["result"] = 0;
                result["data"] = jsondata;

            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["msg"] = ex;
            }

        }
        #endregion

        #region 获取高级系统设置
        /// <summary>
        /// 获取高级系统设置
        /// </summary>
        /// <param name="result"></param>
        protected void GetAdvSystemConfigs(Dictionary<string, object> result)
        {
            try
            {
                // A null InstanceConfig yields code 1 with no "msg" entry.
                if (WebsiteUtility.InstanceConfig != null)
                {
                    result["config"] = GetAdvSystemConfigsDict();
                    result["result"] = 0;
                }
                else
                {
                    result["result"] = 1;
                }
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["msg"] = ex;
            }
        }
        #endregion

        #region 设置高级系统设置
        /// <summary>
        /// 设置高级系统设置
        /// </summary>
        /// <param name="result"></param>
        public void SetAdvSystemConfig(Dictionary<string, object> result)
        {

            // Casting the form StringValues gives null when the field is absent and comma-joins
            // multiple values.
            var logoAddress = (string)Context.Request.Form["logoAddress"];
            // Whatever code SetConfigValue returns is passed straight to the caller; there is no
            // try block, so exceptions propagate out of this handler.
            var code = WebsiteUtility.Instance.SystemManagement.SetConfigValue(GetTokenByCondition(), "Logo_Address", logoAddress, true);

            result["result"] = code;


        }
        #endregion

        #region 获取高级配置
        /// <summary>
        /// 获取高级配置
        /// </summary>
        protected Dictionary<string, object> GetAdvSystemConfigsDict()
        {
            // The dictionary holds only LogoAddress, read from Logo_Address with an empty-string
            // default.
            return new Dictionary<string, object>()
            {
                {"LogoAddress",WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("Logo_Address",string.Empty)},
            };
        }
        #endregion

        #region 向分布式服务器发送消息
        /// <summary>
        /// 向分布式服务器发送消息
        /// </summary>
        protected void SendStreaming(bool IsStreaming, bool IsStreamingImage, bool IsStreamingVideo, bool IsStreamingOther, string StreamingImage, string StreamingVideo, string StreamingOther)
        {
            // A difference in any one of the seven fields sends a single UpdateStreaming message;
            // the message carries only the strategy, not the new values.
            var Instance = WebsiteUtility.InstanceConfig;
            if (Instance.IsStreaming != IsStreaming
               || Instance.IsStreamingImage != IsStreamingImage
               || Instance.IsStreamingVideo != IsStreamingVideo
               || Instance.IsStreamingOther != IsStreamingOther
               || Instance.StreamingImage != StreamingImage
               || Instance.StreamingVideo != StreamingVideo
               || Instance.StreamingOther != StreamingOther
               )
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateStreaming);
            }
        }

        /// <summary>
        /// Each check sends the same UpdateCaCheOptions message and returns, so at most one message
        /// is sent per call however many fields changed.
        /// </summary>
        protected void SendaCheOptions(bool CaCheOptions, int ClearTime, string ExclusionFormat, double ExcludeSize)
        {
            var Instance = WebsiteUtility.InstanceConfig;
            if (ClearTime != Instance.ClearTime)
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateCaCheOptions);
                return;
            }
            if (ExclusionFormat != Instance.ExclusionFormat)
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateCaCheOptions);
                return;
            }
            // ExcludeSize is a double compared exactly, so 10.0 against 10.0000001 counts as a
            // change.
            if (ExcludeSize != Instance.ExcludeSize)
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateCaCheOptions);
                return;
            }
            if (Instance.CaCheOptions != CaCheOptions)
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateCaCheOptions);
                return;
            }
        }
        /// <summary>
        /// Sends UpdateVdriveProcessStrategy only when the string differs from the current
        /// in-memory value, compared ordinally and case-sensitively.
        /// </summary>
        protected void SendDvdriveProcessStrategy(string vdriveProcessStrategy)
        {
            var Instance = WebsiteUtility.InstanceConfig;
            if (Instance.VDriveProcessStrategy != vdriveProcessStrategy)
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateVdriveProcessStrategy);
            }
        }
        /// <summary>
        /// Same pattern as SendDvdriveProcessStrategy, for the ProhibitCopy setting.
        /// </summary>
        protected void SendProhibitCopy(string prohibitCopy)
        {
            var Instance = WebsiteUtility.InstanceConfig;
            if (Instance.ProhibitCopy != prohibitCopy)
            {
                SignalrSend send = new SignalrSend();
                send.SendStrategy(SignalrSend.Strategy.UpdateProhibitCopy);
            }
        }
        /// <summary>
        /// 获取内容处理与检索设置
        /// </summary>
        /// <param name="result"></param>
        protected void GetCheOptions(Dictionary<string, object> result)
        {
            // Reads the in-memory config directly rather than re-reading stored values.
            var Instance = WebsiteUtility.InstanceConfig;
            result["ExclusionFormat"] = Instance.ExclusionFormat;
            result["ExcludeSize"] = Instance.ExcludeSize;
            result["ClearTime"] = Instance.ClearTime;
            result["CaCheOptions"] = Instance.CaCheOptions;
        }
        /// <summary>
        /// 获取配置中心的分布式策略
        /// </summary>
        /// <param name="result"></param>
        protected void GetVdriveProcessStrategy(Dictionary<string, object> result)
        {
            var Instance = WebsiteUtility.InstanceConfig;
            result["VdriveProcessStrategy"] = Instance.VDriveProcessStrategy;
        }
        /// <summary>
        /// 获取系统设置流媒体配置
        /// </summary>
        /// <param name="result"></param>
        protected void GetStreaming(Dictionary<string, object> result)
        {
            var Instance = WebsiteUtility.InstanceConfig;
            result["IsStreaming"] = Instance.IsStreaming;
            result["IsStreamingImage"] = Instance.IsStreamingImage;
            result["IsStreamingVideo"] = Instance.IsStreamingVideo;
            result["IsStreamingOther"] = Instance.IsStreamingOther;
            result["StreamingImage"] = Instance.StreamingImage;
            result["StreamingVideo"] = Instance.StreamingVideo;
            result["StreamingOther"] = Instance.StreamingOther;
        }

        /// <summary>
        /// 获取系统设置禁止复制粘贴配置
        /// </summary>
        /// <param name="result"></param>
        protected void GetProhibitCopy(Dictionary<string, object> result)
        {
            MelvoZa.Dto.Org.LoginStrategyInfo loginStrategyInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetLoginStrategy(out loginStrategyInfo);
            InstanceConfigInfo instanceConfigInfo;
            // Unlike the other getters, ProhibitCopy comes from a freshly fetched
            // InstanceConfigInfo instead of WebsiteUtility.InstanceConfig.
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfo);
            result["ProhibitCopy"] = instanceConfigInfo.ProhibitCopy;
        }

        #endregion

        #region 获取主服务器的配置信息
        /// <summary>
        /// 获取主服务器的配置信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetPrimaryServerConfig(Dictionary<string, object> result)
        {
            int id = 0;
            WebsiteUtility.Instance.DocumentManagement.GetAttachRootId(out id);

            // Every value is a string, so numbers and booleans go through ToString; a SecondPass
            // of true becomes "True".
            IDictionary<string, string> config = new Dictionary<string, string>();

            config["CacheModule"] = EDoc2CacheManager.CacheModule;
            config["AttachRootFolderId"] = id.ToString();
            config["CFGDownloadChunkSize"] = WebsiteUtility.InstanceConfig.DownloadChunkSize.ToString();
            config["CFGUploadChunkThread"] = WebsiteUtility.InstanceConfig.UploadChunkThread.ToString();
            config["CFSecondPass"] = WebsiteUtility.InstanceConfig.SecondPass.ToString();

            result["config"] = config;
        }
        /// <summary>
        /// Always reports 0; both values come from the in-memory InstanceConfiguration.
        /// </summary>
        protected void GetSystemInitStatus(Dictionary<string, object> result)
        {
            result["result"] = 0;
            result["systemInitStatus"] = WebsiteUtility.Instance.InstanceConfiguration.SystemInitStatus;
            result["jumpAddress"] = WebsiteUtility.Instance.InstanceConfiguration.DefaultRedirectUrl;
        }
        protected void SetSystemInitStatus(Dictionary<string, object> result)
        {
            // Without a token the handler reports 1 and neither the stored nor the in-memory
            // status changes.
            var token = GetTokenByCondition();
            if (token == null)
            {
                result["result"] = 1;
                return;
            }
            var systemInitStatus = (string)Context.Request.Form["systemInitStatus"];
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(token, "SystemInitStatus", systemInitStatus, true);
            // Updating the in-memory copy after persisting lets GetSystemInitStatus on this server
            // see the new value at once; if SetConfigValue throws, the in-memory status stays
            // unchanged.
            WebsiteUtility.Instance.InstanceConfiguration.SystemInitStatus = systemInitStatus;
            result["result"] = 0;
        }
        #endregion
    }
}
