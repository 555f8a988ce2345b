/*
 * Performs the update half of a file recovery for an existing file, given the user and region. It
 * checks the file out and adds a new version according to the parent folder's version strategy. It
 * then reserves storage for the content and caches the creation details. IsCheckOut becomes true
 * once checkout succeeds, so a caller can tell whether a checkout needs undoing. The returned
 * RecoveryResult carries the cached creation details with their hash, the file and the user.
 */
using System;
using System.Text;
using MelvoZa.RuleStorageService;
using MelvoZa.Dto.Org;
using MelvoZa.Document;
using MelvoZa.Document.Structure;
using MelvoZa.Region;
using System.IO;
using MelvoZa.FDFS;
using MelvoZa.Website.Core.RegionDocOperation;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    /// <summary>
    /// 文件恢复过程中的后半段 即文件在更新时更新文档的进程
    /// </summary>
    class RecoveryFileUpdate : RegionDocOperationBase
    {
        /// <summary>
        /// 文件是否检出
        /// </summary>
        internal bool IsCheckOut { get; set; }
        /// <summary>
        /// 更新的目标文件
        /// </summary>
        private IEDoc2File File { get; set; }
        /// <summary>
        /// 文件所在区域
        /// </summary>
        private IEDoc2Region Region { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        private UserInfo User { get; set; }

        /// <summary>
        /// Sets the base FileId from the supplied file, so FileId is known before CreateDocInfo
        /// runs.
        /// </summary>
        public RecoveryFileUpdate(RegionUploadParameter parameter, UserInfo user, IEDoc2Region region, IEDoc2File file)
            : base(parameter)
        {
            File = file;
            FileId = file.FileId;
            Region = region;
            User = user;
        }

        /// <summary>
        /// Always reports availableSizes as 0. Failures surface as exceptions whose message is a
        /// numeric result code or a localized text.
        /// </summary>
        public override DocResult CreateDocInfo(out long availableSizes)
        {
            availableSizes = 0;

            var token = Token;
            var regionId = Region.RegionId;
            var operId = User.IdentityId;
            var parentFolderId = ParentFolderId;
            var fileName = Parameter.FileName;
            var fileExtName = Path.GetExtension(fileName);
            var fileSize = Parameter.FileSize;
            var service = WebsiteUtility.Instance.EDoc2FileManagement;
            //获取文件操作策略
            var result = GetStrategy(parentFolderId);
            string strategy = result.Item1;
            IVersionStrategy versionStrategy = result.Item2;
            Parameter.Strategy = strategy;

            //检出文档
            IEDoc2FileVer ver = null;

            // Checkout uses WebsiteUtility.CurrentUserToken, while the storage calls later use
            // this operation's Token. Result 721 is accepted along with 0.
            var resultCode = WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(WebsiteUtility.CurrentUserToken, operId, User.Name, File);

            if (resultCode != 0 && resultCode != 721)
            {
                throw new Exception(resultCode.ToString());
            }
            // Reached only after the checkout result passed the check, so an exception thrown
            // earlier leaves IsCheckOut false.
            IsCheckOut = true;

            // minorUpgrade creates a sub-version. majorUpgrade and overlayLatestVersion both go
            // through CreateFileVersionSkipVerification, which also receives the folder's version
            // strategy object.
            if (strategy == "minorUpgrade")
            {
                resultCode = service.CreateFileSubVersionSkipVerification(operId, Region, File, fileSize, fileName, fileExtName, ref ver);
            }
            else
            {
                resultCode = service.CreateFileVersionSkipVerification(operId, Region, versionStrategy, File, fileSize, fileName, fileExtName, ref ver);
            }

            // 709 is accepted like 0, but a version must still come back through ver; otherwise a
            // localized error is thrown.
            if (resultCode != 0 && resultCode != 709)
            {
                throw new Exception(resultCode.ToString());
            }

            if (ver == null)
            {
                throw new Exception(SR.GetString("Error_FileLastVersionNotFound"));
            }

            int fileVerId = ver.File_VerId;
            // Copies the new version's fields, but takes the extension from Parameter.FileName and
            // the file id from this operation.
            var fileVer = new IEDoc2FileVer()
            {
                //不同点1 在于此处不用关心文件版本
                Dir_Id = ver.Dir_Id,
                File_Size = ver.File_Size,
                File_VerId = fileVerId,
                File_VerName = ver.File_VerName,
                File_Id = FileId,
                File_VerExtName = fileExtName,
                FilePhyStorageName = ver.FilePhyStorageName
            };

            //获取转存节点
            RegionStorageRuleResult storageResult;
            // The storage rule is resolved for the parent folder and the uploaded size. A
            // non-success code throws its DMS error code while the checkout remains, which is why
            // IsCheckOut is already true at this point.
            WebsiteUtility.Instance.RuleStorageManagement.GetRegionStorageRuleResult(token, regionId, parentFolderId, Parameter.FileSize, FileStorageType.输出, out storageResult);
            if (storageResult.RuleStorageCode!=RuleStorageCode.Success)
            {
                throw new Exception(storageResult.DmsErrorCode.ToString());
            }
            // The platform and storage id come from the storage rule result, not from the region.
            var rsRuleResult = new RuleStorageResult()
            {
                RegionId = regionId,
                RegionType = Region.RegionType,
                StoragePlatform = storageResult.StoragePlatform,
                StorageId = storageResult.StorageId
            };
            //创建存储节点信息
            var storageInfo = CreateFileStorageAndEntityInfo(fileVer, rsRuleResult);

            // FileName comes from the existing file record rather than the uploaded name, and
            // IsUpdate is true.
            var createDocResult = new CreateDocResult()
            {
                OperatorId = operId,
                RegionId = rsRuleResult.RegionId,
                RegionType = rsRuleResult.RegionType,
                RegionUrl = rsRuleResult.RegionUrl,
                IsIntranet = rsRuleResult.IsIntranet,
                FileId = FileId,
                FileVerId = fileVerId,
                Strategy = strategy,
                FileName = File.FileName,
                ParentFolderId = parentFolderId,
                Code = Parameter.Code,
                FileRemark = Parameter.FileRemark,
                FileSize = Parameter.FileSize,
                Impersonating = Impersonating,
                Token = Token,
                IsUpdate = true,
                //不同点3 文件实体编号可以获取到 因此返回
                FileEntityId = storageInfo.FileEntityId,
                StoragePath = storageInfo.StoragePath,
                StoragePlatform = storageInfo.StoragePlatform,
                StorageId = rsRuleResult.StorageId
            };

            //缓存文档ID 并生成文档HASH 该操作对于单点登录 或者集群节点文档互发的服务器 非常关键
            var regionHash = SetCreateDocResultCache(createDocResult);
            createDocResult.RegionHash = regionHash;
            // The recovery result carries the file and the user along with the creation details,
            // for later steps of the recovery.
            return new RecoveryResult()
            {
                CreateDocResult = createDocResult,
                File = File,
                User = User
            };
        }

        /// <summary>
        /// 获取文档操作策略
        /// </summary>
        /// <param name="folderId">文件夹ID</param>
        /// <returns>操作策略</returns>
        private Tuple<string, IVersionStrategy> GetStrategy(int folderId)
        {
            IEDoc2Folder folder;
            // Looks the folder up by id, then reads the version strategy by the folder's path.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folder);

            IVersionStrategy versionStrategy;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetVersionStrategy(folder.FolderPath, out versionStrategy);
            // VersionType 1 maps to majorUpgrade and 2 maps to minorUpgrade. Every other value
            // falls through to overlayLatestVersion, and the strategy object is returned in each
            // case.
            int versionType = versionStrategy.VersionType;
            if (versionType == 1)
            {
                return new Tuple<string, IVersionStrategy>("majorUpgrade", versionStrategy);
            }
            else if (versionType == 2)
            {
                return new Tuple<string, IVersionStrategy>("minorUpgrade", versionStrategy);
            }
            else//3
            {
                return new Tuple<string, IVersionStrategy>("overlayLatestVersion", versionStrategy);
            }
        }
    }
}
