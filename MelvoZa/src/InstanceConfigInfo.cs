namespace MelvoZa
{
    /// <summary>
    /// The instance's settings as the website reads them: each property is the stored setting of that name
    /// (names compared without regard to case); a setting never stored keeps the value given here.
    /// </summary>
    public class InstanceConfigInfo
    {
        public string TimeZone { get; set; }

        /// <summary>
        /// The password a user made by an administrator starts with; none takes the password strategy's default.
        /// </summary>
        public string DefaultUserPassword { get; set; }

        public string Language { get; set; }

        public string DateFormat { get; set; }

        public bool ShowFolderTree { get; set; }

        public string TimeFormat { get; set; }

        public string SmtpEmail { get; set; }

        public string SmtpPassword { get; set; }

        public string SmtpUserName { get; set; }

        public string SmtpServer { get; set; }

        public int SmtpPort { get; set; }

        /// <summary>
        /// Whether expired publications are cleared, after how many days past their end, every week (0), month (1), quarter (2) or year (3).
        /// </summary>
        public bool ClearPublishEnable { get; set; }

        public int ClearPublishExpireDay { get; set; }

        public int ClearPublishCycle { get; set; }

        public bool SmtpUseSSL { get; set; }

        public bool SmtpUseAuthentication { get; set; }

        public int DocViewMode { get; set; }

        public int DocListPageSize { get; set; }

        public int DocSummaryPageSize { get; set; }

        public int DocIconPageSize { get; set; }

        public int SearchPageSize { get; set; }

        public int DefaultPublishDay { get; set; }

        public long TopPersonalMaxFolderSize { get; set; }

        public long TeamContentLibDefaultSize { get; set; }

        public bool ListNonePermItem { get; set; }

        public bool SearchNonePermItem { get; set; }

        public int LoginValidateType { get; set; }

        public string LoginADValidateAddress { get; set; }

        public bool EnableFolderMetaData { get; set; }

        public int SessionTimeOut { get; set; }

        public string PublishExternalAddress { get; set; } = "http://localhost/";

        public string LoginPageUrl { get; set; }

        public string DefaultRedirectUrl { get; set; } = "/index.html";

        public string SystemInitStatus { get; set; }

        public string MessageServerAddress { get; set; }

        public int DirectoryTreePageSize { get; set; }

        /// <summary>
        /// Whether the personal folder tree shows its folders with the permission worked out for the user (else with every permission, -1).
        /// </summary>
        public bool EnablePersonalSecStrategy { get; set; }

        public string DepartmentSortOrder { get; set; }

        public bool DepartmentSortDesc { get; set; }

        public int ReloginStrategy { get; set; }

        public string VdiverVersion { get; set; }

        public string ArchiveDbServerName { get; set; }

        public string ArchiveDbName { get; set; }

        public string ArchiveDbUser { get; set; }

        public bool LoginADValidateAuto { get; set; }

        public string LoginADDomainName { get; set; }

        public string WokflowType { get; set; }

        public string WfUltDomainName { get; set; }

        public string WfShowSameIncident { get; set; }

        public string DefaultTab { get; set; }

        public bool EnableMultiTargetUpload { get; set; }

        public bool SecEncryptNewAutoCAD { get; set; }

        public bool SecEncryptAllLocalAutoCAD { get; set; }

        public bool IsAllowAnonymityComment { get; set; }

        public string EnabledPrinterModels { get; set; }

        public string EnabledPrintScreen { get; set; }

        public bool GrayFileCanNotPreview { get; set; }

        public bool LoginValidateImage { get; set; }

        public bool ProhibitUserPurgeFile { get; set; }

        public bool SecretEdition { get; set; }

        public bool DataFerry { get; set; }

        public string ContentSafeEngine { get; set; }

        public bool EnableCoverVersion { get; set; }

        public bool LoginEnableIPFilter { get; set; }

        public string LoginEnableIPRange { get; set; }

        public string LoginProhibitedIPRange { get; set; }

        public int SendMailServerType { get; set; }

        public bool EnabledDownloadDesc { get; set; }

        public int VprinterFldId { get; set; }

        public int FaxReceiveFolderId { get; set; }

        public string FaxExts { get; set; }

        public string FaxMetaAttrCustomerName { get; set; }

        public int SearchType { get; set; }

        public int OcrType { get; set; }

        public bool NewWindowForFullScreen { get; set; }

        public bool EnablePermSecLevel { get; set; }

        public string SearchTrsHostName { get; set; }

        public string SearchTrsHostPort { get; set; }

        public string SearchTrsUserName { get; set; }

        public string SearchTrsUserPassword { get; set; }

        public bool ProhibitEmailFileAttachment { get; set; }

        public int LoginLDAPServerType { get; set; }

        public int DelFileDefaultSaveTime { get; set; }

        public bool EnableRecycleDelFile { get; set; }

        public int RecycleDelFileDefaultSaveTime { get; set; }

        public string VDriveProcessStrategy { get; set; }

        public bool IsOnlineTraces { get; set; }

        public bool IsShowOfficeTools { get; set; }

        public bool SearchNoRemarkInfo { get; set; }

        public bool SearchTradChinese { get; set; }

        public int SearchDefaultPageSize { get; set; }

        public int SearchThumbnailPageSize { get; set; }

        public int SearchViewMode { get; set; }

        public int FileVersionChooseToggle { get; set; }

        public int FileTagsLimit { get; set; }

        public int UserTagsLimit { get; set; }

        public bool PublishViewInforBar { get; set; }

        public bool AllowInviteExternalUserstoJoinTeam { get; set; }

        public int BatchDownLoadMaxFileCount { get; set; }

        public int BatchDownLoadMaxFileSize { get; set; }

        public bool OpenTheThirdPartyProcess { get; set; }

        public string ICSApiAddress { get; set; }

        public string WorkflowGroupingManagement { get; set; }

        public bool InternetProtocollimit { get; set; }

        public string VDAutomaticLock { get; set; }

        public bool autoLock { get; set; }

        public string LocalEditFileType { get; set; }

        public bool VDrive { get; set; }

        public bool Client { get; set; }

        public bool mobileterminal { get; set; }

        public bool Mac { get; set; }

        public bool Ipad { get; set; }

        public bool VDriveMac { get; set; }

        public bool Outlook { get; set; }

        public bool upgradeReminder { get; set; }

        public bool Chunked { get; set; }

        public long ChunkSize { get; set; }

        public string PositionLevelorgConfig { get; set; }

        public string PositionLevel { get; set; }

        public string PasswordExpiredNotifySubject { get; set; }

        public string PasswordExpiredNotifyContent { get; set; }

        public string PasswordStrategy { get; set; }

        public string LoginStrategy { get; set; }

        public string Encrypted { get; set; }

        public string EncryptedUri { get; set; }

        public int EncryptPolicy { get; set; }

        public int AutomaticLock { get; set; }

        public bool EnableClamAV { get; set; }

        /// <summary>
        /// The security scan engines' access: whether scanning is on, the engines, and the addresses and accounts
        /// (comma lists) they may call from.
        /// </summary>
        public bool EnableSecurityScan { get; set; }

        /// <summary>
        /// The engines (a field, so that the settings, stored by property, leave it out).
        /// </summary>
        public System.Collections.Generic.List<SecurityScanEngine> SecurityScanEngineList = new System.Collections.Generic.List<SecurityScanEngine>();

        public string SecurityScanIPWhiteList { get; set; }

        public string SecurityScanAccounts { get; set; }

        /// <summary>
        /// The backup engine's access: whether backup is on, and the addresses (a comma list) it may call from.
        /// </summary>
        public bool FuseBackupEnable { get; set; }

        public string FuseBackupIPWhitelist { get; set; }

        public bool EnableSensitiveWordFilter { get; set; }

        public string Integratedkey { get; set; }

        public string ExclusionFormat { get; set; }

        public double ExcludeSize { get; set; }

        public int VDriveDiskType { get; set; }

        public bool DirectConnectionObjectStorage { get; set; }

        public int UploadChunkThread { get; set; }

        public bool NearbyUpload { get; set; }

        public bool SecondPass { get; set; }

        public long DownloadChunkSize { get; set; }

        public int ClearTime { get; set; }

        public bool CaCheOptions { get; set; }

        public string ProhibitCopy { get; set; } = "false:false";

        public string CacheDefaultPath { get; set; }

        public bool CachePathChange { get; set; }

        public bool CacheMaxDisk { get; set; }

        public bool IsSynChro { get; set; }

        public bool IsHashCheck { get; set; }

        public bool IsEditChek { get; set; }

        public bool IsRevitPlugIn { get; set; }

        public bool IsIncrement { get; set; }

        public int FileModifyTimeFrom { get; set; }

        public string IncrementStr { get; set; }

        public string SmsAccessKeyId { get; set; }

        public string SecurityLoginStrategy { get; set; }

        public string SmsAccessKeySecret { get; set; }

        public string SmsTemplateCode { get; set; }

        public string SmsSignName { get; set; }

        public bool IsEnablePublicDown { get; set; }

        public bool IsEnablePublicEdit { get; set; }

        public bool EnableGMP { get; set; }

        public bool IsStreaming { get; set; }

        public bool IsStreamingImage { get; set; }

        public bool IsStreamingVideo { get; set; }

        public bool IsStreamingOther { get; set; }

        public string StreamingImage { get; set; }

        public string StreamingVideo { get; set; }

        public string StreamingOther { get; set; }

        public int MemberOptionMode { get; set; }

        public bool LinuxRpm { get; set; }

        public bool LinuxDeb { get; set; }

        public bool InWriterWindows { get; set; }

        public string ArchiveDbPwd { get; set; }
    }
}
