using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using NHibernate;

namespace MelvoZa.Services
{
    public partial class DocumentManagement : EDoc2ServiceBase, IDocumentManagement, IBaseManagement
    {
        /// <summary>
        /// The conversion of the version (of the file's current one when no version is named) for the platform, when
        /// the user holds the required permission bits on the file.
        /// </summary>
        public int GetFileConversion(string token, int fileId, int fileVerId, int atFileVerId, int requiredPerm, int browserPlatform, out IEDoc2FileConversion fileConversion)
        {
            fileConversion = null;
            if (fileId == 0 && GetFileVerById(fileVerId, out IEDoc2FileVer fileVer) == (int)EDocErrorCode.Success && fileVer != null)
            {
                fileId = fileVer.File_Id;
            }
            _instance.EDoc2FileManagement.CalculatePermission(token, fileId, out int permission);
            if ((permission & requiredPerm) != requiredPerm)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            fileConversion = _instance.ConversionManagement.GetFileConversion(fileId, fileVerId, browserPlatform);
            return (int)EDocErrorCode.Success;
        }

        public string GetFileThumbnailByFileId(int fileId)
        {
            GetFileById(fileId, out IEDoc2File file);
            var task = file == null ? null : _instance.DataProviderManager.ThumbnailTaskDataProvider.SelectFirstOrDefault(t => t.FileVerId == file.FileLastVerId && t.State == 1);
            return task == null ? string.Empty : task.ThumbnailPath;
        }

        /// <summary>
        /// The folder (null when there is none or it is deleted).
        /// </summary>
        public int GetFolderById(int folderId, out IEDoc2Folder folder)
        {
            folder = ToFolder(GetFolderEntity(folderId));
            return folder == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int UpdateFileVerFileCreateType(string token, int fileVerId, int fileCreateType)
        {
            int result = CheckToken(token);
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            if (result == (int)EDocErrorCode.Success && fileVer == null)
            {
                result = EDoc2WebCode.DS_FileVersionNotFoundById;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                fileVer.FileVerCreateType = fileCreateType;
                _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            }
            return result;
        }

        /// <summary>
        /// The folders directly in the folder, by name, for a signed-in user.
        /// </summary>
        public int GetChildFolderList(string token, int folderId, out List<IEDoc2Folder> childFolderList)
        {
            childFolderList = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                childFolderList = GetChildFolderEntities(folderId).Select(ToFolder).ToList();
            }
            return result;
        }

        /// <summary>
        /// The files of the publication of files with that code, as they are now (deleted ones left out).
        /// </summary>
        public int GetPublishFilesByCode(string code, out List<IEDoc2FilePublishDetail> files)
        {
            files = _instance.DataProviderManager.DmsPublishFileDataProvider.Query(p => p.Publish_Code == code)
                .Select(p => GetFileEntity(p.FileId)).Where(f => f != null)
                .Select(f => new IEDoc2FilePublishDetail { FileId = f.FileId, FileName = f.FileName, FolderId = f.ParentFolderId, Publish_Code = code })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The company folder, the top of the public folders.
        /// </summary>
        public const int TopPublicFolderId = 1;

        /// <summary>
        /// The folder that holds the users' personal folders.
        /// </summary>
        public const int TopPersonalFolderId = 2;

        /// <summary>
        /// The folder that holds the files attached to other files and to messages.
        /// </summary>
        public const int TopAttachmentFolderId = 3;

        /// <summary>
        /// The folder that holds the folders of decompressed archives.
        /// </summary>
        public const int TopCompressedFolderId = 6;

        /// <summary>
        /// The folder that holds the teams' folders.
        /// </summary>
        public const int TopTeamFolderId = 7;

        private static readonly object topFoldersLocker = new object();
        private static bool topFoldersCreated;

        public int GetFolderById(string token, int folderId, out IEDoc2Folder folder)
        {
            folder = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                result = GetFolderById(folderId, out folder);
            }
            return result;
        }

