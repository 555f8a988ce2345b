using MelvoZa.Data;
using MelvoZa.Dto;
using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The instance the application runs: it creates each management once and hands itself to them.
    /// </summary>
    public partial class EDoc2Instance : IEDoc2Instance
    {
        public EDoc2Instance(string name)
        {
            Name = name;
            DataProviderManager = new DataProviderManager();
            EDoc2Managers = new EDoc2Managers(this);
            PermModule = new PermCtrl.PermModule(this);
            AccessControlModule = Create<AccessControlModule>();
            ConversionManagement = Create<ConversionManagement>();
            DocumentManagement = Create<DocumentManagement>();
            EDoc2FileManagement = Create<EDoc2FileManagement>();
            EDoc2FolderManagement = Create<EDoc2FolderManagement>();
            EDoc2FileVerManagement = Create<EDoc2FileVerManagement>();
            EncryptionManagement = Create<EncryptionManagement>();
            FDFSManagement = Create<FDFSManagement>();
            LogManagement = Create<LogManagement>();
            MessageManagement = Create<MessageManagement>();
            MetaDataManagement = Create<MetaDataManagement>();
            SearchManagement = Create<SearchManagement>();
            SensitiveWordFilterManagement = Create<SensitiveWordFilterManagement>();
            OrgnizationManagement = Create<OrgnizationManagement>();
            RegionManagement = Create<RegionManagement>();
            RegionStorageManagement = Create<RegionStorageManagement>();
            RegionSyncManagement = Create<RegionSyncManagement>();
            RegionIpSegmentManagement = Create<RegionIpSegmentManagement>();
            RegionSyncConfigManagement = Create<RegionSyncConfigManagement>();
            ClientSyncManagement = Create<ClientSyncManagement>();
            ImportSyncManagement = Create<ImportSyncManagement>();
            RuleStorageManagement = Create<RuleStorageManagement>();
            RuleManagement = Create<RuleManagement>();
            ShareManagement = Create<ShareManagement>();
            AnnotationManagement = Create<AnnotationManagement>();
            SharedStorageProvider = Create<SharedStorageProvider>();
            StorageManagement = Create<StorageManagement>();
            SystemManagement = Create<SystemManagement>();
            TeamManagement = Create<TeamManagement>();
            WatermarkManagement = Create<WatermarkManagement>();
            MailManagement = Create<MailManagement>();
            CronTaskManagement = Create<CronTaskManagement>();
            SchedulerManagement = Create<SchedulerManagement>();
            FileIsolatedManagement = Create<FileIsolatedManagement>();
            SafetyScanManagement = Create<SafetyScanManagement>();
            FileDecryptManagement = Create<FileDecryptManagement>();
        }

        public string Name { get; private set; }

        public DataProviderManager DataProviderManager { get; private set; }

        public EDoc2Managers EDoc2Managers { get; private set; }

        public InstanceConfigInfo InstanceConfiguration
        {
            get { return EDoc2Managers.EDoc2InstanceConfigurationManager.GetInstanceConfiguration(); }
        }

        /// <summary>
        /// No licence key is made for this installation, so no licence is verified: no module is enabled.
        /// </summary>
        public LicenseInfo License
        {
            get { return new LicenseInfo { InstanceName = Name, VerifiedOk = false, ProductSeries = string.Empty, ProductType = string.Empty, EnabledModules = string.Empty }; }
        }

        public string ProductVersion
        {
            get { return typeof(EDoc2Instance).Assembly.GetName().Version.ToString(); }
        }

        public int TopPublicFolderId
        {
            get { return MelvoZa.Services.DocumentManagement.TopPublicFolderId; }
        }

        public int TopTeamFolderId
        {
            get { return MelvoZa.Services.DocumentManagement.TopTeamFolderId; }
        }

        public int TopPersonalFolderId
        {
            get { return MelvoZa.Services.DocumentManagement.TopPersonalFolderId; }
        }

        public IAccessControlModule AccessControlModule { get; private set; }

        public IConversionManagement ConversionManagement { get; private set; }

        public IDocumentManagement DocumentManagement { get; private set; }

        public IEDoc2FileManagement EDoc2FileManagement { get; private set; }

        public IEDoc2FolderManagement EDoc2FolderManagement { get; private set; }

        public IEncryptionManagement EncryptionManagement { get; private set; }

        public IFDFSManagement FDFSManagement { get; private set; }

        public IEDoc2FileVerManagement EDoc2FileVerManagement { get; private set; }

        public ILogManagement LogManagement { get; private set; }

        public IMessageManagement MessageManagement { get; private set; }

        public IMetaDataManagement MetaDataManagement { get; private set; }

        public IOrgnizationManagement OrgnizationManagement { get; private set; }

        public IRegionManagement RegionManagement { get; private set; }

        public IRegionStorageManagement RegionStorageManagement { get; private set; }

        public IRegionSyncManagement RegionSyncManagement { get; private set; }

        public IRegionIpSegmentManagement RegionIpSegmentManagement { get; private set; }

        public IRegionSyncConfigManagement RegionSyncConfigManagement { get; private set; }

        public IClientSyncManagement ClientSyncManagement { get; private set; }

        public IImportSyncManagement ImportSyncManagement { get; private set; }

        public IRuleStorageManagement RuleStorageManagement { get; private set; }

        public IRuleManagement RuleManagement { get; private set; }

        public IShareManagement ShareManagement { get; private set; }

        public IAnnotationManagement AnnotationManagement { get; private set; }

        public ISharedStorageProvider SharedStorageProvider { get; private set; }

        public IStorageManagement StorageManagement { get; private set; }

        /// <summary>
        /// The directories of the storage servers, which the storage management keeps.
        /// </summary>
        public IEDoc2StorageServerManagement EDoc2StorageServerManagement
        {
            get { return (IEDoc2StorageServerManagement)StorageManagement; }
        }

        /// <summary>
        /// The servers of the storage directories, which the storage management keeps.
        /// </summary>
        public IEDoc2StorageDirectoryManagement EDoc2StorageDirectoryManagement
        {
            get { return (IEDoc2StorageDirectoryManagement)StorageManagement; }
        }

        public ISystemManagement SystemManagement { get; private set; }

        public ITeamManagement TeamManagement { get; private set; }

        public ISearchManagement SearchManagement { get; private set; }

        public ISensitiveWordFilterManagement SensitiveWordFilterManagement { get; private set; }

        public PermCtrl.PermModule PermModule { get; private set; }

        public IWatermarkManagement WatermarkManagement { get; private set; }

        public IMailManagement MailManagement { get; private set; }
        public ICronTaskManagement CronTaskManagement { get; private set; }

        public ISchedulerManagement SchedulerManagement { get; private set; }

        public IFileIsolatedManagement FileIsolatedManagement { get; private set; }

        public ISafetyScanManagement SafetyScanManagement { get; private set; }

        public IFileDecryptManagement FileDecryptManagement { get; private set; }

        public int Success
        {
            get { return Common.ErrorCode.Success; }
        }

        public string SystemUserId
        {
            get { return Core.Services.Organization.OrganizationInitializer.SystemUserId; }
        }

        private T Create<T>() where T : EDoc2ServiceBase, new()
        {
            var management = new T();
            management.Initialize(this);
            return management;
        }

        public int TemplateRootFolderId
        {
            get { throw new System.NotImplementedException(); }
        }

        public int TeamRootFolderId
        {
            get { return Services.DocumentManagement.TopTeamFolderId; }
        }
    }
}
