/*
 * Prepares an upload credential for a new attachment placed under an existing master document.
 * CreateDocInfo uses the token and target folder that the base constructor already resolved. It
 * requires the Attachment permission bit on the master file and asks the storage rule service
 * where the bytes may go. It then creates the attachment record and its first version, registers a
 * storage entity for that version, and caches the credential through the base class. Each failure
 * is raised as an Exception whose message carries an error code, and the credential is cached only
 * after every earlier step succeeded.
 */
using MelvoZa;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Dto.IdentityResource;
using MelvoZa.Dto.Org;
using MelvoZa.EDoc2IntegrationModule.Service.Interface;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.ICore;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.Core;
using MelvoZa.Website.OrgOrgService;
using MelvoZa.Website.OrgService;
using MelvoZa.Website.SysSetting;
using System;
using System.IO;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    internal class RegionAttachUpload : RegionDocOperationBase
    {
       

        /// <summary>
        /// 主文ID
        /// </summary>
        private int MasterFileId { get; set; }

        /// <summary>
        /// 附件类型
        /// </summary>
        private int AttachType { get; set; }

        public RegionAttachUpload(RegionUploadParameter parameter, int masterFileId, int attachType)
            : base(parameter)
        {
            // MasterFileId feeds the permission check, the storage rule lookup and the attachment
            // creation, and is copied into the credential. AttachType is only passed through to
            // CreateAttachment.
            MasterFileId = masterFileId;
            AttachType = attachType;
        }

        public override DocResult CreateDocInfo(out long availableSizes)
        {
            var token = this.Token;
            // Nothing on this path computes available space, so callers always receive 0 here.
            availableSizes = 0;
            //1、获取当前操作用户信息
            var user = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(token);
            if (user == null)
            {
                throw new Exception(DMSErrors.GetCurrentUserException.ToString());
            }
            // Permission is evaluated for the user's identity against the master file, because the
            // attachment record does not exist yet.
            var nResult = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(user.IdentityId, this.MasterFileId, out int permission);
            var canAccess = true;
            // Every bit of Attachment must be present in the computed mask; other granted rights
            // do not stand in for it.
            if ((permission & (int)MelvoZa.Dto.Org.PermissionCode.Attachment) != (int)MelvoZa.Dto.Org.PermissionCode.Attachment)
            {
                canAccess = false;
            }
            if (!canAccess)
            {
                throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
            }
            //3、验证用户上传权限+附件目录存储规则
            RuleStorageResult result;
            // The rule is asked for the folder resolved in the constructor, with file id 0 and
            // isUpdate false because a new record is being created, and with the master file id. A
            // DmsBllFail outcome surfaces the inner DMS error code; any other failure surfaces the
            // rule code itself.
            nResult = WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult(token, this.ParentFolderId, 0, this.Parameter.FileSize, false, this.MasterFileId, out result);
            if (nResult != 0 || result.RuleStorageCode != RuleStorageCode.Success)
            {
                if (result.RuleStorageCode == RuleStorageCode.DmsBllFail)
                {
                    throw new Exception(result.DmsErrorCode.ToString());
                }
                else
                {
                    throw new Exception(result.RuleStorageCode.ToString());
                }
            }

            //4、创建数据存储
            MelvoZa.Document.IEDoc2File file;
            nResult = WebsiteUtility.Instance.DocumentManagement.CreateAttachment(
                token, result.RegionId, user.IdentityId, user.Name, this.MasterFileId,
                Parameter.FileName, Parameter.FileRemark, Path.GetExtension(Parameter.FileName).ToLower(), Parameter.ContentType, Parameter.FileSize, this.AttachType, false, out file);

            if (nResult != 0)
            {
                throw new Exception(nResult.ToString());
            }
            // FileId is exposed on the instance as soon as the record exists, before the version
            // and storage steps that may still throw.
            this.FileId = file.FileId;
            //5、构造上传所需的数据
            var fileVer = WebsiteUtility.Instance.EDoc2FileManagement.GetLastVersion(file.FileId, file.FileType);

            //7、创建元数据及存储信息
            var fileStorageInfo = CreateFileStorageAndEntityInfo(fileVer, result);

            // 生成上传凭证
            var createDocResult = new CreateDocResult
            {
                OperatorId = user.IdentityId,             //操作人ID
                RegionId = result.RegionId,               //区域ID
                RegionType = result.RegionType,           //区域类型
                RegionUrl = result.RegionUrl,             //区域路径
                IsIntranet = result.IsIntranet,           //访问标志
                FileId = file.FileId,                     //文件ID
                FileVerId = fileVer.File_VerId,           //文件VerId
                FileName = file.FileName,                 //文件名称
                ParentFolderId = file.ParentFolderId,     //父目录ID
                Code = Parameter.Code,                    //外链code 
                FileRemark = Parameter.FileRemark,        //文件说明
                FileSize = Parameter.FileSize,            //文件大小
                Impersonating = Impersonating,            //是否代理登录
                MasterFileId = MasterFileId,              //主文ID
                                                          //所属主文，主文ID>0 此上传为附件
                                                          //主文ID=0 为主文
                Strategy = Parameter.Strategy,           //处理策略
                Token = Token,                           //token
                IsUpdate = false,                        //是否更新 false 为创建版本

                FileEntityId = fileStorageInfo.FileEntityId,
                StoragePath = fileStorageInfo.StoragePath,
                StoragePlatform = fileStorageInfo.StoragePlatform,
                StorageId = result.StorageId,
            };

            //8、设置通过接口创建的凭证,并得到RegionHashKey
            var hashKey = SetCreateDocResultCache(createDocResult);

            // RegionHash holds "key|base64" for a normal upload, or an empty string when FileSize
            // is 0, because the base class completes zero-byte uploads immediately instead of
            // caching them.
            createDocResult.RegionHash = hashKey;

            //9、得到文档和创建文档人信息,用于构造文档的权限信息
            return new DocResult
            {
                CreateDocResult = createDocResult,
                File = file,
                User = user
            };
        }
    }
}