        /// <summary>
        /// The folder as the folder views show it, for a signed-in user (null when there is none).
        /// </summary>
        public int GetFolderById(string token, int folderId, out EDoc2FolderInfo folder)
        {
            folder = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity entity = GetFolderEntity(folderId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DmsFolderDataEntity parent = GetFolderEntity(entity.ParentFolderId);
            folder = new EDoc2FolderInfo
            {
                Id = entity.FolderId,
                Name = entity.FolderName,
                Path = entity.FolderPath,
                Code = entity.FolderCode,
                FolderType = entity.FolderType,
                State = entity.FolderState,
                ParentFolderId = entity.ParentFolderId,
                ParentFolderName = parent == null ? string.Empty : parent.FolderName,
                Size = entity.FolderSize,
                AlertSize = entity.FolderAlertSize,
                MaxFolderSize = entity.FolderMaxFolderSize,
                MaxFileSize = entity.FolderMaxFileSize,
                ForbiddenFileExtensions = entity.FolderForbiddenFileExtensions,
                CreateTime = entity.FolderCreateTime,
                CreatorId = entity.FolderCreateOperator,
                CreatorName = entity.FolderCreateOperatorName,
                ModifyTime = entity.FolderModifyTime,
                EditorId = entity.FolderModifyOperator,
                EditorName = entity.FolderModifyOperatorName,
                SecurityLevel = entity.SecurityLevelId,
                ChildFolderCount = entity.FolderChildFoldersCount,
                ChildFileCount = entity.FolderChildFilesCount,
                Remark = entity.FolderRemark
            };
            return result;
        }

        /// <summary>
        /// The folders directly in the company folder.
        /// </summary>
        public int GetTopPublicChildFolderList(string token, out List<EDoc2FolderInfoLeft> folderList)
        {
            return GetChildFolderList(token, TopPublicFolderId, out folderList);
        }

        /// <summary>
        /// The personal folder of the token's user: the folder of the personal folders that the user created
        /// (0 and a non-zero code when there is none).
        /// </summary>
        public int GetTopPersonalFolderId(string token, out int personalFolderId)
        {
            personalFolderId = 0;
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity folder = _instance.DataProviderManager.DmsFolderDataProvider.SelectFirstOrDefault(f => f.ParentFolderId == TopPersonalFolderId && f.FolderCreateOperator == userId && !f.IsDeleted);
            if (folder == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            personalFolderId = folder.FolderId;
            return result;
        }

        /// <summary>
        /// The folders directly in the token's user's personal folder.
        /// </summary>
        public int GetTopPersonalChildFolderList(string token, out List<EDoc2FolderInfoLeft> folderList)
        {
            folderList = null;
            int result = GetTopPersonalFolderId(token, out int personalFolderId);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            return GetChildFolderList(token, personalFolderId, out folderList);
        }

        /// <summary>
        /// The folders directly in the folder that the signed-in user may list, by name, as the folder tree lists them,
        /// each with the user's permission on it.
        /// </summary>
        public int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfoLeft> folderList)
        {
            folderList = null;
            UserInfoOf(token, out int userId, out int result);
            if (result == (int)EDocErrorCode.Success)
            {
                folderList = GetChildFolderEntities(folderId).Select(f => new EDoc2FolderInfoLeft
                {
                    Id = f.FolderId,
                    Name = f.FolderName,
                    Path = f.FolderPath,
                    Permission = _instance.PermModule.DocPermCalculator.CalculateFolderPerm(f.FolderId, f.FolderPath, f.FolderCreateOperator, userId),
                    FolderType = f.FolderType
                }).Where(f => (f.Permission & ListPermission) != 0).ToList();
            }
            return result;
        }

        /// <summary>
        /// Whether the folder, or the nearest folder above it that says so, forbids files of a name already there
        /// (folder setting RepeatedFileNameCfgKind); fileNameRepeatDealType 1 when it does.
        /// </summary>
        public bool CheckRepeatedFileNameForbidden(string token, int folderId, bool value, ref int fileNameRepeatDealType)
        {
            bool forbidden = NearestFolderCfg(folderId, RepeatedFileNameCfgKind, out int setOn) == bool.TrueString;
            fileNameRepeatDealType = forbidden ? 1 : 0;
            return forbidden;
        }

        /// <summary>
        /// The upload type the folder prescribes (folder setting UploadTypeCfgKind) or, when value is set, the nearest
        /// folder above it that prescribes one; parentFolderId is the folder that does (0: none, the upload type None).
        /// </summary>
        public int GetFolderUploadType(int folderId, bool value, ref UploadType uploadType, ref int parentFolderId)
        {
            string typeId = value ? NearestFolderCfg(folderId, UploadTypeCfgKind, out parentFolderId) : FolderCfgValue(folderId, UploadTypeCfgKind);
            GetUploadTypes(out List<UploadType> uploadTypes);
            uploadType = uploadTypes.FirstOrDefault(t => t.Id.ToString() == (typeId ?? UploadType.None.ToString())) ?? uploadTypes[0];
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The list views configured for the entry (table DmsDocView).
        /// </summary>
        public int GetEntyDocViewList(string token, int entryType, int entryId, out List<DocView.DocViewInfo> docViewList)
        {
            docViewList = _instance.DataProviderManager.DmsDocViewDataProvider.Query(v => v.EntryType == entryType && v.EntryId == entryId)
                .Select(v => new DocView.DocViewInfo { EntryType = v.EntryType, EntryId = v.EntryId, ViewName = v.ViewName, ConfigString = v.ConfigString, IsDefault = v.IsDefault })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        public bool IsCompanyManagementVisible()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The registered file types by extension.
        /// </summary>
        public int GetFileTypes(string token, out Dictionary<string, IFileType> fileTypes)
        {
            fileTypes = _instance.DataProviderManager.DmsFileTypeDataProvider.Select().ToDictionary(t => t.ExtensionName, t => (IFileType)t);
            return (int)EDocErrorCode.Success;
        }

        public int GetIconTypes(string token, out List<IIconType> iconTypes)
        {
            iconTypes = _instance.DataProviderManager.DmsIconTypeDataProvider.Select().Cast<IIconType>().ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The extensions of the file types that can be previewed.
        /// </summary>
        public int GetPreviewExtensions(int browserPlatform, ref string[] extensions)
        {
            extensions = _instance.DataProviderManager.DmsFileTypeDataProvider.Query(t => t.CanLocalPreview).Select(t => t.ExtensionName).ToArray();
            return (int)EDocErrorCode.Success;
        }

        private DmsFolderDataEntity GetFolderEntity(int folderId)
        {
            return _instance.DataProviderManager.DmsFolderDataProvider.SelectFirstOrDefault(f => f.FolderId == folderId && !f.IsDeleted);
        }

        private IList<DmsFolderDataEntity> GetChildFolderEntities(int folderId)
        {
            return _instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.ParentFolderId == folderId && !f.IsDeleted).OrderBy(f => f.FolderName).ToList();
        }

        private static IEDoc2Folder ToFolder(DmsFolderDataEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            var folder = new IEDoc2Folder();
            foreach (var property in typeof(IEDoc2Folder).GetProperties())
            {
                var source = typeof(DmsFolderDataEntity).GetProperty(property.Name);
                if (source != null && property.CanWrite)
                {
                    property.SetValue(folder, source.GetValue(entity));
                }
            }
            return folder;
        }

        private int CheckToken(string token)
        {
            UserInfoOf(token, out int userId, out int result);
            return result;
        }

        private void UserInfoOf(string token, out int userId, out int result)
        {
            Dto.Org.UserInfo user;
            result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            userId = user == null ? 0 : user.IdentityId;
        }

        /// <summary>
        /// The instance creates its managements when the program starts: the top folders are made then.
        /// </summary>
        public override void Initialize(IEDoc2Instance instance)
        {
            base.Initialize(instance);
            CreateTopFolders();
        }

        /// <summary>
        /// Creates, once, the top folders whose ids the program names: the company folder 1, the personal folders' 2, the attachments' 3,
        /// the decompressed archives' 6 and the teams' 7 (a folder that exists already is left as it is), and the default list view.
        /// </summary>
        private void CreateTopFolders()
        {
            if (topFoldersCreated)
            {
                return;
            }
            lock (topFoldersLocker)
            {
                if (topFoldersCreated)
                {
                    return;
                }
                CreateTopFolder(TopPublicFolderId, "Company", (int)FolderTypeEnum.PublicFolder);
                CreateTopFolder(TopPersonalFolderId, "Personal", 0);
                CreateTopFolder(TopAttachmentFolderId, "Attachment", 0);
                CreateTopFolder(TopCompressedFolderId, "Compressed", 0);
                CreateTopFolder(TopTeamFolderId, "Team", 0);
                CreateDefaultDocView();
                topFoldersCreated = true;
            }
        }

        private void CreateTopFolder(int folderId, string folderName, int folderType)
        {
            if (_instance.DataProviderManager.DmsFolderDataProvider.QueryCount(f => f.FolderId == folderId) > 0)
            {
                return;
            }
            using (ISession session = SessionManager.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.CreateSQLQuery("insert into DmsFolder (FolderId, FolderType, FolderName, FolderPath, FolderState, ParentFolderId, FolderSize, FolderAlertSize, FolderMaxFolderSize, FolderMaxFileSize, FolderExtensionVerifyType, FolderCreateTime, FolderCreateOperator, FolderModifyTime, FolderModifyOperator, SecurityLevelId, FolderChildFoldersCount, FolderChildFilesCount, IsDeleted) "
                    + "values (:folderId, :folderType, :folderName, :folderPath, 0, 0, 0, 0, 0, 0, 0, :now, 0, :now, 0, 0, 0, 0, :isDeleted)")
                    .SetParameter("folderId", folderId)
                    .SetParameter("folderType", folderType)
                    .SetParameter("folderName", folderName)
                    .SetParameter("folderPath", folderId.ToString())
                    .SetParameter("now", DateTime.Now)
                    .SetParameter("isDeleted", false)
                    .ExecuteUpdate();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Adds the members' permissions on the folder (as the six-argument SetFolderPermissions does).
        /// </summary>
        public int SetFolderPermissions(string token, int folderId, List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> entries)
        {
            return SetFolderPermissions(token, folderId, entries, null, null, false);
        }
    }
}
