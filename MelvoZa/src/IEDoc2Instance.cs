using MelvoZa.Data;
using MelvoZa.Dto;
using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// One running document instance and the managements it offers.
    /// </summary>
    public partial interface IEDoc2Instance
    {
        string Name { get; }

        DataProviderManager DataProviderManager { get; }

        EDoc2Managers EDoc2Managers { get; }

        InstanceConfigInfo InstanceConfiguration { get; }

        LicenseInfo License { get; }

        string ProductVersion { get; }

        int TopPublicFolderId { get; }

        int TopTeamFolderId { get; }

        int TopPersonalFolderId { get; }

        IAccessControlModule AccessControlModule { get; }

        IConversionManagement ConversionManagement { get; }

        IDocumentManagement DocumentManagement { get; }

        IEDoc2FileManagement EDoc2FileManagement { get; }

        IEDoc2FolderManagement EDoc2FolderManagement { get; }

        IEncryptionManagement EncryptionManagement { get; }

        IFDFSManagement FDFSManagement { get; }

        IEDoc2FileVerManagement EDoc2FileVerManagement { get; }

        ILogManagement LogManagement { get; }

        IMessageManagement MessageManagement { get; }

        IMetaDataManagement MetaDataManagement { get; }

        IOrgnizationManagement OrgnizationManagement { get; }

        IRegionManagement RegionManagement { get; }

        IRegionStorageManagement RegionStorageManagement { get; }

        IRegionSyncManagement RegionSyncManagement { get; }

        IRegionIpSegmentManagement RegionIpSegmentManagement { get; }

        IRegionSyncConfigManagement RegionSyncConfigManagement { get; }

        IClientSyncManagement ClientSyncManagement { get; }

        IImportSyncManagement ImportSyncManagement { get; }

        IRuleStorageManagement RuleStorageManagement { get; }

        IRuleManagement RuleManagement { get; }

        IShareManagement ShareManagement { get; }

        ISharedStorageProvider SharedStorageProvider { get; }

        IStorageManagement StorageManagement { get; }

        IEDoc2StorageServerManagement EDoc2StorageServerManagement { get; }

        IEDoc2StorageDirectoryManagement EDoc2StorageDirectoryManagement { get; }

        ISystemManagement SystemManagement { get; }

        ITeamManagement TeamManagement { get; }

        ISearchManagement SearchManagement { get; }

        ISensitiveWordFilterManagement SensitiveWordFilterManagement { get; }

        IWatermarkManagement WatermarkManagement { get; }

        PermCtrl.PermModule PermModule { get; }

        IMailManagement MailManagement { get; }
        IFileDecryptManagement FileDecryptManagement { get; }

        /// <summary>
        /// The result code of a call that succeeded.
        /// </summary>
        int Success { get; }

        /// <summary>
        /// The id of the system user, who acts for the server itself.
        /// </summary>
        string SystemUserId { get; }

        /// <summary>
        /// The folder that holds the teams' folders.
        /// </summary>
        int TeamRootFolderId { get; }

        IAnnotationManagement AnnotationManagement { get; }

        ICronTaskManagement CronTaskManagement { get; }

        ISchedulerManagement SchedulerManagement { get; }

        IFileIsolatedManagement FileIsolatedManagement { get; }

        ISafetyScanManagement SafetyScanManagement { get; }

        int TemplateRootFolderId { get; }
    }
}
