using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Data;
using Microsoft.Extensions.Primitives;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.Features;
using MelvoZa.Api;
using MelvoZa.Api.Region;
using MelvoZa.Api.Conversion;
using MelvoZa.AppService;
using MelvoZa.AppService.Core;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FileAgent;
using MelvoZa.Website;
using MelvoZa.Region;
using MelvoZa.Form;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.WebControls
{
    public partial class SystemManager : RichClientControl
    {
        /// <summary>
        /// 获取EDOC2系统和当前主题文件的相关配置信息
        /// </summary>
        /// <param name="result"></param>
        public void GetPublishSystemInfoByCode(Dictionary<string, object> result)
        {
            string gbrowserPlatform = PageHelper.GetRequestValue("browserPlatform");
            int iBrowserPlatform = string.IsNullOrEmpty(gbrowserPlatform) ? -1 : Convert.ToInt32(gbrowserPlatform);
            string gCode = PageHelper.GetRequestValue("code");
            var returnObj = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(gCode))
            {
                IEDoc2FilePublish publish;
                WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(gCode, out publish);
                if (publish == null)
                {
                    result["result"] = 5;
                    result["systemInfo"] = returnObj;
                    return;
                }
            }



            returnObj["appPath"] = "/";
            returnObj["instName"] = WebsiteUtility.InstanceName;
            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            returnObj["instanceConfigInfo"] = this.GetNewInstanceConfigDict(instanceConfigInfo);
            returnObj["enableFolderMetaData"] = instanceConfigInfo != null ? instanceConfigInfo.EnableFolderMetaData : false;
            Dictionary<string, IFileType> fileTypes;
            WebsiteUtility.Instance.DocumentManagement.GetFileTypes(GetTokenByCondition(), out fileTypes);
            returnObj["fileTypes"] = fileTypes;

            returnObj["previewExtensions"] = GetPreviewExtensions(iBrowserPlatform);
            returnObj["iconTypes"] = GetIconTypes();
            returnObj["languages"] = GetLanguageList();
            returnObj["grayFileCanNotPreview"] = WebsiteUtility.InstanceConfig.GrayFileCanNotPreview;
            returnObj["licenseInfo"] = LicenseInfo;
        
            string loginPageKey = "MelvoZa.loginPageUrl";
            string loginPageValue = "/api/auth/login";
            string loginPageUrl= instanceConfigInfo?.LoginPageUrl;
            returnObj["loginPageUrl"] = loginPageUrl ?? PageHelper.GetConfigurationSettingsValue(loginPageKey, loginPageValue);

            string webApiUrl = PageHelper.GetConfigurationSettingsValue("MelvoZa.WebApiUrl", "");
            returnObj["webApiUrl"] = webApiUrl;

            string orgWebSiteUrl = PageHelper.GetConfigurationSettingsValue("MelvoZa.OrgWebSiteUrl", "");
            returnObj["orgWebSiteUrl"] = orgWebSiteUrl;

            string edoc2ApiUrl = PageHelper.GetConfigurationSettingsValue("MelvoZa.Edoc2ApiUrl", "");
            returnObj["edoc2ApiUrl"] = edoc2ApiUrl;
            string uploadUrlValue = "";
            if (RegionConfig.CurrentRegion.TSAP.EndsWith("/"))
            {
                uploadUrlValue = RegionConfig.CurrentRegion.TSAP + "document/upload";
            }
            else
            {
                uploadUrlValue = RegionConfig.CurrentRegion.TSAP + "/document/upload";
            }
            string uploadUrlKey = "MelvoZa.UploadUrl";
            
            returnObj["uploadUrl"] = PageHelper.GetConfigurationSettingsValue(uploadUrlKey, uploadUrlValue);
            returnObj["previewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PreviewUrl", "/preview.html");
            returnObj["publishPreviewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PublishPreviewUrl", "/preview.html");
            returnObj["conversionStrategy"] = null;
            returnObj["fileVerCntCpr"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPage", "1") + "||" + PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPageSize", "200");
            var conversionStrategyConfig = WebsiteUtility.Instance.ConversionManagement.ConversionStrategyConfig();
            if (conversionStrategyConfig != null)
            {
                returnObj["conversionStrategy"] = conversionStrategyConfig.StrategyRuleList;
            }
            result["systemInfo"] = returnObj;

        }

        /// <summary>
        /// 系统设置首页－加载数据
        /// </summary>
        /// <param name="result"></param>
        public void GetSystemManageInfo(Dictionary<string, object> result)
        {
            string token = GetTokenByCondition();
           
            InstanceConfigInfo instanceConfigInfo = WebsiteUtility.InstanceConfig;
            var systemManagement = new SystemManagementService();
            result["appPath"] = "/";
            result["instName"] = WebsiteUtility.InstanceName;
            result["instanceConfigInfo"] = systemManagement.GetInstanceConfigDict(token, instanceConfigInfo);
            result["enableFolderMetaData"] = instanceConfigInfo != null && instanceConfigInfo.EnableFolderMetaData;
            Dictionary<string, IFileType> fileTypes;
            WebsiteUtility.Instance.DocumentManagement.GetFileTypes(token, out fileTypes);
            result["fileTypes"] = fileTypes;

            result["previewExtensions"] = systemManagement.GetPreviewExtensions(-1);
            result["iconTypes"] = systemManagement.GetIconTypes();
            result["languages"] = systemManagement.GetLanguageList(token);
            result["sysTemplate"] = systemManagement.GetSysAllTemplate(token);
            result["mailTitle"] = systemManagement.GetSysAllMailTitle(token);

            result["grayFileCanNotPreview"] = instanceConfigInfo.GrayFileCanNotPreview;
            result["licenseInfo"] = WebsiteUtility.Instance.SystemManagement.GetLicenseInfo();

            string loginPageKey = "MelvoZa.loginPageUrl";
            string loginPageValue = "/api/auth/login";
            string loginPageUrl = instanceConfigInfo?.LoginPageUrl;
            result["loginPageUrl"] = loginPageUrl ?? PageHelper.GetConfigurationSettingsValue(loginPageKey, loginPageValue);

            string webApiUrl = PageHelper.GetConfigurationSettingsValue("MelvoZa.WebApiUrl", "");
            result["webApiUrl"] = webApiUrl;

            string orgWebSiteUrl = PageHelper.GetConfigurationSettingsValue("MelvoZa.OrgWebSiteUrl", "");
            result["orgWebSiteUrl"] = orgWebSiteUrl;

            string edoc2ApiUrl = PageHelper.GetConfigurationSettingsValue("MelvoZa.Edoc2ApiUrl", "");
            result["edoc2ApiUrl"] = edoc2ApiUrl;
            string uploadUrlKey = "MelvoZa.UploadUrl"; //保留获取配置文件的地址。
            string uploadUrlValue = "/document/upload";
            result["uploadUrl"] = PageHelper.GetConfigurationSettingsValue(uploadUrlKey, uploadUrlValue);
            result["previewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PreviewUrl", "/preview.html");
            result["publishPreviewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PublishPreviewUrl", "/preview.html");
            result["conversionStrategy"] = null;
            result["fileVerCntCpr"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPage", "1") + "||" + PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPageSize", "200");
            var conversionStrategyConfig = WebsiteUtility.Instance.ConversionManagement.ConversionStrategyConfig();
            if (conversionStrategyConfig != null)
            {
                result["conversionStrategy"] = conversionStrategyConfig.StrategyRuleList;
            }
        }

        /// <summary>
        /// 设置实例配置
        /// </summary>
        /// <param name="result"></param>
        public void SetInstanceConfig(Dictionary<string, object> result)
        {
            InstanceConfigInfo instanceConfigInfoBeforeUpdate;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfoBeforeUpdate);
          
            var defaultPublishDay = Convert.ToInt32(Context.Request.Form["defaultPublishDay"]);
            var enableFolderMetaData = Convert.ToBoolean(Context.Request.Form["enableFolderMetaData"]);
            var publishExternalAddress = Context.Request.Form["publishExternalAddress"];
            var loginPageUrl = Context.Request.Form["loginPageUrl"];
            var defaultRedirectUrl = Context.Request.Form["defaultRedirectUrl"];
            var messageServerAddress = Context.Request.Form["messageServerAddress"];
            var defaultTab = Context.Request.Form["defaultTab"];
            bool isOnlineTraces = PageHelper.GetFormValue<bool>("cbIsOnlineTraces", false);
            bool isShowOfficeTools = PageHelper.GetFormValue<bool>("cbIsShowOfficeTools", false);
            bool newWindowForFullScreen = PageHelper.GetFormValue<bool>("newWindowForFullScreen", false);
            bool prohibitEmailFileAttachment = PageHelper.GetFormValue<bool>("prohibitEmailFileAttachment", false);
            bool isEnablePublicDown = PageHelper.GetFormValue<bool>("isEnablePublicDown", true);
            bool isEnablePublicEdit = PageHelper.GetFormValue<bool>("isEnablePublicEdit", true);
            var grayFileCanNotPreview = Convert.ToBoolean(Context.Request.Form["grayFileCanNotPreview"]);
            var isEnableFilePower = Convert.ToBoolean(Context.Request.Form["isEnableFilePower"]);
            var iCSApiAddress = Context.Request.Form["ICSApiAddress"];
            var chunked = Convert.ToBoolean(Context.Request.Form["chunked"]);
            var headLengthStr = Context.Request.Form["chunkSize"];
            long headLength = 0;
            double.TryParse(headLengthStr, out var headLengthDbl);
            headLength = (long)headLengthDbl;
            bool nearbyUpload = PageHelper.GetFormValue("nearbyUpload", false);
            var secondPass = PageHelper.GetFormValue("secondPass", true); //文件上传时是否秒传
            var downloadChunkSize = Convert.ToInt64(Context.Request.Form["downloadChunkSize"]);
            var uploadChunkThread = PageHelper.GetFormValue("uploadChunkThread", 0);
            long topPersonalMaxFolderSize = Convert.ToInt64(PageHelper.GetFormValue("docFuncPersonalDefaultSize", 0)) * 1024 * 1024 * 1024;
            long teamContentLibDefaultSize = long.Parse(Context.Request.Form["TeamContentLibDefaultSize"]) * 1024 * 1024 * 1024;
            var fileTagsLimit = Convert.ToInt32(Context.Request.Form["fileTagsLimit"]);
            var publishViewInforBar = PageHelper.GetFormValue("publishViewInforBar", false); //公开件预览时显示信息栏
            var language = Context.Request.Form["language"];
            var directoryTreePageSize = Convert.ToInt32(Context.Request.Form["directoryTreePageSize"]);
            var ocrType = Convert.ToInt32(Context.Request.Form["ocrType"]);
            var sendMailServerType = Convert.ToInt32(Context.Request.Form["sendMailServerType"]);
            var smtpEmail = Context.Request.Form["smtpEmail"];
            string smtpPassword = Context.Request.Form["smtpPassword"];
            smtpPassword = smtpPassword.Replace("******", instanceConfigInfoBeforeUpdate.SmtpPassword);
            var smtpUserName = Context.Request.Form["smtpUserName"];
            var smtpServer = Context.Request.Form["smtpServer"];
            var smtpPort = Convert.ToInt32(Context.Request.Form["smtpPort"]);
            var smtpUseSSL = Convert.ToBoolean(Context.Request.Form["smtpUseSSL"]);
            var smtpUseAuthentication = Convert.ToBoolean(Context.Request.Form["smtpUseAuthentication"]);
            var wokflowType = Context.Request.Form["wokflowType"];
            var wfShowSameIncident = Context.Request.Form["wfShowSameIncident"];
            var wfUltDomainName = Context.Request.Form["wfUltDomainName"];
            var contentSafeEngine = Context.Request.Form["contentSafeEngine"];
            var enabledPrintScreen = Context.Request.Form["enabledPrintScreen"];
            int searchType = PageHelper.GetFormValue("searchType", 0);
            bool searchNoPermItem = Convert.ToBoolean(Context.Request.Form["searchNoPermItem"]);
            bool searchNoRemarkInfo = Convert.ToBoolean(Context.Request.Form["searchNoRemarkInfo"]);
            //是否允许邀请外部人员加入团队
            bool allowInviteExternalUserstoJoinTeam = PageHelper.GetFormValue("allowInviteExternalUserstoJoinTeam", false);
            var openTheThirdPartyProcess = Convert.ToBoolean(Context.Request.Form["openTheThirdPartyProcess"]);
            int searchPageSize;
            if (!int.TryParse(Context.Request.Form["searchPageSize"], out searchPageSize))
            {
                searchPageSize = 10;
            }

            var searchTrsHostName = Context.Request.Form["searchTrsHostName"];
            var searchTrsHostPort = Context.Request.Form["searchTrsHostPort"];
            var searchTrsUserName = Context.Request.Form["searchTrsUserName"];
            string searchTrsUserPassword = Context.Request.Form["searchTrsUserPassword"];
            searchTrsUserPassword = searchTrsUserPassword.Replace("******", instanceConfigInfoBeforeUpdate.SearchTrsUserPassword);
            int fileVersionChooseToggle = PageHelper.GetFormValue("fileVersionChooseToggle", 1);
            //默认批量下载上限值  
            var batchDownLoadMaxFileSize = Context.Request.Form["batchDownLoadMaxFileSize"];
            var batchDownLoadMaxFileCount = Context.Request.Form["batchDownLoadMaxFileCount"];
            //用户组操作管制设置
            var workflowGroupingManagement = Context.Request.Form["workflowGroupingManagement"]; 
            int iBatchDownLoadMaxFileSize = 0;
            int iBatchDownLoadMaxFileCount = 0;
            try
            {
                iBatchDownLoadMaxFileSize = (int)Convert.ToDouble(batchDownLoadMaxFileSize);
                iBatchDownLoadMaxFileCount = (int)Convert.ToDouble(batchDownLoadMaxFileCount);
            }
            catch (Exception e)
            {
                result["result"] = 7;
                result["errorMsg"] = "batchDownLoadMaxFileSize or batchDownLoadMaxFileCount格式错误";
                return;
            }
            int memberOptionMode = Convert.ToInt32(Context.Request.Form["MemberOptionMode"].ToString());
            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            instanceConfigInfo.DefaultPublishDay = defaultPublishDay;
            instanceConfigInfo.EnableFolderMetaData = enableFolderMetaData;
            instanceConfigInfo.PublishExternalAddress = publishExternalAddress;
            instanceConfigInfo.LoginPageUrl = loginPageUrl;
            instanceConfigInfo.DefaultRedirectUrl = defaultRedirectUrl;
            instanceConfigInfo.ICSApiAddress = iCSApiAddress;
            instanceConfigInfo.MessageServerAddress = messageServerAddress;
            instanceConfigInfo.DefaultTab = defaultTab;
            instanceConfigInfo.OcrType = ocrType;
            instanceConfigInfo.FileVersionChooseToggle = fileVersionChooseToggle;
            instanceConfigInfo.IsOnlineTraces = isOnlineTraces;
            instanceConfigInfo.IsShowOfficeTools = isShowOfficeTools;
            instanceConfigInfo.NewWindowForFullScreen = newWindowForFullScreen;
            instanceConfigInfo.ProhibitEmailFileAttachment = prohibitEmailFileAttachment;
            instanceConfigInfo.IsEnablePublicDown = isEnablePublicDown;
            instanceConfigInfo.IsEnablePublicEdit = isEnablePublicEdit;
            instanceConfigInfo.GrayFileCanNotPreview = grayFileCanNotPreview;
            instanceConfigInfo.TopPersonalMaxFolderSize = topPersonalMaxFolderSize;
            instanceConfigInfo.FileTagsLimit = fileTagsLimit;
            instanceConfigInfo.TeamContentLibDefaultSize = teamContentLibDefaultSize;
            instanceConfigInfo.Language = language;
            instanceConfigInfo.DirectoryTreePageSize = directoryTreePageSize;
            instanceConfigInfo.SendMailServerType = sendMailServerType;
            instanceConfigInfo.Chunked = chunked;
            instanceConfigInfo.ChunkSize = headLength;
            instanceConfigInfo.NearbyUpload = nearbyUpload;
            instanceConfigInfo.SecondPass = secondPass;
            instanceConfigInfo.UploadChunkThread = uploadChunkThread;
            instanceConfigInfo.DownloadChunkSize = downloadChunkSize;
            instanceConfigInfo.SmtpEmail = smtpEmail;
            instanceConfigInfo.SmtpPassword = smtpPassword;
            instanceConfigInfo.SmtpUserName = smtpUserName;
            instanceConfigInfo.SmtpServer = smtpServer;
            instanceConfigInfo.SmtpPort = smtpPort;
            instanceConfigInfo.SmtpUseSSL = smtpUseSSL;
            instanceConfigInfo.SmtpUseAuthentication = smtpUseAuthentication;
            instanceConfigInfo.WokflowType = wokflowType;
            instanceConfigInfo.WfShowSameIncident = wfShowSameIncident;
            instanceConfigInfo.WfUltDomainName = wfUltDomainName;
            instanceConfigInfo.ContentSafeEngine = contentSafeEngine;
            instanceConfigInfo.EnabledPrintScreen = enabledPrintScreen;
            instanceConfigInfo.AllowInviteExternalUserstoJoinTeam = allowInviteExternalUserstoJoinTeam;
            instanceConfigInfo.SearchType = searchType;
            instanceConfigInfo.SearchNonePermItem = searchNoPermItem;
            instanceConfigInfo.SearchNoRemarkInfo = searchNoRemarkInfo;
            instanceConfigInfo.SearchPageSize = searchPageSize;
            instanceConfigInfo.SearchTrsHostName = searchTrsHostName;
            instanceConfigInfo.SearchTrsHostPort = searchTrsHostPort;
            instanceConfigInfo.SearchTrsUserName = searchTrsUserName;
            instanceConfigInfo.SearchTrsUserPassword = searchTrsUserPassword;
            instanceConfigInfo.PublishViewInforBar = publishViewInforBar;
            instanceConfigInfo.BatchDownLoadMaxFileSize = iBatchDownLoadMaxFileSize;
            instanceConfigInfo.BatchDownLoadMaxFileCount = iBatchDownLoadMaxFileCount;
            instanceConfigInfo.OpenTheThirdPartyProcess = openTheThirdPartyProcess;
            instanceConfigInfo.WorkflowGroupingManagement = workflowGroupingManagement;
            instanceConfigInfo.MemberOptionMode = memberOptionMode;
            WebsiteUtility.Instance.DocumentManagement.UpdateTeamFolderMaxSizeExceptSet(this.GetTokenByCondition(), instanceConfigInfo.TeamContentLibDefaultSize);

            WebsiteUtility.Instance.DocumentManagement.UpdatePersonFolderMaxSizeExceptSet(this.GetTokenByCondition(), instanceConfigInfo.TopPersonalMaxFolderSize);
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;

            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);

            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<InstanceConfigInfo>(GetTokenByCondition(), "instanceConfigInfo", instanceConfigInfoBefore, instanceConfigInfo, "基本设置保存成功");
            result["result"] = switchValue;
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
        }

        /// <summary>
        /// 涉密版设置保存
        /// </summary>
        /// <param name="result"></param>
        public void SetSecretVso(Dictionary<string, object> result)
        {
            var secretEdition = Convert.ToBoolean(Context.Request.Form["SecretEdition"]);
            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            instanceConfigInfo.SecretEdition = secretEdition;
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;
            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<InstanceConfigInfo>(GetTokenByCondition(), "instanceConfigInfo", instanceConfigInfoBefore, instanceConfigInfo, "涉密版设置保存成功");
            result["result"] = switchValue;
        }
        /// <summary>
        /// 实例ConfigInfo数据增加
        /// </summary>
        /// <param name="result"></param>
        public void SetInstanceConfiger(Dictionary<string, object> result)
        {
            var virtualDiskValue = Convert.ToBoolean(Context.Request.Form["VDrive"]);
            var mobileterminal = Convert.ToBoolean( Context.Request.Form["mobileterminal"]);
            var clients = Convert.ToBoolean(Context.Request.Form["Client"]);
            var ipad = Convert.ToBoolean(Context.Request.Form["Ipad"]);
            var outlook= Convert.ToBoolean(Context.Request.Form["Outlook"]);
            var mac= Convert.ToBoolean(Context.Request.Form["Mac"]);
            var vdrive_Mac= Convert.ToBoolean(Context.Request.Form["VDriveMac"]);
            
            
            var instanceConfigInfo =WebsiteUtility.InstanceConfig;
            instanceConfigInfo.VDrive  = virtualDiskValue;
            instanceConfigInfo.mobileterminal = mobileterminal;
            instanceConfigInfo.Client = clients;
            instanceConfigInfo.Ipad = ipad;
            instanceConfigInfo.VDriveMac = vdrive_Mac;
            instanceConfigInfo.Outlook = outlook;
            instanceConfigInfo.Mac = mac ;
           
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;
            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<InstanceConfigInfo>(GetTokenByCondition(), "instanceConfigInfo", instanceConfigInfoBefore, instanceConfigInfo, "基本设置保存成功");
            result["result"] = switchValue;
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
        }
        /// <summary>
        /// 客户端增强功能配置设置保存
        /// </summary>
        /// <param name="result"></param>
        public void SetClientInstanceConfiger(Dictionary<string, object> result)
        {
            var cfgName =  Context.Request.Form["CfgName"];
            var cfgValue  =  Context.Request.Form["CfgValue"];
            var switchValue = WebsiteUtility.Instance.SystemManagement.SetConfigValue(GetTokenByCondition(), cfgName, cfgValue, true);
            result["result"] = switchValue;
        }
        /// <summary>
        /// 升级提醒功能保存设置
        /// </summary>
        /// <param name="result"></param>
        public void SetUpgradeRminderInstanceConfiger(Dictionary<string, object> result)
        {
            var cfgName = Context.Request.Form["CfgName"];
            var cfgValue = Context.Request.Form["CfgValue"];
            var switchValue = WebsiteUtility.Instance.SystemManagement.SetUpdateConfigValue(GetTokenByCondition(), cfgName, cfgValue, true);
            result["result"] = switchValue;
        }
        /// <summary>
        /// 实例后台-全局设置：虚拟磁盘策略调整
        /// </summary>
        /// <param name="result"></param>
        public void virtualDiskSettings(Dictionary<string, object> result)
        {

            InstanceConfigInfo instanceConfigInfoBeforeUpdate;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfoBeforeUpdate);

            //客户端增强功能滞留时间清除
            int clearTime = Convert.ToInt32(Context.Request.Form["ClearTime"]);
            bool caCheOptions = Convert.ToBoolean(Context.Request.Form["CaCheOptions"]);
            string exclusionFormat = Context.Request.Form["ExclusionFormat"].ToString();
            double excludeSize = Convert.ToDouble(Context.Request.Form["ExcludeSize"].ToString() == "" ? "0" : Context.Request.Form["ExcludeSize"].ToString());

            string vdriveProcessStrategy = Context.Request.Form["vdriveProcessStrategy"];

            var automaticLock = Convert.ToInt32(Context.Request.Form["automaticLock"]);//文档自动上锁
            string vDAutomaticLock = Context.Request.Form["VDAutomaticLock"].ToString();
            string localEditFileType = Context.Request.Form["LocalEditFileType"].ToString();
            int vDDiskType = PageHelper.GetFormValue("VDDiskType", 1);

            bool AutoLock = Convert.ToBoolean(Context.Request.Form["autoLock"].ToString());

            //直连对象存储库
            bool directConnectionObjectStorage = PageHelper.GetFormValue<bool>("directConnectionObjectStorage", false);//直连对象存储库

            //客户端增强功能-动态转码开关
            bool isStreaming = Convert.ToBoolean(Context.Request.Form["IsStreaming"].ToString());
            bool isStreamingImage = Convert.ToBoolean(Context.Request.Form["IsStreamingImage"].ToString());  //图片
            bool isStreamingVideo = Convert.ToBoolean(Context.Request.Form["IsStreamingVideo"].ToString()); //视频
            bool isStreamingOther = Convert.ToBoolean(Context.Request.Form["IsStreamingOther"].ToString()); //其他
            string streamingImage = Context.Request.Form["StreamingImage"].ToString(); //图片 
            string streamingVideo = Context.Request.Form["StreamingVideo"].ToString();
            string streamingOther = Context.Request.Form["StreamingOther"].ToString();
            SendStreaming(isStreaming, isStreamingImage, isStreamingVideo, isStreamingOther, streamingImage, streamingVideo, streamingOther);
            SendaCheOptions(caCheOptions, clearTime, exclusionFormat, excludeSize);//发送客户端清理周期数据给客户端推送

            //调用客户端的接口（客户端路径）
            SendDvdriveProcessStrategy(vdriveProcessStrategy);
            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            instanceConfigInfo.ClearTime = clearTime;
            instanceConfigInfo.CaCheOptions = caCheOptions;
            instanceConfigInfo.ExclusionFormat = exclusionFormat;
            instanceConfigInfo.ExcludeSize = excludeSize;
            instanceConfigInfo.VDriveProcessStrategy = vdriveProcessStrategy;
            instanceConfigInfo.AutomaticLock = automaticLock;
            instanceConfigInfo.VDriveDiskType = vDDiskType;
            instanceConfigInfo.DirectConnectionObjectStorage = directConnectionObjectStorage;
            instanceConfigInfo.VDAutomaticLock = vDAutomaticLock;
            instanceConfigInfo.LocalEditFileType = localEditFileType; //可本地编辑文件类型允许客户端增强功能本地编辑的文件类型
            instanceConfigInfo.autoLock = AutoLock;
            instanceConfigInfo.IsStreaming = isStreaming;//动态转码开关(图片或者视频或者其他显示 or)

            if (!isStreaming)
            {
                instanceConfigInfo.IsStreamingImage = false;
                instanceConfigInfo.IsStreamingVideo = false;
                instanceConfigInfo.IsStreamingOther = false;

            }
            else
            {
                instanceConfigInfo.IsStreamingImage = isStreamingImage;
                instanceConfigInfo.IsStreamingVideo = isStreamingVideo;
                instanceConfigInfo.IsStreamingOther = isStreamingOther;
            }
            instanceConfigInfo.StreamingImage = streamingImage; //动态转码开关
            instanceConfigInfo.StreamingVideo = streamingVideo;
            instanceConfigInfo.StreamingOther = streamingOther;
            int encryptPolicy = instanceConfigInfo.EncryptPolicy;

            instanceConfigInfo.EncryptPolicy = encryptPolicy;
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;
            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<InstanceConfigInfo>(GetTokenByCondition(), "instanceConfigInfo", instanceConfigInfoBefore, instanceConfigInfo, "基本设置保存成功");
            result["result"] = switchValue;
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
        }

        public void virtualDiskSet(Dictionary<string, object> result)
        {
            InstanceConfigInfo instanceConfigInfoBeforeUpdate;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfoBeforeUpdate);
            UserInfo orgBasicInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(WebsiteUtility.CurrentUserToken, out orgBasicInfo, false);
            string prohibitCopy = Context.Request.Form["prohibitCopy"].ToString();
            string escAutoLoginPwd = Context.Request.Form["escAutoLoginPwd"].ToString();
            bool enableEscAutoLogin = Convert.ToBoolean(Context.Request.Form["enableEscAutoLogin"].ToString());
            string cacheDefaultPath = Context.Request.Form["CacheDefaultPath"].ToString();
            bool cachePathChange = Convert.ToBoolean(Context.Request.Form["CachePathChange"].ToString());
            bool isSynChro = Convert.ToBoolean(Context.Request.Form["IsSynChro"].ToString());//客户端同步开关
            bool cacheMaxDisk = Convert.ToBoolean(Context.Request.Form["CacheMaxDisk"].ToString());
            bool isHashCheck = Convert.ToBoolean(Context.Request.Form["IsHashCheck"].ToString());
            bool isRevitPlugIn = Convert.ToBoolean(Context.Request.Form["IsRevitPlugIn"].ToString());
            bool isIncrement = Convert.ToBoolean(Context.Request.Form["IsIncrement"].ToString());
            string incrementStr = isIncrement ? Context.Request.Form["IncrementStr"].ToString() : "";
            if (enableEscAutoLogin)
            {
                if (escAutoLoginPwd != "" && escAutoLoginPwd != null && escAutoLoginPwd != "******")
                {
                    escAutoLoginPwd = EncodeBase64(escAutoLoginPwd);
                }
            }
            else
            {
                escAutoLoginPwd = "";
            }
            int fileModifyTimeFrom = PageHelper.GetFormValue("fileModifiedFrom", 0);
            LoginStrategyInfo loginStrategy;
            WebsiteUtility.Instance.OrgnizationManagement.GetLoginStrategy(out loginStrategy);
            loginStrategy.EscAutoLoginPwd = escAutoLoginPwd == "******" ? loginStrategy.EscAutoLoginPwd : escAutoLoginPwd;
            loginStrategy.EnableEscAutoLogin = enableEscAutoLogin;
            SendProhibitCopy(prohibitCopy);
            //调用客户端的接口（客户端路径）

            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            WebsiteUtility.Instance.OrgnizationManagement.SetLoginStrategy(orgBasicInfo.ID, loginStrategy);
            instanceConfigInfo.ProhibitCopy = prohibitCopy;
            instanceConfigInfo.CacheDefaultPath = cacheDefaultPath;
            instanceConfigInfo.CachePathChange = cachePathChange;
            instanceConfigInfo.CacheMaxDisk = cacheMaxDisk;
            instanceConfigInfo.FileModifyTimeFrom = fileModifyTimeFrom;
            instanceConfigInfo.IsSynChro = isSynChro;
            instanceConfigInfo.IsHashCheck = isHashCheck;
            instanceConfigInfo.IsRevitPlugIn = isRevitPlugIn;
            instanceConfigInfo.IsIncrement = isIncrement;
            instanceConfigInfo.IncrementStr = incrementStr;
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;

            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);
            result["result"] = switchValue;
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
        }


        /// <summary>
        /// 获取实例后台-全局设置：虚拟磁盘策略调整
        /// </summary>
        /// <param name="result"></param>
        public void GetVirtualDiskSet(Dictionary<string, object> result)
        {

            LoginStrategyInfo loginStrategy;
            WebsiteUtility.Instance.OrgnizationManagement.GetLoginStrategy(out loginStrategy);
            InstanceConfigInfo instanceConfigInfo;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfo);
            if (loginStrategy.EnableEscAutoLogin)
            {
                if (loginStrategy.EscAutoLoginPwd != "" && loginStrategy.EscAutoLoginPwd != null)
                {
                    loginStrategy.EscAutoLoginPwd = Base64Decode(loginStrategy.EscAutoLoginPwd);

                }
            }
      
            result["CachePathChange"]=  instanceConfigInfo.CachePathChange;
            result["CacheDefaultPath"] =   instanceConfigInfo.CacheDefaultPath;
            result["ProhibitCopy"] = instanceConfigInfo.ProhibitCopy;
            result["escAutoLoginPwd"] = string.IsNullOrEmpty(loginStrategy.EscAutoLoginPwd) ? "" : "******";
            result["enableEscAutoLogin"] = loginStrategy.EnableEscAutoLogin;
            result["result"] = 0;     
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
            result["FileModifyTimeFrom"] = instanceConfigInfo.FileModifyTimeFrom;
            result["IsSynChro"] = instanceConfigInfo.IsSynChro;
            result["CacheMaxDisk"] = instanceConfigInfo.CacheMaxDisk;
            result["IsHashCheck"] = instanceConfigInfo.IsHashCheck;
            result["IsEditChek"] = instanceConfigInfo.IsEditChek;            
            result["IsRevitPlugIn"] = instanceConfigInfo.IsRevitPlugIn;
            result["IsIncrement"] = instanceConfigInfo.IsIncrement;
            result["IncrementStr"] = instanceConfigInfo.IncrementStr;
        }
        public string EncodeBase64(string source)
        {
            return Convert.ToBase64String(Encoding.GetEncoding("utf-8").GetBytes(source));
        }

        /// <summary>
        /// 解码
        /// </summary>
        /// <param name="Message"></param>
        /// <returns></returns>
        public string Base64Decode(string Message)
        {
            byte[] bytes = Convert.FromBase64String(Message);
            return Encoding.GetEncoding("utf-8").GetString(bytes);
        }
        /// <summary>
        /// 实例ConfigInfo数据更新设置(安全设置)
        /// </summary>
        /// <param name="result"></param>
        public void UpdateSecuritySetting(Dictionary<string, object> result)
        {
            InstanceConfigInfo instanceConfigInfoBeforeUpdate;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfoBeforeUpdate);

            var delFileDefaultSaveTime = PageHelper.GetFormValue("delFileDefaultSaveTime", 0);
            var enableRecycleDelFile = Convert.ToBoolean(Context.Request.Form["enableRecycleDelFile"]);
            var recycleDelFileDefaultSaveTime = PageHelper.GetFormValue("recycleDelFileDefaultSaveTime", 0);
            var enableClamAV = Convert.ToBoolean(Context.Request.Form["enableClamAV"]);
            var enableSensitiveWordFilter = Convert.ToBoolean(Context.Request.Form["enableSensitiveWordFilter"]);
            var prohibitUserPurgeFile = Convert.ToBoolean(Context.Request.Form["prohibitUserPurgeFile"]);
            var dataFerry = Convert.ToBoolean(Context.Request.Form["DataFerry"]);
            var internetProtocollimit = Convert.ToBoolean(Context.Request.Form["InternetProtocollimit"]);
            var encrypted = PageHelper.GetFormValue("encrypted", "");
            var encryptedUri = PageHelper.GetFormValue("EncryptedUri", "");
            var encryptpolicy = PageHelper.GetFormValue("encryptpolicy", "0");
            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            instanceConfigInfo.DelFileDefaultSaveTime = delFileDefaultSaveTime;
            instanceConfigInfo.EnableRecycleDelFile = enableRecycleDelFile;
            instanceConfigInfo.RecycleDelFileDefaultSaveTime = recycleDelFileDefaultSaveTime;
            instanceConfigInfo.EnableClamAV = enableClamAV;
            instanceConfigInfo.EnableSensitiveWordFilter = enableSensitiveWordFilter;
            instanceConfigInfo.ProhibitUserPurgeFile = prohibitUserPurgeFile;
            instanceConfigInfo.DataFerry = dataFerry;
            instanceConfigInfo.InternetProtocollimit = internetProtocollimit;
            instanceConfigInfo.Encrypted = encrypted;
            instanceConfigInfo.EncryptedUri = encryptedUri;
            int encryptPolicy = 0;
            int.TryParse(encryptpolicy, out encryptPolicy);
            instanceConfigInfo.EncryptPolicy = encryptPolicy;
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;
           
            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<InstanceConfigInfo>(GetTokenByCondition(), "instanceConfigInfo", instanceConfigInfoBefore, instanceConfigInfo, "基本设置保存成功");
            result["result"] = switchValue;
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
            //如果是开启
            if (encryptpolicy == "1")
            {
                //允许启动数据需要从redis中读取写入数据库
                RegionApi.InitDecrytRedisThread();
            }
        }
        /// <summary>
        /// 邮件发送通道切换
        /// </summary>
        /// <param name="result"></param>
        public void UpdateInstanceConfiger(Dictionary<string, object> result)
        {
            InstanceConfigInfo instanceConfigInfoBeforeUpdate;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out instanceConfigInfoBeforeUpdate);


            var sendMailServerType = Convert.ToInt32(Context.Request.Form["sendMailServerType"]);
            var smtpEmail = Context.Request.Form["smtpEmail"];
            string smtpPassword = Context.Request.Form["smtpPassword"];
            smtpPassword = smtpPassword.Replace("******", instanceConfigInfoBeforeUpdate.SmtpPassword);
            var smtpUserName = Context.Request.Form["smtpUserName"];
            var smtpServer = Context.Request.Form["smtpServer"];
            var smtpPort = Convert.ToInt32(Context.Request.Form["smtpPort"]);
            var smtpUseSSL = Convert.ToBoolean(Context.Request.Form["smtpUseSSL"]);
            var smtpUseAuthentication = Convert.ToBoolean(Context.Request.Form["smtpUseAuthentication"]);
            var instanceConfigInfo = WebsiteUtility.InstanceConfig;
            instanceConfigInfo.SendMailServerType = sendMailServerType;
            instanceConfigInfo.SmtpEmail = smtpEmail;
            instanceConfigInfo.SmtpPassword = smtpPassword;
            instanceConfigInfo.SmtpUserName = smtpUserName;
            instanceConfigInfo.SmtpServer = smtpServer;
            instanceConfigInfo.SmtpPort = smtpPort;
            instanceConfigInfo.SmtpUseSSL = smtpUseSSL;
            instanceConfigInfo.SmtpUseAuthentication = smtpUseAuthentication;
            InstanceConfigInfo instanceConfigInfoBefore = WebsiteUtility.InstanceConfig;

            var switchValue = WebsiteUtility.Instance.SystemManagement.SetInstanceConfig(GetTokenByCondition(), instanceConfigInfo);
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<InstanceConfigInfo>(GetTokenByCondition(), "instanceConfigInfo", instanceConfigInfoBefore, instanceConfigInfo, "基本设置保存成功");
            var mailSendWay = PageHelper.GetFormValue("mailSendWay", 0);
            WebsiteUtility.Instance.SystemManagement.SetConfigValue(GetTokenByCondition(), "mailSendWay", mailSendWay.ToString(), true);
            result["result"] = switchValue;
            result["PublishExternalAddress"] = instanceConfigInfo.PublishExternalAddress;
        }

        /// <summary>
        /// 获取登录页面地址
        /// </summary>
        /// <param name="result"></param>
        public void GetLoginPageUrl(Dictionary<string, object> result)
        {
            result["result"] = WebsiteUtility.InstanceConfig.LoginPageUrl;
        }

    }

}
