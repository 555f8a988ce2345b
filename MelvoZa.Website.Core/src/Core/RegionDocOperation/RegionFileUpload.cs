/*
 * Creates the document record for an upload into a region and returns it with the user and a
 * cached creation result. CreateDocInfo checks the publish permission for a tree code, asks the
 * storage rule service for a region and storage, and resolves the token to a user. It then creates
 * the file record through CreateFile, adds storage and entity info, and caches a CreateDocResult.
 * CreateFile handles the name-conflict result 610 by renaming through BuildNewFileName, undoing a
 * leftover record, or throwing RegionDocOperationException. Most failures surface as a plain
 * Exception whose message is the numeric code.
 */
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Website;
using MelvoZa.Data;
using HDF.Core.Utility.Conversion;
using Newtonsoft.Json;
using System;
using MelvoZa.Region;
using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    internal class RegionFileUpload : RegionDocOperationBase
    {
        public RegionFileUpload(RegionUploadParameter parameter)
        : base(parameter) { }

        public override DocResult CreateDocInfo(out long availableSizes)
        {
            //第一步  获取文件所在的区
            if (!string.IsNullOrEmpty(Parameter.Code))
            {
                var parentIdIndex = Parameter.Code.Substring(0, 1).ToUpper();
                var permission = 0;
                //获取文件路径许可
                IEDoc2FilePublish fileInfo;
                var getPublishInfoNRes = WebsiteUtility.Instance.DocumentManagement
                    .GetFilePublisInfoByCode(Parameter.Code, out fileInfo);
                // With no publish record, permission stays 0 and the check below fails.
                if (fileInfo != null)
                {
                    permission = fileInfo.Publish_Permission;
                }
                // The bit with value 4 must be set: 6 (binary 110) passes, while 3 (binary 011)
                // fails and is reported as code 5.
                if ((permission & 4) != 4)
                {
                    throw new Exception(5.ToString());
                }
            }
            RuleStorageResult ruleResult;
            var getUploadRuleNRes = WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult
                (Token, ParentFolderId, 0, Parameter.FileSize, false, 0, out ruleResult);
            // Any nonzero return or any code other than Success fails. ManySys reports the DMS
            // error code; every other failure reports the rule code itself.
            if (getUploadRuleNRes != 0 || ruleResult.RuleStorageCode != RuleStorageCode.Success)
            {
                if (ruleResult.RuleStorageCode == RuleStorageCode.ManySys)
                {
                    throw new Exception(Convert.ToString(ruleResult.DmsErrorCode));
                }
                throw new Exception(Convert.ToString(ruleResult.RuleStorageCode));
            }
            // An empty token and an unknown user are both reported as code 4.
            if (string.IsNullOrEmpty(Token))
            {
                throw new Exception(4.ToString());
            }
            var user = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(Token);
            if (user == null)
            {
                throw new Exception(4.ToString());
            }
            var operatorId = user.IdentityId;
            var extName = System.IO.Path.GetExtension(Parameter.FileName);
            //第二步信息入库，包括文件信息，有文件存储（有文件下载），文件存储信息，文件存储关系，对像实体信息
            var file = CreateFile(ruleResult, operatorId, user, extName, out availableSizes);

            FileId = file.FileId;
            var fileVerId = file.FileLastVerId;
            // Version record for the new file's last version. It is passed to
            // CreateFileStorageAndEntityInfo, whose result fills the storage fields below.
            var fileVer = new IEDoc2FileVer
            {
                File_Size = Parameter.FileSize,
                File_VerId = fileVerId,
                File_VerName = file.FileName,
                File_Id = file.FileId,
                File_VerExtName = extName
            };
            var addRes = CreateFileStorageAndEntityInfo(fileVer, ruleResult);
            var createDocResult = new CreateDocResult
            {
                OperatorId = operatorId,
                RegionId = ruleResult.RegionId,
                RegionType = ruleResult.RegionType,
                RegionUrl = ruleResult.RegionUrl,
                IsIntranet = ruleResult.IsIntranet,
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
                FileEntityId = addRes.FileEntityId,
                StoragePath = addRes.StoragePath,
                StoragePlatform = addRes.StoragePlatform,
                StorageId = ruleResult.StorageId
            };
            // The hash returned by the cache call becomes RegionHash on the returned result.
            var hash = SetCreateDocResultCache(createDocResult);
            createDocResult.RegionHash = hash;
            return new DocResult
            {
                CreateDocResult = createDocResult,
                File = file,
                User = user
            };
        }

        /// <summary>
        /// Returns the created file or throws; each retry calls this method again with the same
        /// rule result and user.
        /// </summary>
        private IEDoc2File CreateFile(RuleStorageResult ruleResult, int operatorId, UserInfo user, string extName, out long availableSizes)
        {
            IEDoc2File file = null;
            var secLevel = 0;
            //开启涉密版，则使用用户所属密级，否则为0
            if (WebsiteUtility.Instance.InstanceConfiguration.SecretEdition)
            {
                // The security level comes from the user only in the secret edition; otherwise it
                // is 0.
                secLevel = user.SecLevel;
            }
            var createRes = WebsiteUtility.Instance.DocumentManagement.CreateFile
                (ruleResult.RegionId, operatorId, user.Name, ParentFolderId, Parameter.FileName, Parameter.FileRemark, ""
                , extName, Parameter.ContentType, secLevel, Parameter.FileSize, false, 2, Parameter.LastModifiedDate, out file, out availableSizes);
            if (createRes != 0)
            {
                // A 610 without the existing file's record is reported like any other code.
                if (createRes == 610)
                {
                    if (file != null)
                    {
                        long retryAvailableSizes;
                        // The same name is held by another operator's record in state 2, so a free
                        // (n) name is chosen, stored in Parameter.FileName, and creation is tried
                        // again.
                        if (file.FileCreateOperator != operatorId && file.FileState == 2)
                        {
                            //先重命名文件，再创建
                            var name = BuildNewFileName(Parameter.FileName, 1);
                            Parameter.FileName = name;
                            return CreateFile(ruleResult, operatorId, user, extName, out retryAvailableSizes);
                        }
                        else if (file.FileState == 2)
                        {
                            //删除原记录
                            createRes = WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(Token, file.FileId);
                            // A state-2 record from the same operator is undone and creation
                            // retried with the unchanged name; a failed undo is reported by its code.
                            if (createRes != 0)
                            {
                                throw new Exception(Convert.ToString(createRes));
                            }
                            return CreateFile(ruleResult, operatorId, user, extName, out retryAvailableSizes);
                        }
                        else
                        {
                            // A conflicting file in any other state is reported as 610, with its
                            // ID as JSON in ErrorInfo, for example {"fileId":42}.
                            var json = JsonConvert.SerializeObject(new
                            {
                                fileId = file.FileId
                            });
                            throw new RegionDocOperationException(610.ToString()
                                , 610, json);
                        }
                    }
                    throw new Exception(Convert.ToString(createRes));
                }
                else
                {
                    throw new Exception(Convert.ToString(createRes));
                }
            }
            return file;
        }
        //重命名并添加后缀名称
        string BuildNewFileName(string oldFileName, int number)
        {
            // Examples: report.docx becomes report(1).docx, README becomes README(1), and a.b.c
            // becomes a.b(1).c because the last dot is used.
            var newName = string.Empty;
            var index = oldFileName.LastIndexOf(".");
            if (index > -1)
            {
                newName = oldFileName.Substring(0, index)
                + string.Format("({0})", number) + oldFileName.Substring(index);
            }
            else
            {
                newName = oldFileName + string.Format("({0})", number);
            }
            // While the name exists in the parent folder, the number rises by one. Each attempt
            // starts again from oldFileName, so report(1).docx is followed by report(2).docx and
            // not report(1)(1).docx.
            if (WebsiteUtility.Instance.EDoc2Managers.EDoc2FileManager.ExistsFileName(ParentFolderId, newName) > 0)
            {
                return BuildNewFileName(oldFileName, (number + 1));
            }
            return newName;
        }
    }
    /// <summary>
    /// 已创建的文档结果
    /// </summary>
    public class DocResult
    {
        /// <summary>
        /// Bundle returned by CreateDocInfo: the cached creation result, the authenticated user and
        /// the created file record.
        /// </summary>
        public CreateDocResult CreateDocResult { get; set; }
        public UserInfo User { get; set; }
        public IEDoc2File File { get; set; }
    }
    /// <summary>
    /// Serializable summary of a file's ID, times and latest version.
    /// </summary>
    [Serializable]
    public class EDoc2FileDTO
    {
        public int FileId { get; set; }
        public DateTime FileModifyTime { get; set; }
        public DateTime FileCreateTime { get; set; }


        public string FileLastVerNumStr { get; set; }
        public int FileLastVerId { get; set; }
        /// <summary>
        /// 暂不更新该字段
        /// </summary>
        public int Permission { get; set; }

        /// <summary>
        /// 版本编号
        /// </summary>
        public string FileCurCode { get; set; }
    }
}
