/*
 * Prepares an upload credential for a new version of an existing file. CreateDocInfo finds the
 * file either by the given id or by name in the resolved folder. When the name lookup finds
 * nothing, it hands the whole request to RegionFileUpload instead. The method refuses files that
 * are still uploading or under reconsideration. It checks the right to update through a share,
 * through an external code with an "A" or "B" prefix, or through the caller's own token. It then
 * gets an update storage rule, creates the version and queues background deletion of older
 * versions that never finished. Finally it registers the storage entity and caches a credential
 * marked IsUpdate true.
 */
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.OrgService;
using MelvoZa.Website.Core;
using System;
using System.IO;
using System.Web;
using MelvoZa.FDFS;
using MelvoZa.Website.OrgOrgService;
using MelvoZa.Website.SysSetting;
using MelvoZa.Website.OrgDto;
using MelvoZa.Website.DocumentService;
using MelvoZa.Website.DocumentDto;
using MelvoZa.Website.ShareDto;
using MelvoZa.Website.NotifyDto;
using System.Collections.Generic;
using MelvoZa.Website.SysConfigDto;
using MelvoZa.Dto.IdentityResource;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.File;
using MelvoZa.EDoc2IntegrationModule.Service.Interface;
using MelvoZa.ICore;
using MelvoZa.Package.Log;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    /// <summary>
    /// 文件更新
    /// </summary>
    internal class RegionFileUpdate : RegionDocOperationBase
    {
        /// <summary>
        /// Passed unchanged to CreateFileVersionPassPerm as its conflict argument.
        /// </summary>
        private readonly int Conflictfile;
        /// <summary>
        /// 分享标识
        /// </summary>
        private int ShareId { get; set; }

        /// <summary>
        /// 副本文件版本ID（正在签出、授权修订等）
        /// </summary>
        private int SourceFileVerId { get; set; }

        /// <summary>
        /// 允许触发文档签出的文件版本，即从没有签出的版本再次签出
        /// </summary>
        internal bool IsCheckOut { get; set; }


        #region 构造方法

        public RegionFileUpdate(RegionUploadParameter parameter, int fileId, int shareId, int sourceFileVerId, int conflictFile)
            : base(parameter)
        {
            // A positive fileId targets that file directly; 0 makes CreateDocInfo look the file up
            // by name in ParentFolderId.
            this.FileId = fileId;
            this.ShareId = shareId;
            this.SourceFileVerId = sourceFileVerId;
            this.Conflictfile = conflictFile;
        }
        #endregion

        private static readonly int CLAER_FILEVER_NOTNORMAL_LOWER_HOUS = 0;
        static RegionFileUpdate()
        {
            var temp = System.Environment.GetEnvironmentVariable("ClaerFileVerNotNormalLowerHous");
            var claerLowerHous = 168;
            // When the variable is unset or not a number, TryParse yields 0, which falls back to
            // 168. A value of "48" gives 48, while "-5" also falls back to 168, so the stored
            // value is always positive.
            int.TryParse(temp, out claerLowerHous);
            if (claerLowerHous <= 0)
            {
                claerLowerHous = 168;
            }
            CLAER_FILEVER_NOTNORMAL_LOWER_HOUS = claerLowerHous;
        }

        /// <summary>
        /// Every refusal is thrown as an Exception whose message is the numeric error code.
        /// availableSizes stays 0 unless the request is handed over to a new upload.
        /// </summary>
        public override DocResult CreateDocInfo(out long availableSizes)
        {
            var token = this.Token;
            availableSizes = 0;
            //1、获取当前操作用户信息
            var user = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(token);
            if (user == null)
            {
                throw new Exception(((int)DMSErrors.GetCurrentUserException).ToString());
            }
            var userId = user.IdentityId;

            //2、得到上传后目标保存文件的父目录ID             
            var parentFolderId = this.ParentFolderId;
            var name = Parameter.FileName;

            //3、查找文件是否存在,若已删除并提示管理员应该彻底删除此文件,并退出处理.
            int fileId;

            int nResult;
            IEDoc2File file = null;
            if (FileId > 0)
            {
                //本方法会从缓存中取出这个文件信息，如果缓存中存在相同的fileID则取缓存里的数据
                WebsiteUtility.Instance.DocumentManagement.RemoveFileCache(FileId);
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(FileId, out file);
                // A file that has been soft-deleted cannot receive a version, so it is refused
                // here rather than being handled as a new file.
                if (file != null && file.IsDeleted)
                {
                    throw new Exception(((int)DMSErrors.FileHasDeleted).ToString());
                }
            }
            else
            {
                //获取文件信息
                WebsiteUtility.Instance.DocumentManagement.GetFileByName(token, parentFolderId, name, out file);

                //判断文件是否为空,文件不存在或者被删除,转为创建新文档.
                if (file == null)
                {
                    // No file of that name exists, so the request is treated as a first upload.
                    // Both the result and availableSizes come from that call, and none of the
                    // update checks below run.
                    var fileUpload = new RegionFileUpload(this.Parameter);
                    return fileUpload.CreateDocInfo(out availableSizes);

                }
                else
                {
                    fileId = file.FileId;
                    // FileId is replaced by the found file's id, so the permission checks, the
                    // storage rule and the credential below all target that file.
                    this.FileId = fileId;

                    // An existing remark is carried over only when the client sent none, so an
                    // update does not clear it.
                    if (!string.IsNullOrEmpty(file.FileRemark) && string.IsNullOrEmpty(Parameter.FileRemark))
                    {
                        Parameter.FileRemark = file.FileRemark;
                    }
                }
            }

            //判断文件状态,如无法直接上传,则退出处理.
            if (file.FileState == (int)EDoc2FileState.UploadingFile)
            {
                // A file whose previous upload has not finished is refused; the refusal is logged
                // with its code and file id.
                LogManager.Error("上传中的文件禁止更新", string.Format("nResult={0},fileId={1}", (int)DMSErrors.UploadingFileCanNotUpdate, file.FileId), null);
                throw new Exception(((int)DMSErrors.UploadingFileCanNotUpdate).ToString());
            }

            // Both reconsideration states block uploads.
            if (Array.IndexOf(new[] { (int)EDoc2FileState.ReconSidered, (int)EDoc2FileState.ProcessingReconsider }, file.FileState) != -1)
            {
                //增加复议中的上传文件验证
                throw new Exception(((int)DMSErrors.ReconsideringFileCannotUpload).ToString());  //复议中的文件不能修改
            }


            //扩展名
            var extName = Path.GetExtension(name);
            //文件大小
            var fileSize = Parameter.FileSize;
            //存储策略
            var strategy = Parameter.Strategy;

            RuleStorageResult ruleStorageResult;

            //5、判断文件上传权限及MD5
            var isAllowUpload = false;
            IEDoc2FileVer fileVer = null;

            if (ShareId > 0)
            {
                // For a share, only the share's UploadFile right on this file is checked.
                nResult = WebsiteUtility.Instance.ShareManagement.HashSharePermission(token, ShareId, (int)PermissionCode.UploadFile, FileId, out isAllowUpload);
                if (!isAllowUpload)
                {
                    throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                }
            }
            else if (!string.IsNullOrEmpty(Parameter.Code))
            {
                // The first character of the external code, upper-cased, selects how the publish
                // record is fetched. Any prefix other than "A" or "B" leaves permission and
                // maxUserId at 0 for the checks below.
                var codeType = Parameter.Code.Substring(0, 1).ToUpper();
                var permission = 0;
                var maxUserId = 0;
                if (codeType == "B")
                {
                    //通用 上传路径获取方式
                    IEDoc2FilePublish out_IEDoc2FilePublish;
                    nResult = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(Parameter.Code, out out_IEDoc2FilePublish);
                    if (out_IEDoc2FilePublish != null)
                    {
                        permission = out_IEDoc2FilePublish.Publish_Permission;
                    }
                    else
                    {
                        throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                    }
                    maxUserId = out_IEDoc2FilePublish.UserId;
                    var publisFolderId = out_IEDoc2FilePublish.FolderId;
                    var filePath = file.FilePath;
                    IEDoc2Folder pubfolder;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(out_IEDoc2FilePublish.FolderId, out pubfolder);
                    // Both paths get a trailing backslash before comparing, so a folder "X\Pub"
                    // admits "X\Pub\a.txt" but not "X\Public\a.txt", whose test string
                    // "X\Public\a.txt\" does not start with "X\Pub\".
                    if (!(filePath + "\\").StartsWith(pubfolder.FolderPath.TrimEnd('\\') + "\\"))
                    {
                        throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                    }
                }
                else if (codeType == "A")
                {
                    //创建文件路径获取方式
                    IEDoc2FilePublish out_IEDoc2FilePublish;
                    nResult = WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(Parameter.Code, out out_IEDoc2FilePublish);
                    if (out_IEDoc2FilePublish != null)
                    {
                        permission = out_IEDoc2FilePublish.Publish_Permission;
                    }
                    else
                    {
                        throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                    }
                    maxUserId = out_IEDoc2FilePublish.UserId;
                }

                // The publish record itself must grant Update, whatever the file permissions are.
                if ((permission & (int)MelvoZa.Dto.File.PublishPermissionEnum.Update) != (int)MelvoZa.Dto.File.PublishPermissionEnum.Update)
                {
                    throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                }

                // The file permission is evaluated for the user stored on the publish record,
                // because the request arrives through an external code.
                nResult = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(maxUserId, FileId, out int fileCalculatePermission);
                if ((fileCalculatePermission & (int)MelvoZa.Dto.Org.PermissionCode.FileUpdate) != (int)MelvoZa.Dto.Org.PermissionCode.FileUpdate)//通用备用保险
                {
                    throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                }
            }
            else
            {
                // Without a share or a code, the caller's own token must hold FileUpdate on the
                // file.
                var nResult1 = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, FileId, out int perminssion, "");

                if ((perminssion & (int)MelvoZa.Dto.Org.PermissionCode.FileUpdate) != (int)MelvoZa.Dto.Org.PermissionCode.FileUpdate)//通用备用保险
                {
                    throw new Exception(((int)DMSErrors.NoOperPerssion).ToString());
                }
            }

            // A given source version must load successfully; otherwise its lookup code is logged
            // and thrown.
            if (SourceFileVerId > 0)
            {
                IEDoc2FileVer sourceFileVerVer;
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(SourceFileVerId, out sourceFileVerVer);
                if (nResult != 0)
                {
                    LogManager.Info("RegionFileUpdate.CreateDocInfo", $"SourceFileVerId={SourceFileVerId},nResult={nResult}");
                    throw new Exception(nResult.ToString());
                }
            }
            //6、判断文件更新，并保存文件版本信息
            nResult = WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult(token, parentFolderId, FileId, Parameter.FileSize, true, 0, out ruleStorageResult);
            if (nResult != 0 || ruleStorageResult.RuleStorageCode != RuleStorageCode.Success)
            {
                if (ruleStorageResult.RuleStorageCode == RuleStorageCode.DmsBllFail)
                {
                    throw new Exception(ruleStorageResult.DmsErrorCode.ToString());
                }
                else
                {
                    throw new Exception(ruleStorageResult.RuleStorageCode.ToString());
                }
            }

            fileVer = null;
            // A file checked out for editing can be updated only by the user who currently holds
            // it.
            if (file.FileState == (int)EDoc2FileState.EditorCheckedOut)
            {
                if (userId != file.FileCurrentOperatorId)
                {
                    throw new Exception(((int)DMSErrors.NoCancelCheckoutPermission).ToString());
                }
            }

            // The version is created with the rule's region, the client's name and size, and the
            // requested strategy and conflict flag.
            nResult = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileVersionPassPerm(ruleStorageResult.RegionId, userId, file, fileSize, name,
                extName, out fileVer, strategy, Conflictfile);

            //目标验证
            if (nResult == 0 && CLAER_FILEVER_NOTNORMAL_LOWER_HOUS > 0)
            {
                /**
                 *  EXT_InitFlag
                    0：表示文件创建时不会做任何初始化工作
                    1：退回版本的命名会以“文件名.创建版本”的方式创建，通常来自从单机版上传的文件
                    2：覆盖上传(从目前的逻辑来看,手动写入2)
                    3：首次上传审批版本文件时，并非直接通过按钮进行创建的（由 以下3种 流程触发）
                        出差的归档文件
                        立项归档时的文件
                        流程环节的审批表单中的附件
                    如若是因为升级产生的int的默认值0意思变化.
                    不保证数据正确性,只保证处理正确性.
                 * */
                var fileVerLowerTime = fileVer.File_CreateTime.AddHours(0- Common.StaticUtility.ToInt(CLAER_FILEVER_NOTNORMAL_LOWER_HOUS));
                WebsiteUtility.Instance.DocumentManagement.GetFileVerForClear(file.FileId, userId, fileVerLowerTime, out List<int> clearFileVerIds, 2);
                if (clearFileVerIds != null && clearFileVerIds.Count > 0)
                {
                    // The ids and the client type are copied into locals before the background
                    // task captures them.
                    var _fileId = file.FileId;
                    var _fileCurFileId = fileVer.File_VerId;
                    var clientType = OrgServiceFactory.AuthenticationService.GetClientType(this.Token);
                    //添加了同步锁,所以采用异步操作.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        foreach (var _FileVerId in clearFileVerIds)
                        {
                            if (_FileVerId != _fileCurFileId) //不能删除自己
                            {
                                WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileVersion(token, _FileVerId, _fileId);
                                LogManager.Info("未完成的历史版本清理", string.Format("fileid=>{0},fileVerID=>{1},清理 {2} 时间之前的数据,当前用户登陆来源于{3},时间规则 {4} 小时 ", _fileId, _FileVerId, fileVerLowerTime.ToLongTimeString(), clientType, CLAER_FILEVER_NOTNORMAL_LOWER_HOUS));
                            }
                        }
                    });
                }
            }
            // A failed version creation is thrown only here, after the cleanup block, which
            // skipped itself because nResult was not 0.
            if (nResult != 0)
            {
                throw new Exception(nResult.ToString());
            }

            // A successful call that still returned no version is reported as UploadFail.
            if (fileVer == null)
            {
                if (nResult == 0)
                {
                    throw new Exception(((int)DMSErrors.UploadFail).ToString());
                }
                else
                {
                    throw new Exception(nResult.ToString());
                }
            }



            var fileVerId = fileVer.File_VerId;

            // The storage record is built from a copy that carries the requested FileId and the
            // extension of the uploaded name, plus the created version's id, name, size, folder
            // and physical storage name.
            var copyFileVer = new IEDoc2FileVer
            {
                Dir_Id = fileVer.Dir_Id,
                File_Size = fileVer.File_Size,
                File_VerId = fileVerId,
                File_VerName = fileVer.File_VerName,
                File_Id = FileId,
                File_VerExtName = extName,
                FilePhyStorageName = fileVer.FilePhyStorageName,
            };

            //9、创建元数据及存储信息
            var fileStorageInfo = CreateFileStorageAndEntityInfo(copyFileVer, ruleStorageResult);

            // 生成上传凭证
            var createDocResult = new CreateDocResult
            {
                OperatorId = userId,                        //操作人ID
                RegionId = ruleStorageResult.RegionId,      //区域ID
                RegionType = ruleStorageResult.RegionType,  //区域类型
                RegionUrl = ruleStorageResult.RegionUrl,    //区域路径
                IsIntranet = ruleStorageResult.IsIntranet,  //访问标志
                FileId = FileId,                            //文件ID
                FileVerId = fileVerId,                      //文件VerId
                Strategy = Parameter.Strategy,              //处理策略
                FileName = file.FileName,                   //文件名称
                ParentFolderId = parentFolderId,            //父目录ID
                Code = Parameter.Code,                      //外链code 
                FileRemark = Parameter.FileRemark,          //文件说明
                FileSize = Parameter.FileSize,              //文件大小
                Impersonating = Impersonating,              //是否代理登录
                Token = Token,                              //token
                IsUpdate = true,                            //是否更新 true 为覆盖版本

                FileEntityId = fileStorageInfo.FileEntityId,
                StoragePath = fileStorageInfo.StoragePath,
                StoragePlatform = fileStorageInfo.StoragePlatform,
                LastModifiedDate = Parameter.LastModifiedDate,
                StorageId = ruleStorageResult.StorageId,
                IsCheckOut = IsCheckOut,  //是否触发签出文档

                SourceFileVerId = SourceFileVerId,
            };

            //7、设置通过接口创建的凭证,并得到RegionHashKey
            var hashKey = SetCreateDocResultCache(createDocResult);
            // This is empty for a zero-byte update, because the base class completes it at once
            // through Close using the update path.
            createDocResult.RegionHash = hashKey;



            // The file returned is the record as read before the new version was added, together
            // with the authenticated user.
            DocResult docResult = new DocResult
            {
                CreateDocResult = createDocResult,
                File = file,
                User = user
            };
            return docResult;
        }
    }
}
