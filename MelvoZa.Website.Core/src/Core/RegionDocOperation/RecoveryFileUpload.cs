/*
 * Performs the creation half of a file recovery. It authenticates the token's user and loads the
 * region named by the RegionRecoveryParameter. It then creates the file record without
 * verification, reserves storage and caches the creation details. When creation reports 610 and
 * still returns a file, it instead returns a RecoveryFileUpdate built on the same parameter
 * object. That update is placed in RecoveryResult.RecoveryFileUpdateOpt.
 */
using System;
using MelvoZa.Dto.Org;
using MelvoZa.Document;
using MelvoZa.Document.Structure;
using MelvoZa.Region;
using System.IO;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    /// <summary>
    /// 文件恢复的集程序  文件在创建时的操作
    /// </summary>
    class RecoveryFileUpload : RegionDocOperationBase
    {
        private int RegionId { get; set; }

        /// <summary>
        /// The parameter has to be a RegionRecoveryParameter, because RegionId is read from it
        /// here.
        /// </summary>
        public RecoveryFileUpload(RegionUploadParameter parameter)
            : base(parameter)
        {
            RegionRecoveryParameter recoveryParameter = parameter as RegionRecoveryParameter;
            RegionId = recoveryParameter.RegionId;
        }

        public override DocResult CreateDocInfo(out long availableSizes)
        {
            availableSizes = 0;

            // An empty token and a token that resolves to no user both throw the same
            // not-logged-in code.
            if (string.IsNullOrEmpty(Token))
            {
                throw new Exception(((int)CommMessageCode.Error_UnloginMsg).ToString());
            }

            //获取操作员身份
            UserInfo user = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(Token);
            if (user == null)
            {
                throw new Exception(((int)CommMessageCode.Error_UnloginMsg).ToString());
            }

            int code = 0;
            IEDoc2Region region;
            //获取文档所在的位置
            code = WebsiteUtility.Instance.RegionManagement.GetRegionById(RegionId, out region);
            if (code != 0)
            {
                throw new Exception(code.ToString());
            }

            int operId = user.IdentityId;
            // Passed as 0 to creation, then replaced with the new file's last version id once
            // creation succeeds.
            int fileVerId = 0;
            string fileExtName = Path.GetExtension(Parameter.FileName);
            IEDoc2File file;
            //创建文件基本信息
            code = WebsiteUtility.Instance.DocumentManagement.CreateFileSkipVerification(RegionId, operId, user.Name,
                ParentFolderId,
                Parameter.FileName,
                Parameter.FileRemark,
                String.Empty,
                fileExtName,
                fileVerId,
                Parameter.FileSize,
                2,
                //返回创建对象
                out file);

            //如果创建出现了状态码 不为创建成功 且不为610标记的文件正处于恢复进程中 而需要走更新程序
            if (code != 0)
            {
                // Only 610 with a returned file switches to the update path. The folder is set to
                // the resolved parent and FullPath cleared before the same Parameter object goes
                // to RecoveryFileUpdate. Any other nonzero code, or 610 with a null file, throws.
                if (code == 610 && file != null)
                {
                    Parameter.FolderId = ParentFolderId;
                    Parameter.FullPath = string.Empty;
                    var recoveryUpdate = new RecoveryFileUpdate(Parameter, user, region, file);
                    // Only RecoveryFileUpdateOpt is set in this result; CreateDocResult, File and
                    // User stay unset.
                    return new RecoveryResult()
                    {
                        RecoveryFileUpdateOpt = recoveryUpdate
                    };
                }
                throw new Exception(code.ToString());
            }
            // The base FileId is set only after creation succeeds.
            FileId = file.FileId;
            fileVerId = file.FileLastVerId;
            var fileVer = new IEDoc2FileVer()
            {
                File_Size = Parameter.FileSize,
                File_VerId = fileVerId,
                File_VerName = file.FileName,
                File_Id = file.FileId,
                File_VerExtName = fileExtName
            };

            //获取转存节点
            RegionStorageRuleResult storageResult;
            // The storage rule uses the parent folder id stored on the created file record.
            WebsiteUtility.Instance.RuleStorageManagement.GetRegionStorageRuleResult(Token, RegionId, file.ParentFolderId, Parameter.FileSize, FileStorageType.输出, out storageResult);
            if (storageResult.RuleStorageCode!=RuleStorageCode.Success)
            {
                throw new Exception(storageResult.DmsErrorCode.ToString());
            }
            // Unlike the update path, the storage platform here is taken from the region rather
            // than from the storage rule result.
            var rsRuleResult = new RuleStorageResult()
            {
                RegionId = RegionId,
                RegionType = region.RegionType,
                StoragePlatform = region.StoragePlatform,
                StorageId = storageResult.StorageId
            };
            //创建存储节点信息
            var storageInfo = CreateFileStorageAndEntityInfo(fileVer, rsRuleResult);

            // Strategy passes through from Parameter unchanged, and IsUpdate is false.
            var createDocResult = new CreateDocResult()
            {
                OperatorId = operId,
                RegionId = rsRuleResult.RegionId,
                RegionType = rsRuleResult.RegionType,
                RegionUrl = rsRuleResult.RegionUrl,
                IsIntranet = rsRuleResult.IsIntranet,
                FileId = file.FileId,
                FileVerId = fileVer.File_VerId,
                FileName = file.FileName,
                ParentFolderId = file.ParentFolderId,
                Code = Parameter.Code,
                FileRemark = Parameter.FileRemark,
                FileSize = Parameter.FileSize,
                Strategy = Parameter.Strategy,
                Impersonating = Impersonating,
                Token = Token,
                IsUpdate = false,
                FileEntityId = storageInfo.FileEntityId,
                StoragePath = storageInfo.StoragePath,
                StorageId = storageResult.StorageId,
                StoragePlatform = storageInfo.StoragePlatform
            };

            //缓存文档ID 并生成文档HASH 该操作对于单点登录 或者集群节点文档互发的服务器 非常关键
            var regionHash = SetCreateDocResultCache(createDocResult);
            createDocResult.RegionHash = regionHash;
            return new RecoveryResult()
            {
                CreateDocResult = createDocResult,
                File = file,
                User = user
            };
        }
    }
}
