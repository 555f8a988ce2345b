using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api;
using MelvoZa.Api.Conversion;
using MelvoZa.Dto;
using MelvoZa.Document;
using MelvoZa;
using MelvoZa.AppService;
using MelvoZa.FileAgent;
using MelvoZa.Data.DataEntities;
namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 系统管理
    /// </summary>
    public partial class SystemManager : RichClientControl
    {
        /// <summary>
        /// 将严定义的配置对象转成Json安全的字典对象
        /// </summary>

        protected Dictionary<string, object> GetInstanceConfigDict(InstanceConfigInfo config)
        {
            var result = new Dictionary<string, object>();
            result["timeZone"] = config.TimeZone;
            result["language"] = config.Language;

            result["defaultUserPassword"] = "******";
            result["dateFormat"] = config.DateFormat;

            result["showFolderTree"] = config.ShowFolderTree;
            result["timeFormat"] = config.TimeFormat;
            result["smtpEmail"] = config.SmtpEmail;
            result["smtpPassword"] = string.IsNullOrEmpty(config.SmtpPassword) ? "" : "******";
            result["smtpUserName"] = config.SmtpUserName;
            result["smtpServer"] = config.SmtpServer;
            result["smtpPort"] = config.SmtpPort;
            result["smtpUseSSL"] = config.SmtpUseSSL;
            result["smtpUseAuthentication"] = config.SmtpUseAuthentication;
            result["docViewMode"] = config.DocViewMode;
            result["docListPageSize"] = config.DocListPageSize;
            result["docSummaryPageSize"] = config.DocSummaryPageSize;
            result["docIconPageSize"] = config.DocIconPageSize;
            result["searchPageSize"] = config.SearchPageSize;
            result["defaultPublishDay"] = config.DefaultPublishDay;
            result["docFuncPersonalDefaultSize"] = config.TopPersonalMaxFolderSize;
            result["TeamContentLibDefaultSize"] = config.TeamContentLibDefaultSize;
            result["listNoPermItem"] = config.ListNonePermItem;
            result["searchNoPermItem"] = config.SearchNonePermItem;
            result["loginValidateType"] = config.LoginValidateType;
            result["loginADValidateAddress"] = config.LoginADValidateAddress;
            result["enableFolderMetaData"] = config.EnableFolderMetaData;
            result["conversationTimeOut"] = config.SessionTimeOut;
            result["publishExternalAddress"] = config.PublishExternalAddress;
            result["loginPageUrl"] = config.LoginPageUrl;
            result["defaultRedirectUrl"] = config.DefaultRedirectUrl;
            result["messageServerAddress"] = config.MessageServerAddress;
            result["directoryTreePageSize"] = config.DirectoryTreePageSize;
            result["departmentSortOrder"] = config.DepartmentSortOrder;
            result["departmentSortDesc"] = config.DepartmentSortDesc;
            result["reloginStrategy"] = config.ReloginStrategy;
            result["vdriverVersion"] = config.VdiverVersion;
            result["archiveDbServerName"] = config.ArchiveDbServerName;
            result["archiveDbName"] = config.ArchiveDbName;
            result["archiveDbUser"] = config.ArchiveDbUser;
            result["archiveDbPwd"] = "******";
            result["LoginADValidateAuto"] = config.LoginADValidateAuto;
            result["LoginADDomainName"] = config.LoginADDomainName;
            result["wokflowType"] = config.WokflowType;
            result["wfUltDomainName"] = config.WfUltDomainName;
            result["wfShowSameIncident"] = config.WfShowSameIncident;
            result["defaultTab"] = config.DefaultTab;
            result["enableMultiTargetUpload"] = config.EnableMultiTargetUpload;
            result["secEncryptNewAutoCAD"] = config.SecEncryptNewAutoCAD;
            result["secEncryptAllLocalAutoCAD"] = config.SecEncryptAllLocalAutoCAD;
            result["isAllowAnonymityComment"] = config.IsAllowAnonymityComment;
            result["enabledPrinterModels"] = config.EnabledPrinterModels;
            result["enabledPrintScreen"] = config.EnabledPrintScreen;
            result["grayFileCanNotPreview"] = config.GrayFileCanNotPreview;
            result["loginValidateImage"] = config.LoginValidateImage;
            result["prohibitUserPurgeFile"] = config.ProhibitUserPurgeFile;
            result["SecretEdition"] = config.SecretEdition;
            result["DataFerry"] = config.DataFerry;
            if (LicenseInfo.IsModuleEnable("FEX"))
            {
                result["FexFerry"] = true;
            }
            result["contentSafeEngine"] = config.ContentSafeEngine;
            result["enableCoverVersion"] = config.EnableCoverVersion;
            result["loginEnableIpFilter"] = config.LoginEnableIPFilter;
            result["loginEanbleIpRange"] = config.LoginEnableIPRange;
            result["loginProhibitedRange"] = config.LoginProhibitedIPRange;

            result["sendMailServerType"] = config.SendMailServerType;
            result["enabledDownloadDesc"] = config.EnabledDownloadDesc;
            result["vprinterFldId"] = config.VprinterFldId;
            result["faxReceiveFolderId"] = config.FaxReceiveFolderId;
            result["faxExts"] = config.FaxExts;
            result["faxMetaAttrCustomerName"] = config.FaxMetaAttrCustomerName;
            result["searchType"] = config.SearchType;
            result["ocrType"] = config.OcrType;
            result["NewWindowForFullScreen"] = config.NewWindowForFullScreen;
            result["enablePermSecLevel"] = config.EnablePermSecLevel;

            result["SearchTrsHostName"] = config.SearchTrsHostName;
            result["SearchTrsHostPort"] = config.SearchTrsHostPort;
            result["SearchTrsUserName"] = config.SearchTrsUserName;
            result["SearchTrsUserPassword"] = "******";
            result["prohibitEmailFileAttachment"] = config.ProhibitEmailFileAttachment;
            result["loginLDAPType"] = config.LoginLDAPServerType;

            result["delFileDefaultSaveTime"] = config.DelFileDefaultSaveTime;
            result["enableRecycleDelFile"] = config.EnableRecycleDelFile;
            result["recycleDelFileDefaultSaveTime"] = config.RecycleDelFileDefaultSaveTime;

            result["vdriveProcessStrategy"] = config.VDriveProcessStrategy;
            result["IsOnlineTraces"] = config.IsOnlineTraces;
            result["IsShowOfficeTools"] = config.IsShowOfficeTools;

            result["searchNoRemarkInfo"] = config.SearchNoRemarkInfo;
            result["searchTradChinese"] = config.SearchTradChinese;
            result["searchDefaultPageSize"] = config.SearchDefaultPageSize;
            result["searchThumbnailPageSize"] = config.SearchThumbnailPageSize;
            result["searchViewMode"] = config.SearchViewMode;

            result["fileVersionChooseToggle"] = config.FileVersionChooseToggle;
            result["fileTagsLimit"] = config.FileTagsLimit;
            result["userTagsLimit"] = config.UserTagsLimit;
            result["publishViewInforBar"] = config.PublishViewInforBar;


            result["allowInviteExternalUserstoJoinTeam"] = config.AllowInviteExternalUserstoJoinTeam;
            result["batchDownloadMaxFileCount"] = config.BatchDownLoadMaxFileCount;
            result["batchDownloadMaxFileSize"] = config.BatchDownLoadMaxFileSize;

            result["openTheThirdPartyProcess"] = config.OpenTheThirdPartyProcess;
            result["ICSApiAddress"] = config.ICSApiAddress;
            result["WorkflowGroupingManagement"] = config.WorkflowGroupingManagement;
            result["InternetProtocollimit"] = config.InternetProtocollimit;

            result["VDAutomaticLock"] = config.VDAutomaticLock;
            result["autoLock"] = config.autoLock;
            result["LocalEditFileType"] = config.LocalEditFileType;

            result["VDrive"] = config.VDrive;
            result["Client"] = config.Client;
            result["mobileterminal"] = config.mobileterminal;
            result["Mac"] = config.Mac;
            result["Ipad"] = config.Ipad;
            result["VDriveMac"] = config.VDriveMac;
            result["Outlook"] = config.Outlook;
            result["upgradeReminder"] = config.upgradeReminder;

            result["isEnableChunked"] = config.Chunked;
            result["ChunkSize"] = config.ChunkSize;

            result["positionLevelorg_config"] = config.PositionLevelorgConfig;
            result["positionLevel"] = config.PositionLevel;

            result["passwordExpiredNotifySubject"] = config.PasswordExpiredNotifySubject;
            result["passwordExpiredNotifyContent"] = config.PasswordExpiredNotifyContent;
            result["PasswordStrategy"] = config.PasswordStrategy;
            result["LoginStrategy"] = config.LoginStrategy;
            result["encrypted"] = config.Encrypted;
            result["EncryptedUri"] = config.EncryptedUri;
            result["encryptpolicy"] = config.EncryptPolicy;
            result["AutomaticLock"] = config.AutomaticLock;
            result["enableClamAV"] = config.EnableClamAV;
            result["enableSensitiveWordFilter"] = config.EnableSensitiveWordFilter;
            result["Integratedkey"] = config.Integratedkey;
            result["ExclusionFormat"] = config.ExclusionFormat;
            result["ExcludeSize"] = config.ExcludeSize;

            result["VDDiskType"] = config.VDriveDiskType;
            result["DirectConnectionObjectStorage"] = config.DirectConnectionObjectStorage;
            result["UploadChunkThread"] = config.UploadChunkThread;
            result["NearbyUpload"] = config.NearbyUpload;
            result["SecondPass"] = config.SecondPass;
            result["DownloadChunkSize"] = config.DownloadChunkSize;

            result["ClearTime"] = config.ClearTime;
            result["CaCheOptions"] = config.CaCheOptions;
            result["ProhibitCopy"] = config.ProhibitCopy;
            result["CacheDefaultPath"] = config.CacheDefaultPath;
            result["CachePathChange"] = config.CachePathChange;
            result["CacheMaxDisk"] = config.CacheMaxDisk;

            result["IsSynChro"] = config.IsSynChro;
            result["IsHashCheck"] = config.IsHashCheck;
            result["IsEditChek"] = config.IsEditChek;
            result["IsRevitPlugIn"] = config.IsRevitPlugIn;
            result["IsIncrement"] = config.IsIncrement;
            result["IncrementStr"] = config.IncrementStr;
            result["smsAccessKeyId"] = config.SmsAccessKeyId;
            result["securityLoginStrategy"]=   config.SecurityLoginStrategy;
            result["smsAccessKeySecret"] = string.IsNullOrEmpty(config.SmsAccessKeySecret) ? "" : "******";
            result["smsTemplateCode"] = config.SmsTemplateCode;
            result["smsSignName"]= config.SmsSignName;
            result["isEnablePublicDown"]= config.IsEnablePublicDown;
            result["isEnablePublicEdit"] = config.IsEnablePublicEdit;
            Dto.Org.LoginStrategyInfo loginStrategyInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetLoginStrategy(out loginStrategyInfo);
            if (loginStrategyInfo.EnableEscAutoLogin && loginStrategyInfo.EscAutoLoginPwd != "" &&
                loginStrategyInfo.EscAutoLoginPwd != null)
            {
                loginStrategyInfo.EscAutoLoginPwd =
                    CoreUtility.Base64Decode(loginStrategyInfo.EscAutoLoginPwd);
            }

            var cacheLocalDisk = false;
            var cacheUsb = false;
            var prohibitCopy = config.ProhibitCopy.Split(":");
            if (bool.Parse(prohibitCopy[0]))
            {
                cacheLocalDisk = true;
            }

            if (bool.Parse(prohibitCopy[1]))
            {
                cacheUsb = true;
            }

            result["Localdisk"] = cacheLocalDisk;
            result["USBStick"] = cacheUsb;
            result["escAutoLoginPwd"] = string.IsNullOrEmpty(loginStrategyInfo.EscAutoLoginPwd) ? "" : "******";
            result["enableEscAutoLogin"] = loginStrategyInfo.EnableEscAutoLogin;
            //动态口令认证 ldap认证才允许修改密码
            if (loginStrategyInfo.AuthenticationWay == Dto.Org.AuthenticationWay.DynamicPassword ||
                loginStrategyInfo.AuthenticationWay == Dto.Org.AuthenticationWay.LDAP)
            {
                result["enableEditPwd"] = true;
                result["enableEditUserInfo"] = true;
            }
            else
            {
                result["enableEditPwd"] = loginStrategyInfo.EnableEditPwd;
                result["enableEditUserInfo"] = loginStrategyInfo.EnableEditUserInfo;
            }
            
            //预览页面版式 1: 单页显示 2: 连续单页 3: 双页展示 4: 连续双页 5: 分栏显示
            result["PreviewPageDisplayControl"] = PageHelper.GetStringValue(Environment.GetEnvironmentVariable("PreviewPageDisplayControl"), 0); //默认为单页显示
            //加密打包
            result["EnableGMP"] = config.EnableGMP;

            //预览页面功能按钮菜单格式设置
            var previewSettings = WebsiteUtility.Instance.ConversionManagement.GetPreviewSetting();
            var tempSetting = previewSettings?.Find(a => a.SettingKey == "menudisplaynum");
            result["PreviewMenuNum"] = tempSetting != null ? tempSetting.SettingValue : 3;

            result["PreviewBtnSetting"] = previewSettings?.FindAll(a => a.SettingType == 1);
            result["IsStreaming"] = config.IsStreaming;
            result["IsStreamingImage"] = config.IsStreamingImage;
            result["IsStreamingVideo"] = config.IsStreamingVideo;
            result["IsStreamingOther"] = config.IsStreamingOther;
            result["StreamingImage"] = config.StreamingImage;
            result["StreamingVideo"] = config.StreamingVideo;
            result["StreamingOther"] = config.StreamingOther;
            result["MemberOptionMode"] = config.MemberOptionMode;
            return result;
        }

        /// <summary>
        /// 将严定义的配置对象转成Json安全的字典对象
        /// </summary>
        protected Dictionary<string, object> GetNewInstanceConfigDict(InstanceConfigInfo config)
        {
            var result = new Dictionary<string, object>();
            result["timeZone"] = config.TimeZone;
            result["language"] = config.Language;

            result["defaultUserPassword"] = "******";
            result["dateFormat"] = config.DateFormat;

            result["showFolderTree"] = config.ShowFolderTree;
            result["timeFormat"] = config.TimeFormat;
            result["docViewMode"] = config.DocViewMode;
            result["docListPageSize"] = config.DocListPageSize;
            result["docSummaryPageSize"] = config.DocSummaryPageSize;
            result["docIconPageSize"] = config.DocIconPageSize;
            result["searchPageSize"] = config.SearchPageSize;
            result["defaultPublishDay"] = config.DefaultPublishDay;
            result["docFuncPersonalDefaultSize"] = config.TopPersonalMaxFolderSize;
            result["TeamContentLibDefaultSize"] = config.TeamContentLibDefaultSize;
            result["listNoPermItem"] = config.ListNonePermItem;
            result["searchNoPermItem"] = config.SearchNonePermItem;
            result["loginValidateType"] = config.LoginValidateType;
            result["loginADValidateAddress"] = config.LoginADValidateAddress;
            result["enableFolderMetaData"] = config.EnableFolderMetaData;
            result["conversationTimeOut"] = config.SessionTimeOut;
            result["publishExternalAddress"] = config.PublishExternalAddress;
            result["loginPageUrl"] = config.LoginPageUrl;
            result["defaultRedirectUrl"] = config.DefaultRedirectUrl;
            result["messageServerAddress"] = config.MessageServerAddress;
            result["directoryTreePageSize"] = config.DirectoryTreePageSize;
            result["departmentSortOrder"] = config.DepartmentSortOrder;
            result["departmentSortDesc"] = config.DepartmentSortDesc;
            result["reloginStrategy"] = config.ReloginStrategy;
            result["vdriverVersion"] = config.VdiverVersion;
            result["LoginADValidateAuto"] = config.LoginADValidateAuto;
            result["LoginADDomainName"] = config.LoginADDomainName;
            result["wokflowType"] = config.WokflowType;
            result["wfUltDomainName"] = config.WfUltDomainName;
            result["wfShowSameIncident"] = config.WfShowSameIncident;
            result["defaultTab"] = config.DefaultTab;
            result["enableMultiTargetUpload"] = config.EnableMultiTargetUpload;
            result["secEncryptNewAutoCAD"] = config.SecEncryptNewAutoCAD;
            result["secEncryptAllLocalAutoCAD"] = config.SecEncryptAllLocalAutoCAD;
            result["isAllowAnonymityComment"] = config.IsAllowAnonymityComment;
            result["enabledPrinterModels"] = config.EnabledPrinterModels;
            result["enabledPrintScreen"] = config.EnabledPrintScreen;
            result["grayFileCanNotPreview"] = config.GrayFileCanNotPreview;
            result["loginValidateImage"] = config.LoginValidateImage;
            result["prohibitUserPurgeFile"] = config.ProhibitUserPurgeFile;
            result["SecretEdition"] = config.SecretEdition;
            result["DataFerry"] = config.DataFerry;
            if (LicenseInfo.IsModuleEnable("FEX"))
            {
                result["FexFerry"] = true;
            }
            result["contentSafeEngine"] = config.ContentSafeEngine;
            result["enableCoverVersion"] = config.EnableCoverVersion;
            result["loginEnableIpFilter"] = config.LoginEnableIPFilter;
            result["loginEanbleIpRange"] = config.LoginEnableIPRange;
            result["loginProhibitedRange"] = config.LoginProhibitedIPRange;

            result["sendMailServerType"] = config.SendMailServerType;
            result["enabledDownloadDesc"] = config.EnabledDownloadDesc;
            result["vprinterFldId"] = config.VprinterFldId;
            result["faxReceiveFolderId"] = config.FaxReceiveFolderId;
            result["faxExts"] = config.FaxExts;
            result["faxMetaAttrCustomerName"] = config.FaxMetaAttrCustomerName;
            result["searchType"] = config.SearchType;
            result["ocrType"] = config.OcrType;
            result["NewWindowForFullScreen"] = config.NewWindowForFullScreen;
            result["enablePermSecLevel"] = config.EnablePermSecLevel;
            result["prohibitEmailFileAttachment"] = config.ProhibitEmailFileAttachment;
            result["loginLDAPType"] = config.LoginLDAPServerType;

            result["delFileDefaultSaveTime"] = config.DelFileDefaultSaveTime;
            result["enableRecycleDelFile"] = config.EnableRecycleDelFile;
            result["recycleDelFileDefaultSaveTime"] = config.RecycleDelFileDefaultSaveTime;

            result["vdriveProcessStrategy"] = config.VDriveProcessStrategy;
            result["IsOnlineTraces"] = config.IsOnlineTraces;
            result["IsShowOfficeTools"] = config.IsShowOfficeTools;

            result["searchNoRemarkInfo"] = config.SearchNoRemarkInfo;
            result["searchTradChinese"] = config.SearchTradChinese;
            result["searchDefaultPageSize"] = config.SearchDefaultPageSize;
            result["searchThumbnailPageSize"] = config.SearchThumbnailPageSize;
            result["searchViewMode"] = config.SearchViewMode;

            result["fileVersionChooseToggle"] = config.FileVersionChooseToggle;
            result["fileTagsLimit"] = config.FileTagsLimit;
            result["userTagsLimit"] = config.UserTagsLimit;
            result["publishViewInforBar"] = config.PublishViewInforBar;

            result["allowInviteExternalUserstoJoinTeam"] = config.AllowInviteExternalUserstoJoinTeam;
            result["batchDownloadMaxFileCount"] = config.BatchDownLoadMaxFileCount;
            result["batchDownloadMaxFileSize"] = config.BatchDownLoadMaxFileSize;

            result["openTheThirdPartyProcess"] = config.OpenTheThirdPartyProcess;
            result["ICSApiAddress"] = config.ICSApiAddress;
            result["WorkflowGroupingManagement"] = config.WorkflowGroupingManagement;
            result["InternetProtocollimit"] = config.InternetProtocollimit;

            result["VDAutomaticLock"] = config.VDAutomaticLock;
            result["autoLock"] = config.autoLock;
            result["LocalEditFileType"] = config.LocalEditFileType;

            result["VDrive"] = config.VDrive;
            result["Client"] = config.Client;
            result["mobileterminal"] = config.mobileterminal;
            result["Mac"] = config.Mac;
            result["Ipad"] = config.Ipad;
            result["VDriveMac"] = config.VDriveMac;
            result["Outlook"] = config.Outlook;
            result["upgradeReminder"] = config.upgradeReminder;

            result["isEnableChunked"] = config.Chunked;
            result["ChunkSize"] = config.ChunkSize;

            result["positionLevelorg_config"] = config.PositionLevelorgConfig;
            result["positionLevel"] = config.PositionLevel;

            result["passwordExpiredNotifySubject"] = config.PasswordExpiredNotifySubject;
            result["passwordExpiredNotifyContent"] = config.PasswordExpiredNotifyContent;
            result["PasswordStrategy"] = config.PasswordStrategy;
            result["LoginStrategy"] = config.LoginStrategy;
            result["encrypted"] = config.Encrypted;
            result["EncryptedUri"] = config.EncryptedUri;
            result["encryptpolicy"] = config.EncryptPolicy;
            result["AutomaticLock"] = config.AutomaticLock;
            result["enableClamAV"] = config.EnableClamAV;
            result["enableSensitiveWordFilter"] = config.EnableSensitiveWordFilter;
            result["ExclusionFormat"] = config.ExclusionFormat;
            result["ExcludeSize"] = config.ExcludeSize;

            result["VDDiskType"] = config.VDriveDiskType;
            result["DirectConnectionObjectStorage"] = config.DirectConnectionObjectStorage;
            result["UploadChunkThread"] = config.UploadChunkThread;
            result["NearbyUpload"] = config.NearbyUpload;
            result["SecondPass"] = config.SecondPass;
            result["DownloadChunkSize"] = config.DownloadChunkSize;

            result["ClearTime"] = config.ClearTime;
            result["CaCheOptions"] = config.CaCheOptions;
            result["ProhibitCopy"] = config.ProhibitCopy;
            result["CacheDefaultPath"] = config.CacheDefaultPath;
            result["CachePathChange"] = config.CachePathChange;
            result["CacheMaxDisk"] = config.CacheMaxDisk;

            result["IsSynChro"] = config.IsSynChro;
            result["IsHashCheck"] = config.IsHashCheck;
            result["IsEditChek"] = config.IsEditChek;
            result["IsRevitPlugIn"] = config.IsRevitPlugIn;
            result["IsIncrement"] = config.IsIncrement;
            result["IncrementStr"] = config.IncrementStr;

            result["isEnablePublicDown"] = config.IsEnablePublicDown;
            result["isEnablePublicEdit"] = config.IsEnablePublicEdit;
            Dto.Org.LoginStrategyInfo loginStrategyInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetLoginStrategy(out loginStrategyInfo);
            if (loginStrategyInfo.EnableEscAutoLogin && loginStrategyInfo.EscAutoLoginPwd != "" &&
                loginStrategyInfo.EscAutoLoginPwd != null)
            {
                loginStrategyInfo.EscAutoLoginPwd =
                    CoreUtility.Base64Decode(loginStrategyInfo.EscAutoLoginPwd);
            }

            var cacheLocalDisk = false;
            var cacheUsb = false;
            var prohibitCopy = config.ProhibitCopy.Split(":");
            if (bool.Parse(prohibitCopy[0]))
            {
                cacheLocalDisk = true;
            }

            if (bool.Parse(prohibitCopy[1]))
            {
                cacheUsb = true;
            }

            result["Localdisk"] = cacheLocalDisk;
            result["USBStick"] = cacheUsb;
            result["escAutoLoginPwd"] = string.IsNullOrEmpty(loginStrategyInfo.EscAutoLoginPwd) ? "" : "******";
            result["enableEscAutoLogin"] = loginStrategyInfo.EnableEscAutoLogin;
            //动态口令认证 ldap 认证也允许修改密码信息
            if (loginStrategyInfo.AuthenticationWay == Dto.Org.AuthenticationWay.DynamicPassword ||
                loginStrategyInfo.AuthenticationWay == Dto.Org.AuthenticationWay.LDAP)
            {
                result["enableEditPwd"] = true;
                result["enableEditUserInfo"] = true;
            }
            else
            {
                result["enableEditPwd"] = loginStrategyInfo.EnableEditPwd;
                result["enableEditUserInfo"] = loginStrategyInfo.EnableEditUserInfo;
            }

            //预览页面版式 1: 单页显示 2: 连续单页 3: 双页展示 4: 连续双页 5: 分栏显示
            result["PreviewPageDisplayControl"] =
                PageHelper.GetStringValue(Environment.GetEnvironmentVariable("PreviewPageDisplayControl"),
                    0); //默认为单页显示
            //加密打包
            result["EnableGMP"] = config.EnableGMP;

            //预览页面功能按钮菜单格式设置
            var previewSettings = WebsiteUtility.Instance.ConversionManagement.GetPreviewSetting();
            var tempSetting = previewSettings?.Find(a => a.SettingKey == "menudisplaynum");
            result["PreviewMenuNum"] = tempSetting != null ? tempSetting.SettingValue : 3;

            result["PreviewBtnSetting"] = previewSettings?.FindAll(a => a.SettingType == 1);
            result["IsStreaming"] = config.IsStreaming;

            result["IsStreamingImage"] = config.IsStreamingImage;
            result["IsStreamingVideo"] = config.IsStreamingVideo;
            result["IsStreamingOther"] = config.IsStreamingOther;
            result["StreamingImage"] = config.StreamingImage;
            result["StreamingVideo"] = config.StreamingVideo;
            result["StreamingOther"] = config.StreamingOther;

            result["MemberOptionMode"] = config.MemberOptionMode;
            return result;
        }

        /// <summary>
        /// 获取客户端配置
        /// </summary>
        protected Dictionary<string, object> GetClientInstanceConfigDict(InstanceConfigInfo config)
        {
            var result = new Dictionary<string, object>();

            if (LicenseInfo.IsModuleEnable("ClientVDriver"))
            {
                result["VDrive"] = config.VDrive;
                result["VDriveMac"] = config.VDriveMac;
            }

            if (LicenseInfo.IsModuleEnable("CloudAttachment"))
            {
                result["Outlook"] = config.Outlook;
            }

            result["Client"] = config.Client;
            result["mobileterminal"] = config.mobileterminal;
            result["Mac"] = config.Mac;
            result["Ipad"] = config.Ipad;
            result["LinuxRpm"] = config.LinuxRpm;
            result["LinuxDeb"] = config.LinuxDeb;
            return result;
        }

        /// <summary>
        /// 获取系统配置信息
        /// </summary>
        protected void GetInstanceConfig(Dictionary<string, object> result)
        {
            var config = WebsiteUtility.InstanceConfig;
            if (config != null)
            {
              var conf= WebsiteUtility.Instance.EDoc2Managers.EDoc2InstanceConfigurationManager.GetdmsInstanceCfgDataEntities().FirstOrDefault(x => x.CfgName == "EncryptPolicy");
                config.EncryptPolicy = Convert.ToInt32(conf.CfgValue);
                result["config"] = GetInstanceConfigDict(config);
                result["result"] = 0;
                return;
            }
            result["result"] = 1;
        }

        /// <summary>
        /// 获取客户端系统配置信息
        /// </summary>
        protected void GetClientInstanceConfig(Dictionary<string, object> result)
        {
            var config = WebsiteUtility.InstanceConfig;
            if (config != null)
            {
                result["config"] = GetClientInstanceConfigDict(config);
                result["result"] = 0;
                return;
            }
            result["result"] = 1;
            return;
        }

        /// <summary>
        /// 获取指定的系统配置值
        /// </summary>
        private void GetInstanceConfigValue(Dictionary<string, object> result)
        {
            var cfgName = (string)Context.Request.Form["cfgName"];

            var value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue(cfgName, string.Empty);
            result["value"] = value;
            result["result"] = 0;
        }

        /// <summary>
        /// 设置归档配置
        /// </summary>
        protected void SetInstanceArchiveConfig(Dictionary<string, object> result)
        {
            InstanceConfigInfo config;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out config);


            string serverName = (string)Context.Request.Form["serverName"];
            string dbName = (string)Context.Request.Form["dbName"];
            string dbUser = (string)Context.Request.Form["dbUser"];
            string dbPwd = (string)Context.Request.Form["dbPwd"];

            if (serverName == config.ArchiveDbServerName && dbUser == config.ArchiveDbUser)
            {
                dbPwd = dbPwd.Replace("******", config.ArchiveDbPwd);
            }

            var ret = WebsiteUtility.Instance.SystemManagement.SetInstanceArchiveConfig(GetTokenByCondition(),
                serverName, dbName, dbUser, dbPwd);
            result["result"] = ret;
        }

        /// <summary>
        /// 获取所有的文件类型
        /// </summary>
        protected List<IFileType> GetFileTypes()
        {

            Dictionary<string, IFileType> cfg;
            WebsiteUtility.Instance.DocumentManagement.GetFileTypes(string.Empty, out cfg);

            var ret = new List<IFileType>();
            foreach (var key in cfg.Keys)
            {
                ret.Add(cfg[key]);
            }
            return ret;
        }

        /// <summary>
        /// 获得所有的图标类型
        /// </summary>
        protected List<IIconType> GetIconTypes()
        {
            List<IIconType> list;
            WebsiteUtility.Instance.DocumentManagement.GetIconTypes(string.Empty, out list);

            return list;
        }

        /// <summary>
        /// 获取可以预览的扩展名
        /// </summary>
        /// <param name="browserPlatform">BrowerPlatform.Classic传统客户端，BrowserPlatform.HTML5HTML5客户端</param>
        protected string GetPreviewExtensions(int browserPlatform)
        {
            string[] ext = new string[0];
            WebsiteUtility.Instance.DocumentManagement.GetPreviewExtensions(browserPlatform, ref ext);
            return string.Join(",", ext);
        }

        /// <summary>
        /// 获得语言列表
        /// </summary>
        /// <returns></returns>
        protected List<ILanguageInfo> GetLanguageList()
        {
            List<ILanguageInfo> languages;
            WebsiteUtility.Instance.SystemManagement.GetLanguageList(GetTokenByCondition(), out languages);
            return languages;
        }
    }
}
