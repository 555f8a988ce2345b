/*
 * Shared base for the region upload operations that issue an upload credential, finish it and roll
 * it back. The constructor resolves the caller's token, which may be an impersonation session for
 * an external code, and creates any missing folders along the requested path. Subclasses then
 * implement CreateDocInfo. There they call CreateFileStorageAndEntityInfo and
 * SetCreateDocResultCache, which stores the full credential in the static RegionCache under a
 * random key. The static Close, CheckSecondPass, UndoCreateFile and UndoOperation methods later
 * find that credential by the same key, so they depend on the entry still being present. A Close
 * that succeeds removes the entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using MelvoZa;
using MelvoZa.Api.Document;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Common.Watermark;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.Core;
using MelvoZa.Website.OrgService;
using MelvoZa.Website.NotifyDto;
using MelvoZa.Website.SysConfigDto;
using System.Security.Cryptography;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using Newtonsoft.Json;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    /// <summary>
    /// 文件区域存储操作抽象类
    /// </summary>
    public abstract class RegionDocOperationBase
    {
        #region 静态属性&字段

        /// <summary>
        /// 上传凭证缓存
        /// </summary>
        public static EDoc2CacheManager RegionCache = new EDoc2CacheManager(new CacheConfig()
        {
            CacheName = "RegionDocOperationCache",
            Appendonly = true,
            EnableCSC =true,   //启用三级缓存
        });

        #endregion

        #region 属性


        /// <summary>
        /// 上传参数
        /// </summary>
        protected RegionUploadParameter Parameter { get; set; }

        /// <summary>
        /// token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 是否模拟登录
        /// </summary>
        public bool Impersonating { get; set; }

        /// <summary>
        /// 存储文档时的指定目录ID
        /// </summary>
        public int ParentFolderId { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        public int FileId { get; protected set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parameter">上传参数</param>
        public RegionDocOperationBase(RegionUploadParameter parameter)
        {
            // Parameter is stored first and the token is resolved before the folder, because
            // creating missing folders needs that token. Subclass constructor bodies run after
            // this one, so Token and ParentFolderId are already set when CreateDocInfo runs.
            this.Parameter = parameter;
            var tokenResult = GetToken(parameter.Code);

            var token = tokenResult.token;
            // Only the deepest folder is kept; the root value returned alongside it is not needed
            // here.
            var folderId = GetOrCreateParentFolder(token, parameter.FolderId, parameter.FullPath).parentFolderId;
            this.Token = token;
            this.Impersonating = tokenResult.isImpersonate;
            this.ParentFolderId = folderId;

        }

        #endregion

        #region 抽象方法

        /// <summary>
        /// 创建凭证
        /// </summary>
        /// <param name="availableSizes">返回用户的可用空间</param>
        /// <returns></returns>
        public abstract DocResult CreateDocInfo(out long availableSizes);

        /// <summary>
        /// Separator used to split FullPath into one folder name per level.
        /// </summary>
        private const string _delimiter = "/";

        #endregion

        #region 公共方法

        #region  创建区域存储的元数据和数据源记录信息

        /// <summary>
        /// 创建区域存储的元数据和数据源记录信息
        /// </summary>
        /// <param name="fileVer"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected EDoc2FileStorageInfo CreateFileStorageAndEntityInfo(IEDoc2FileVer fileVer, RuleStorageResult result)
        {

            // The record takes version id, name and size from the file version, and region,
            // storage id and platform from the rule result.
            var fileStorageInfo = new EDoc2FileStorageInfo
            {
                FileVerId = fileVer.File_VerId,
                RegionId = result.RegionId,
                FileStorageType = FileStorageType.File,
                FileName = fileVer.File_VerName,
                FileSize = fileVer.File_Size,
                StorageId = result.StorageId,
                StoragePlatform = result.StoragePlatform
            };

            // The record is passed by ref: FileEntityId and StoragePath, which callers read from
            // the returned object, are not set above, so they come from this call. Any non-zero
            // result is thrown as its numeric code.
            var nResult = WebsiteUtility.Instance.FDFSManagement.CreateFileStorageAndEntityInfo(ref fileStorageInfo);
            if (nResult != 0)
            {
                throw new Exception(nResult.ToString());
            }
            return fileStorageInfo;
        }

        #endregion

        #region 得到凭证缓存的token信息

        /// <summary>
        /// 得到凭证缓存的token信息
        /// </summary>
        /// <param name="code">外链code</param>
        /// <returns></returns>
        protected (string token, bool isImpersonate) GetToken(string code)
        {
            string token;
            // Without an external code, the posted form value "token" is preferred and the current
            // session token is the fallback. Either way the operation is not impersonating.
            if (string.IsNullOrEmpty(code))
            {
                token = PageHelper.GetFormValue("token", "");
                if (string.IsNullOrEmpty(token))
                {
                    token = WebsiteUtility.CurrentUserToken;
                }
                return (token, false);
            }
            // With an external code, an impersonation session is opened for that code and the
            // client host address. Its token becomes the operation token and the flag is set to
            // true, so that Close later ends that session.
            var nResult = ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out token);
            return (token, true);
        }

        #endregion

        #region 获取目标目录

        /// <summary>
        /// 获取目标目录,如果路径中的文件夹不存在,则自动创建.
        /// </summary>
        /// <param name="token">token值</param>
        /// <param name="folderId">首级文件夹ID</param>
        /// <param name="fullPath">相对路径 </param>
        /// <returns></returns>
        protected (int rootFolderId, int parentFolderId) GetOrCreateParentFolder(string token, int folderId, string fullPath)
        {
            // An empty path means the given folder is the target, and no folder service call is
            // made.
            if (string.IsNullOrEmpty(fullPath))
            {
                return (folderId, folderId);
            }
            else
            {

                // The path is URL-decoded once before splitting, so "a%2Fb" becomes "a/b" and
                // yields two levels.
                fullPath = HttpUtility.UrlDecode(fullPath);
                var parentFolderId = folderId;
                var nResult = 0;
                foreach (var folderName in fullPath.Split(_delimiter))
                {
                    // Leading, trailing or doubled slashes produce empty segments that are
                    // skipped, so "/a//b/" resolves a and then b, each inside the previous level.
                    if (string.IsNullOrEmpty(folderName))
                    {
                        continue;
                    }
                    bool existed;
                    var id = WebsiteUtility.Instance.DocumentManagement.ExistsFolder(token, parentFolderId, folderName,
                        out existed);
                    if (existed)
                    {
                        // A folder reported as existing but with a non-positive id is treated as a
                        // failure rather than descended into.
                        if (id > 0)
                        {
                            parentFolderId = id;
                        }
                        else
                        {
                            throw new Exception(((int)DMSErrors.GetOrCreateParentFolderFail).ToString());
                        }
                    }
                    else
                    {
                        MelvoZa.Document.IEDoc2Folder createdFolder;
                        // The missing level is created inside the current parent, and the descent
                        // continues from the new folder.
                        nResult = WebsiteUtility.Instance.DocumentManagement.CreateFolder(token, parentFolderId, folderName, "", 0L, 0L, 0L, "", string.Empty, 0, out createdFolder, "");
                        // These two specific results are rethrown as fixed error codes before the
                        // general handling below.
                        if (nResult == 7)
                        {
                            throw new Exception(815.ToString());
                        }
                        if (nResult == 5)
                        {
                            throw new Exception(816.ToString());
                        }
                        // When creation reports a same-named object, the folder is looked up again
                        // and used if found, so the walk still reaches its target.
                        if (nResult == (int)DMSErrors.DuplicatedObject) //同名文件目录
                        {
                            id = WebsiteUtility.Instance.DocumentManagement.ExistsFolder(token, parentFolderId, folderName,
                                out existed);
                            if (id > 0)
                            {
                                parentFolderId = id;
                            }
                            else
                            {
                                throw new Exception(((int)DMSErrors.DuplicatedObject).ToString());
                            }
                        }
                        else if (nResult != (int)DMSErrors.Success)
                        {
                            throw new Exception(nResult.ToString());
                        }
                        else
                        {
                            parentFolderId = createdFolder.FolderId;
                        }
                    }
                }
                // The first value is always the starting folderId; the second is the deepest
                // folder reached.
                return (folderId, parentFolderId);
            }
        }

        /// <summary>
        /// Returns null when the result has no file. Otherwise it copies the identifying and
        /// version fields and adds the permission mask computed for the result's user over that
        /// file, so User must be set whenever File is.
        /// </summary>
        internal static MelvoZa.Dto.File.EDoc2FileDTO BuildFileDTO(DocResult docResult)
        {
            var file = docResult.File;
            var user = docResult.User;
            MelvoZa.Dto.File.EDoc2FileDTO fileDTO = null;
            if (file != null)
            {
                fileDTO = new MelvoZa.Dto.File.EDoc2FileDTO
                {
                    FileId = file.FileId,
                    FileCreateTime = file.FileCreateTime,
                    FileModifyTime = file.FileModifyTime,
                    FileLastVerNumStr = file.FileLastVerNumStr,
                    FileLastVerId = file.FileLastVerId,
                    FileCurCode = file.FileCurCode,
                };
                var retCode = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(user.IdentityId, file, out int permission, "");
                fileDTO.Permission = permission;
            }
            return fileDTO;
        }
        #endregion

        #region 保存凭证

        /// <summary>
        /// 保存凭证,并返回存储的key
        /// </summary>
        /// <param name="createDocResult">上传参数</param>
        /// <returns></returns>
        protected string SetCreateDocResultCache(CreateDocResult createDocResult)
        {
            // A zero-byte upload has nothing to transfer. It is completed at once through Close
            // with an empty key and the credential's own token, nothing is cached, and an empty
            // string is returned.
            if (createDocResult.FileSize == 0)
            {
                RegionDocOperationBase.Close(createDocResult,string.Empty, createDocResult.Token);
                return string.Empty;
            }

            // Only the routing and storage fields that a storage endpoint needs are copied into
            // the encoded payload; the token and the operator stay server-side.
            var hashInfo = new MelvoZa.Region.RegionHashInfo
            {
                FileId = createDocResult.FileId,
                FileSize = createDocResult.FileSize,
                FileVerId = createDocResult.FileVerId,
                IsUpdate = createDocResult.IsUpdate,
                RegionUrl = createDocResult.RegionUrl,
                ParentFolderId = createDocResult.ParentFolderId,
                RegionId = createDocResult.RegionId,

                FileEntityId = createDocResult.FileEntityId,
                StoragePath = createDocResult.StoragePath,
                StoragePlatform = createDocResult.StoragePlatform,
                StorageId = createDocResult.StorageId,
                IsCheckOut = createDocResult.IsCheckOut,
            };
            var json = JsonConvert.SerializeObject(hashInfo);
            // Format "N" gives 32 hex digits without dashes, so the key itself never contains the
            // "|" used as a separator below.
            var hashKey = Guid.NewGuid().ToString("N");

            var buff = MelvoZa.Common.Cryptography.EncodingToBase64(json);
            // The full credential is cached for three days from now. The returned value is
            // "key|base64(json)": the key locates the cached credential, and the suffix carries
            // the routing data.
            RegionCache.Add(hashKey, createDocResult, new ExpirationCacheDependency(DateTime.Now.AddDays(3)));
            return hashKey + "|" + buff;
        }

        #endregion

        #region 关闭接口

        /// <summary>
        /// 关闭接口-适合直接上传
        /// </summary>
        /// <param name="createDocResult">上传参数</param>
        /// <param name="regionHashKey">上传凭证</param>
        /// <param name="userToken">如果外链不为空,使用上传凭证中的token.否则使用此token</param>
        /// <returns></returns>
        public static (int nResult, string message) Close(CreateDocResult createDocResult, string regionHashKey, string userToken)
        {
            var errMsg = string.Empty;
            var code = createDocResult.Code;
            var token = string.Empty;
            // The stored token is used when the upload came through an external code or when no
            // userToken was supplied; otherwise userToken wins. For example, with Code empty and
            // userToken "u1", "u1" is used.
            if (!string.IsNullOrEmpty(code) || string.IsNullOrEmpty(userToken))
            {
                token = createDocResult.Token;
            }
            else
            {
                token = userToken;
            }
            var isUpdate = createDocResult.IsUpdate;
            var fileId = createDocResult.FileId;
            var fileSize = createDocResult.FileSize;
            var strategy = createDocResult.Strategy;
            var masterFileId = createDocResult.MasterFileId;
            var remark = createDocResult.FileRemark;
            var fileVerId = createDocResult.FileVerId;
            var regionId = createDocResult.RegionId;
            var nResult = (int)DMSErrors.Success;
            var isCheckOut = createDocResult.IsCheckOut;
            try
            {
                // A first upload is finished through the publish-code completion when the
                // credential has a code, and otherwise through the region completion.
                if (!isUpdate)
                {
                    if (!string.IsNullOrEmpty(code))
                    {
                        //外链上传
                        nResult = WebsiteUtility.Instance.EDoc2FileVerManagement.CompletePublsh(
                            token, true, fileSize, fileVerId, code);
                    }
                    else
                    {
                        //系统内置客户端
                        nResult = WebsiteUtility.Instance.EDoc2FileVerManagement.Complete(
                            token, true, fileSize, fileVerId, regionId);
                    }
                }
                else
                {
                    //更新,如若是主文件覆盖创建新版本
                    if (masterFileId > 0)
                    {
                        //附件-调用WCF服务接口
                        if (!string.IsNullOrEmpty(PageHelper.GetQueryStringValue("code", "")))
                        {
                            // For an attachment update, the branch depends on the current
                            // request's "code" query value, while the code handed on is the one
                            // stored in the credential.
                            nResult = WebsiteUtility.Instance.EDoc2FileVerManagement.CompletePublsh(
                                token, true, fileSize, fileVerId, code);
                        }
                        else
                        {
                            nResult = WebsiteUtility.Instance.EDoc2FileVerManagement.Complete(
                                token, true, fileSize, fileVerId, regionId);
                        }
                    }
                    else
                    {
                        //添加文件的附注信息
                        DateTime? modifyDate = null;
                        // A client-supplied modification time is used only when FileModifyTimeFrom
                        // is 1; otherwise modifyDate stays null.
                        if (WebsiteUtility.InstanceConfig.FileModifyTimeFrom == 1)
                        {
                            if (createDocResult.LastModifiedDate != null)
                            {
                                modifyDate = createDocResult.LastModifiedDate;
                            }
                        }

                        EdocFileVerUpdateStrategy strategyCode = EdocFileVerUpdateStrategy.Default;
                        // The match is exact and case-sensitive: "minorUpgrade" maps to
                        // MinorUpgrade, while "MinorUpgrade", null or any unknown text leaves
                        // Default.
                        switch(strategy)
                        {
                            case "overlayLatestVersion":
                                strategyCode = EdocFileVerUpdateStrategy.OverlayLatestVersion;
                                break;
                            case "minorUpgrade":
                                strategyCode = EdocFileVerUpdateStrategy.MinorUpgrade;
                                break;
                            case "majorUpgrade":
                                strategyCode = EdocFileVerUpdateStrategy.MajorUpgrade;
                                break;
                            case "publishMajorVersion":
                                strategyCode = EdocFileVerUpdateStrategy.PublishMajorVersion;
                                break;
                        }

                        // The source version id from the credential is passed as well, so a
                        // version based on a checked-out or authorised copy is completed against
                        // it.
                        nResult = WebsiteUtility.Instance.DocumentManagement.CompleteFileverForStrategyUpdate(
                            token,
                            fileId,
                            fileVerId,
                            fileSize,
                            strategyCode,
                            null,
                            code,
                            remark,
                            modifyDate,
                            createDocResult.SourceFileVerId
                            );
                    }
                }
                //注销代理用户
                if (nResult == (int)DMSErrors.Success && createDocResult.Impersonating && !string.IsNullOrEmpty(token))
                {
                    // The impersonation session is ended only after a successful completion and
                    // only when a token is present.
                    WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a Fail result carrying its message, so callers always
                // receive a tuple rather than an exception. The log line includes the version id.
                errMsg = ex.Message;
                nResult = (int)DMSErrors.Fail;
                LogManager.Error("Close", ex.Message + "--fileVerId=" + fileVerId.ToString(), ex.ToString());
            }
            if (fileSize > 0)
            {
                // The cached credential is dropped only when bytes were expected and the outcome
                // is success or UploadFailCheckSizeFail. Other failures keep the entry so that a
                // later Close(key, token) can find it again.
                if (nResult == (int)DMSErrors.Success || nResult == (int)DMSErrors.UploadFailCheckSizeFail)
                {
                    RegionCache.Remove(regionHashKey);
                }
            }
            return (nResult, errMsg);
        }

        /// <summary>
        /// 关闭接口-适合join
        /// </summary>
        /// <param name="regionHashKey"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static (int nResult, string message) Close(string regionHashKey, string token)
        {
            var errMsg = string.Empty;
            // An empty key and a missing or expired cache entry both return
            // RegionHashKeyCanNotBeNull with an empty message.
            if (string.IsNullOrEmpty(regionHashKey))
            {
                return ((int)DMSErrors.RegionHashKeyCanNotBeNull, errMsg);
            }
            else
            {
                var obj = RegionCache[regionHashKey];
                if (obj == null)
                {
                    return ((int)DMSErrors.RegionHashKeyCanNotBeNull, errMsg);
                }
                else
                {
                    return Close(obj as CreateDocResult, regionHashKey, token);
                }
            }
        }

        #endregion

        #region 秒传

        /// <summary>
        /// 实现秒传的功能
        /// </summary>
        /// <param name="regionHashKey"></param>
        /// <param name="fileMd5"></param>
        /// <returns></returns>
        public static bool CheckSecondPass(string regionHashKey, string fileMd5)
        {
            //从缓存中获取已创建的文档版本对象
            var obj = RegionCache[regionHashKey];
            // Returns false when no credential is cached under the key. Otherwise it tries to
            // satisfy the upload with content already stored in the same region under the same
            // MD5, so that no bytes need to be transferred.
            if (obj == null)
            {
                return false;
            }
            var createDocResult = obj as CreateDocResult;
            var fileId = createDocResult.FileId;
            var region = createDocResult.RegionId;
            var isUpdate = createDocResult.IsUpdate;
            var fileVerId = createDocResult.FileVerId;
            var token = createDocResult.Token;
            var fileSize = createDocResult.FileSize;
            //查找已存储的文件元信息
            var regionType = createDocResult.StoragePlatform;
            WebsiteUtility.Instance.FDFSManagement.GetFileEntityInfoByFileMd5AndAreaId(fileMd5,region, out List<EDoc2FileEntityInfo> list);
            // No stored entity with this MD5 in the credential's region means the client must
            // upload normally.
            if (list == null || list.Count == 0)
            {
                return false;
            }

            try
            {
                //判断区域中是否存在此文件
                //查找指定的文件版本存储记录
                WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, region, out EDoc2FileStorageInfo info);
                // The version's pending storage record must exist and must declare the same size
                // as the credential, as a guard against an MD5 match on differing content length.
                if (info == null || info.FileSize != fileSize)
                {
                    return false;
                }
                var currentFAPath = info.StoragePath;
                var oldEntityId = info.FileEntityId;
                var currentFAStorageId = info.StorageId;

                // Only the first matching entity is considered; other matches are ignored.
                EDoc2FileEntityInfo fileEntity = list[0];
                var entityId = fileEntity.FileEntityId;
                var faPath = fileEntity.StoragePath;

                IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, WebsiteUtility.Instance);
                FAInput fileAgentInput = new FAInput(0, FileStorageType.File, new RuleStorageResult
                {
                    RegionId = createDocResult.RegionId,
                    RegionUrl = createDocResult.RegionUrl,
                    RegionType = createDocResult.RegionType,
                    StoragePlatform = fileEntity.StoragePlatform,
                    StorageId = fileEntity.StorageId,
                }, "");
                // The candidate's physical existence is confirmed on its own storage platform.
                // Result blocks this call until the check finishes.
                var faResult = fileAgent.FileExistsAsync(fileAgentInput, fileEntity.StoragePath).Result;
                if (!faResult.IsSuccess || !faResult.FileExists)
                {
                    return false;
                }
                //更新EntityId 完成秒传
                WebsiteUtility.Instance.FDFSManagement.UpdateFileStorageInfoEntityId(fileVerId, region, entityId);

                //异步删除老entityid 及其空间
                if (!string.IsNullOrEmpty(currentFAPath))
                {
                    // The entity previously assigned to the version is deleted in the background,
                    // and its errors are swallowed, so the true result does not depend on that
                    // cleanup.
                    Task.Factory.StartNew(() => {
                        try
                        {
                            WebsiteUtility.Instance.FDFSManagement.DeleteFileEntityInfoAndEntity(token, new List<string> { oldEntityId });
                        }
                        catch (Exception) { }
                    });
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure during the lookup, the existence check or the repointing is reported
                // as false, so the caller falls back to a normal upload.
                return false;
            }
        }

        #endregion

        #region 头信息秒传

        /// <summary>
        /// 判断是否秒传
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="headMd5"></param>
        /// <returns></returns>
        public static bool IsExistsHeadMd5(int regionId, string headMd5)
        {
            var isMd5Exists = false;
            try
            {
                // Service errors are swallowed, so a failed lookup reads as false.
                WebsiteUtility.Instance.FDFSManagement.IsExistsByHeadMd5AndAreaId(headMd5, regionId, ref isMd5Exists);
            }
            catch (Exception) { }
            return isMd5Exists;
        }
        #endregion

        #endregion

        #region 撤回上传接口

        /// <summary>
        /// 撤销创建文件
        /// </summary>
        /// <param name="regionHashKey">上传凭证</param>
        /// <returns></returns>
        public static int UndoCreateFile(string regionHashKey)
        {
            var nReslut = 0;
            var obj = RegionCache[regionHashKey];
            // A missing or expired credential returns 0 without calling any service.
            if (obj == null)
            {
                nReslut = 0;
                return nReslut;
            }
            var createDocResult = obj as CreateDocResult;

            // Only a first upload is undone. Updates, and credentials without a positive file id,
            // return 0 unchanged.
            if (createDocResult != null && !createDocResult.IsUpdate)
            {
                var fileId = createDocResult.FileId;
                var token = createDocResult.Token;

                if (fileId > 0)
                {
                    // The undo result code is returned as it comes from the document service.
                    nReslut = WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(token, fileId);
                }
            }
            return nReslut;
        }

        /// <summary>
        /// UndoCreateFile的增强版本，新增撤销检出功能
        /// </summary>
        /// <param name="regionHashKey"></param>
        public static void UndoOperation(string regionHashKey)
        {
            // Returns nothing and ignores every service result. A created file is removed, while
            // an update has its file's checked-out version released through the admin undo call.
            var obj = RegionCache[regionHashKey];
            if (obj == null)
            {
                return;
            }

            var createDocResult = obj as CreateDocResult;
            if (createDocResult != null)
            {
                var token = createDocResult.Token;
                var fileId = createDocResult.FileId;

                if (fileId > 0)
                {
                    if (!createDocResult.IsUpdate)
                    {
                        // 撤销新建文档
                        WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(token, fileId);
                    }
                    else
                    {
                        // 撤销检出状态
                        WebsiteUtility.Instance.EDoc2FileManagement.AdminUndoCheckedOutFileVersion(token, fileId);
                    }
                }
            }
        }

        #endregion
    }
}
