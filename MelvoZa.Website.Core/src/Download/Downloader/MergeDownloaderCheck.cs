/*
 * Runs the server-side checks for a download request and builds one download entry per file, each
 * with its storage location. Check() creates a DownloaderCheckBase through GetCheckDownloader and
 * drives it in a fixed order: token setup, token check, parameter check, permission check, then
 * GetRule. Each step returns 0 on success, and any other value stops the chain. The file and
 * folder IDs come from the base checker's parameter check, and folders are walked recursively into
 * files. PublishDownloaderCheck and ShareDownloaderCheck override individual steps of the base
 * checker for publish links and share codes, and AttachmentDownloader returns an
 * AttachmentDownloadInfo as its download description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Document;
using MelvoZa.ESProvider.Log;
using MelvoZa.FDFS;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using MelvoZa.Common;
using MelvoZa.Downloader.Model;
using MelvoZa.Package.Log;

namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// Wraps a DownloaderCheckBase and copies its token and IDs into its own fields. The steps must
    /// run through Check(), because GetRule and the Zip* helpers read Token, FileIds and FolderIds,
    /// which are only filled by the earlier steps.
    /// </summary>
    public class MergeDownloaderCheck
    {
        /// <summary>
        /// Copied from the inner checker by InitToken and passed to every storage and document
        /// lookup afterwards.
        /// </summary>
        protected string Token;
        protected int FileVerId;
        protected List<int> FileIds = new List<int>();
        protected List<int> FolderIds = new List<int>();
        /// <summary>
        /// Read from WebsiteUtility when the object is constructed, not when Check runs.
        /// </summary>
        protected string UserHostAddress = WebsiteUtility.UserHostAddress;

        /// <summary>
        /// Set only at the start of Check(), so calling InitToken, ParamsCheck or GetRule before
        /// Check() has nothing to delegate to.
        /// </summary>
        private DownloaderCheckBase DownloaderCheck;

        /// <summary>初始化令牌，获取Token</summary>
        /// <returns>返回结果为0时即成功,大于0时失败.</returns>
        internal int InitToken()
        {
            int nResult = DownloaderCheck.InitToken();
            // The token is copied even when nResult is non-zero, so Token reflects whatever the
            // inner checker produced.
            this.Token = DownloaderCheck.Token;
            return nResult;
        }

        /// <summary>参数检查（安全传输获取传输规则）</summary>
        /// <returns>返回结果为0时即成功,大于0时失败.</returns>
        protected int GetRule(int requiredPermission, out MergeDownLoadCheckResult downLoadCheckResult)
        {
            // The result object is created before any branching, so the out value is non-null even
            // when a non-zero code is returned.
            downLoadCheckResult = new MergeDownLoadCheckResult();
            int nResult = 0;
            // With any folder IDs present, the folders are expanded and the loose files are added
            // as well, and a file that fails to build is silently skipped. In this branch nResult
            // stays 0 until the storage-rule stage.
            if (this.FolderIds.Count > 0)
            {
                this.ZipRootFolderList(this.FolderIds, requiredPermission, downLoadCheckResult);
                this.ZipRootFileList(this.FileIds, requiredPermission, downLoadCheckResult);
            }
            else if (this.FileIds.Count == 1)
            {
                MergeDownloadDocInfo downloadDocInfo;
                // A single requested file reports its own build error directly to the caller.
                nResult = this.BulidDownloadDocInfo(requiredPermission, this.FileIds[0], out downloadDocInfo);
                if (nResult != 0)
                {
                    return nResult;
                }
                downLoadCheckResult.DownloadDocInfos.Add(downloadDocInfo);
            }
            else
            {
                // With several files and no folders, the first failing file stops the loop and its
                // code is returned below. The entries added so far are left in the result, but
                // Check drops the result on a non-zero code.
                foreach (var fileId in this.FileIds)
                {
                    MergeDownloadDocInfo downloadDocInfo;
                    nResult = this.BulidDownloadDocInfo(requiredPermission, fileId, out downloadDocInfo);
                    if (nResult != 0)
                    {
                        break;
                    }
                    downLoadCheckResult.DownloadDocInfos.Add(downloadDocInfo);
                }
            }
            // Only the direct-file branches can set nResult before this point, so the folder
            // branch always reaches the storage-rule stage.
            if (nResult != 0)
            {
                return nResult;
            }
            if (downLoadCheckResult.DownloadDocInfos.Count > 0)
            {
                // Read once before the loop, because it decides for every file whether a cached
                // hash is built.
                bool isDirectConnectionStorage = WebsiteUtility.InstanceConfig.DirectConnectionObjectStorage;
                foreach (var file in downLoadCheckResult.DownloadDocInfos)
                {
                    RuleStorageService.RuleStorageResult ruleResult;
                    // The storage rule is resolved per file version under the caller's token. It
                    // supplies the region, platform and storage ID copied onto the entry below.
                    WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(this.Token, file.FileVerId, out ruleResult);
                    // A rule failure is recorded on that file and the loop continues. nResult is
                    // not reset by later successful files, so GetRule returns the code of the last
                    // failing file, and Check then returns no result at all.
                    if (ruleResult.RuleStorageCode != RuleStorageService.RuleStorageCode.Success)
                    {
                        if (ruleResult.RuleStorageCode == RuleStorageService.RuleStorageCode.DmsError)
                        {
                            nResult = ruleResult.DmsErrorCode;
                        }
                        else
                        {
                            LogManager.Info($"MergeDownloaderCheck-GetRule-fileVerID={file.ToString()}-{ruleResult.RuleStorageCode.ToString()}");
                            // Every rule failure other than an error passed through from the
                            // document service is logged and mapped to the single code 4215.
                            nResult = 4215;
                        }
                        file.nResult = nResult;
                        continue;
                    }
                    file.IsIntranet = ruleResult.IsIntranet;
                    file.NeedMessage = true;
                    file.ObjectId = "";
                    file.RegionId = ruleResult.RegionId;
                    file.RegionType = ruleResult.RegionType;
                    file.StoragePlatform = ruleResult.StoragePlatform;
                    file.RequiredPermission = requiredPermission;
                    file.RegionUrl = ruleResult.RegionUrl;
                    file.StorageId = ruleResult.StorageId;
                    // Only non-FDFS storage needs an object path. It is looked up by version and
                    // region and left empty when no storage info is found.
                    if (file.StoragePlatform != StoragePlatform.FDFS)
                    {
                        EDoc2FileStorageInfo fileStorageInfo;
                        WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(file.FileVerId, file.RegionId, out fileStorageInfo);
                        file.ObjectId = fileStorageInfo != null ? fileStorageInfo.StoragePath : "";
                    }
                    var hash = string.Empty;
                    // The cached hash is built for FDFS files, and for every platform when direct
                    // connection to object storage is off. Otherwise RegionHash stays empty.
                    if (file.StoragePlatform == StoragePlatform.FDFS || !isDirectConnectionStorage)
                    {
                        // A fresh GUID in "N" format (32 hex digits, no dashes) is used as the
                        // cache key, so each file and each request gets its own entry.
                        string key = Guid.NewGuid().ToString("N");
                        DownLoadCheckResult downloadInfo = new DownLoadCheckResult()
                        {
                            RegionId = file.RegionId,
                            RegionType = file.RegionType,
                            RegionUrl = file.RegionUrl,
                            IsCompressed = false,
                            Impersonating = false,
                            NeedMessage = true,
                            RegionHash = hash,
                            RequiredPermission = requiredPermission,
                            Token = this.Token,
                        };
                        downloadInfo.DownloadDocInfos.Add(new DownloadDocInfo()
                        {
                            ContentType = file.ContentType,
                            FileId = file.FileId,
                            FileName = file.FileName,
                            FileSize = file.FileSize,
                            FileVerId = file.FileVerId,
                            MasterFileId = file.MasterFileId,
                            isNeedEncryped = file.isNeedEncryped,
                            StoragePlatform = file.StoragePlatform,
                            StorageId = file.StorageId,
                            WM = file.WM,
                            Path = string.Empty,
                            StoragePath = file.ObjectId ?? string.Empty,
                        });
                        // The single-file download description is serialized to JSON and then
                        // Base64-encoded, so it can be carried inside the hash string.
                        string str = Cryptography.EncodingToBase64(JsonConvert.SerializeObject(downloadInfo));
                        // "%" is escaped first, so the "%" signs added by the later replacements
                        // are not escaped again. For example, "ab+/=" becomes "ab%2B%2F%3D".
                        str = str.Replace("%", "%25").Replace("+", "%2B").Replace("#", "%23").Replace("=", "%3D").Replace("?", "%3F").Replace("/", "%2F").Replace("&", "%26");
                        // The hash has the form "key|payload", so a consumer can split on the
                        // first "|" to find the cache key.
                        hash = key + "|" + str;

                        // The same object is also cached under the key for ten minutes. Its
                        // RegionHash field is empty, because hash is only assigned after the
                        // object is built.
                        DownloaderCheckBase.DownloadInfoCache.Add(key, downloadInfo,
                            new ExpirationCacheDependency(TimeSpan.FromMinutes(10)));
                    }
                    file.RegionHash = hash;
                }
            }
            // Zero here means every file got its storage rule; otherwise it is the code of the
            // last failure.
            return nResult;
        }


        /// <summary>
        /// Returns a tuple whose CheckResult is non-null only when every step returned 0. Message
        /// is empty except when an exception is caught.
        /// </summary>
        public (int Result, string Message, MergeDownLoadCheckResult CheckResult) Check()
        {
            int result = 0;
            string msg = string.Empty;
            // The concrete checker is chosen by GetCheckDownloader. InitToken, ParamsCheck and
            // GetRule all delegate to this instance.
            this.DownloaderCheck = DownloaderCheckBase.GetCheckDownloader();
            try
            {
                // The token must exist before CheckToken, and ParamsCheck must fill the ID lists
                // before CheckPermission and GetRule read them.
                result = this.InitToken();
                if (result != 0)
                {
                    return (Result: result, Message: "", CheckResult: null);
                }

                result = this.DownloaderCheck.CheckToken();
                if (result != 0)
                {
                    return (Result: result, Message: msg, CheckResult: null);
                }
                result = this.ParamsCheck();
                if (result != 0)
                {
                    return (Result: result, Message: msg, CheckResult: null);
                }

                int requiredPermission;
                result = this.DownloaderCheck.CheckPermission(out requiredPermission);
                if (result != 0)
                {
                    return (Result: result, Message: "", CheckResult: null);
                }
                MergeDownLoadCheckResult downLoadCheckResult;
                result = this.GetRule(requiredPermission, out downLoadCheckResult);
                if (result != 0)
                {
                    return (Result: result, Message: msg, CheckResult: null);
                }
                return (Result: result, Message: msg, CheckResult: downLoadCheckResult);
            }
            catch (Exception ex)
            {
                LogManager.Error("MergeDownloaderCheck", ex.Message, ex.StackTrace);

                // Every non-zero result returns before the next call, so result is still 0
                // whenever an exception lands here. The caller therefore receives 614 along with
                // the exception message.
                if (result == 0)
                {
                    result = 614;
                }
                return (Result: result, Message: ex.Message, CheckResult: null);
            }
        }

        /// <summary>
        /// 共有的参数检查
        /// </summary>
        /// <returns>返回结果为0时即成功,大于0时失败.</returns>
        protected virtual int ParamsCheck()
        {
            // The inner checker parses the request. Its ID lists and version ID are copied only on
            // success, so a failed check leaves the previous (initially empty) lists in place.
            int nResult = this.DownloaderCheck.ParamsCheck();
            if (nResult == 0)
            {
                FileIds = DownloaderCheck.FileIds;
                FolderIds = DownloaderCheck.FolderIds;
                FileVerId = DownloaderCheck.FileVerId;
            }
            return nResult;
        }

        /// <summary>
        /// 附件下载需要修改文件名
        /// </summary>
        protected virtual string FixFileName(IEDoc2FileVer fileVer)
        {
            // For a file whose parent folder is the attachment root, everything up to and
            // including the first underscore is removed. "12_report.pdf" becomes "report.pdf".
            // With no underscore, IndexOf gives -1, the substring starts at 0, and the name is
            // unchanged.
            var fileName = fileVer.File_VerName;
            int attachmentRootId;
            WebsiteUtility.Instance.DocumentManagement.GetAttachRootId(out attachmentRootId);
            IEDoc2File file;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(fileVer.File_Id, out file);
            if (file != null && file.ParentFolderId == attachmentRootId)
            {
                fileName = fileName.Substring(fileName.IndexOf("_") + 1);
            }
            return fileName;
        }

        /// <summary>
        /// Builds the base entry with an empty path, then copies only the content type, IDs, name,
        /// size, WM and encryption fields into a merge entry. Storage fields are filled later by
        /// GetRule.
        /// </summary>
        protected virtual int BulidDownloadDocInfo(int requiredPermission, int fileId, out MergeDownloadDocInfo downloadDocInfo)
        {
            downloadDocInfo = null;
            int nResult;
            DownloadDocInfo downloadDocInfoTemp;
            // A non-zero code leaves downloadDocInfo null. ZipChildFileList depends on this when
            // it drops such files.
            nResult = this.DownloaderCheck.BulidDownloadDocInfo(requiredPermission, fileId, "", out downloadDocInfoTemp);
            if (nResult != 0)
            {
                return nResult;
            }
            downloadDocInfo = new MergeDownloadDocInfo
            { 
                ContentType = downloadDocInfoTemp.ContentType,
                FileId = downloadDocInfoTemp.FileId,
                FileVerId = downloadDocInfoTemp.FileVerId,
                FileName = downloadDocInfoTemp.FileName,
                FileSize = downloadDocInfoTemp.FileSize,
                WM = downloadDocInfoTemp.WM
            };
            downloadDocInfo.isNeedEncryped = downloadDocInfoTemp.isNeedEncryped;
            downloadDocInfo.EncryptFileSize = downloadDocInfoTemp.EncryptFileSize;
            return 0;
        }
        
        protected void ZipRootFolderList(List<int> folderIdList, int requiredPermission, MergeDownLoadCheckResult downLoadCheckResult)
        {
            if (folderIdList == null || folderIdList.Count == 0)
            {
                return;
            }

            // Folders that fail to load, or load as null, are dropped without an error, so an
            // invalid folder ID just contributes no files.
            var originalFolderList = new List<IEDoc2Folder>(folderIdList.Count);
            foreach (var folderId in folderIdList)
            {
                IEDoc2Folder currentFolder = null;
                var nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out currentFolder);
                if (nResult == ErrorCode.Success && currentFolder != null)
                {
                    originalFolderList.Add(currentFolder);
                }
            }

            // The loaded folders are expanded depth-first into file entries added to the shared
            // result.
            this.ZipChildFolderList(originalFolderList, requiredPermission, downLoadCheckResult);
        }

        /// <summary>
        /// For each folder, the subfolders are recursed into first, and then that folder's own
        /// files are added. A tree A{B{f1}, f2} therefore yields f1 before f2.
        /// </summary>
        private void ZipChildFolderList(List<IEDoc2Folder> folderIdList, int requiredPermission, MergeDownLoadCheckResult downLoadCheckResult)
        {
            foreach (var folder in folderIdList)
            {
                if (folder != null)
                {
                    List<IEDoc2Folder> childFolderList;
                    // The child listing uses the caller's token, so the recursion only reaches
                    // what the document service returns for that token.
                    WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(this.Token, folder.FolderId, out childFolderList);
                    this.ZipChildFolderList(childFolderList, requiredPermission, downLoadCheckResult);
                    List<IEDoc2File> childFileList;
                    WebsiteUtility.Instance.DocumentManagement.GetChildFileList(this.Token, folder.FolderId, out childFileList);
                    this.ZipChildFileList(childFileList, requiredPermission, downLoadCheckResult);
                }
            }
        }
        
        protected void ZipRootFileList(List<int> fileIdList, int requiredPermission, MergeDownLoadCheckResult downLoadCheckResult)
        {
            if (fileIdList == null || fileIdList.Count == 0)
            {
                return;
            }
            // The IDs are joined with commas for a single batch lookup; [3, 7] becomes "3,7".
            string fileIds = string.Join(",", fileIdList.Select((fileId) => { return fileId.ToString(); }).ToArray());
            List<IEDoc2File> fileList;
            WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(this.Token, fileIds, out fileList);
            this.ZipChildFileList(fileList, requiredPermission, downLoadCheckResult);
        }

        /// <summary>
        /// Shared by the folder walk and the loose-file path. Null files and files whose entry
        /// build fails are skipped, so the result can hold fewer entries than were requested.
        /// </summary>
        private void ZipChildFileList(List<IEDoc2File> fileList, int requiredPermission, MergeDownLoadCheckResult downLoadCheckResult)
        {
            foreach (var file in fileList)
            {
                MergeDownloadDocInfo downloadDocInfo;
                if (file != null && this.BulidDownloadDocInfo(requiredPermission, file.FileId, out downloadDocInfo) == ErrorCode.Success)
                {
                    downLoadCheckResult.DownloadDocInfos.Add(downloadDocInfo);
                }
            }
        }
    }
    /// <summary>
    /// 发布下载检查
    /// </summary>
    public class PublishDownloaderCheck : DownloaderCheckBase
    {
        public string Code { get; set; }
        public string VerifyCode { get; set; }

        /// <summary>
        /// Impersonates from the form field "code" and marks the checker as impersonating only when
        /// a token comes back. A missing code or a failed impersonation still returns success.
        /// </summary>
        internal override int InitToken()
        {
            string code = PageHelper.GetFormValue("code", string.Empty);
            if (!string.IsNullOrEmpty(code))
            {
                ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out this.Token);
                if (!string.IsNullOrEmpty(this.Token))
                {
                    this.Impersonating = true;
                }
            }
            return ErrorCode.Success;

        }
        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns>返回结果为0时即成功,大于0时失败.</returns>
        internal override int ParamsCheck()
        {
            // Code is stored here and later read by CheckPermission and FilterFiles, so this must
            // run before them.
            this.Code = PageHelper.GetFormValue("code", string.Empty);
            var fileId = PageHelper.GetQueryStringValue("ver_id", 0);
            long resultCount;
            // Counts log records for this code and version ID with operation type 314. The count
            // is only acted on for codes starting with "b".
            FileLogProvider.GetCountByCondition($"messageFromType:1 AND optDestName:{this.Code} AND optType:{314} AND optSourceId:{fileId}", out resultCount);
            // The prefix test lowercases the code, so "B…" and "b…" both match. A limit of -1
            // disables the cap, and a count at or above the limit returns 8.
            if (this.Code.ToLower().StartsWith("b"))
            {
                IEDoc2FolderPublish publish;
                WebsiteUtility.Instance.DocumentManagement.GetFolderPublisInfoByCode(this.Code, out publish);
                if (resultCount != 0 && publish.Publish_DownLoadTime != -1 && resultCount >= publish.Publish_DownLoadTime)
                {
                    return 8;
                }
            }
            return base.ParamsCheck();

        }

        /// <summary>
        /// Checks that the requested file belongs to the publish code and that a verify code or
        /// password key accompanies the request. Every failure returns 5.
        /// </summary>
        internal override int CheckPermission(out int requiredPermission)
        {
            // The permission value 32 is handed out even when a later check fails.
            requiredPermission = 32;

            bool check = false;
            string filepath = "";
            int fileid = 0;
            bool needCheckFileOrFolderId = true;
            bool notXianChang = false;

            // A version ID, when it resolves, supplies the path and file ID and sets notXianChang,
            // which keeps the file-ID check active below.
            if (this.FileVerId > 0)
            {
                IEDoc2FileVer filever;
                IEDoc2File file = null;
                WebsiteUtility.Instance.DocumentManagement.GetFileVerById(this.FileVerId, out filever);
                if (filever != null)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(filever.File_Id, out file);
                }
                if (filever != null && file != null)
                {
                    filepath = file.FilePath;
                    fileid = filever.File_Id;
                    notXianChang = true;
                }
            }
            // A non-zero first file ID overrides the values from the version. A first ID of 0 with
            // no resolved version turns the file or folder check off.
            if (this.FileIds.Count > 0)
            {
                IEDoc2File file;
                if (this.FileIds[0] != 0)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(this.FileIds[0], out file);
                    if (file != null)
                    {
                        filepath = file.FilePath;
                        fileid = file.FileId;
                    }
                }
                else if (!notXianChang)
                {
                    needCheckFileOrFolderId = false;

                }
            }
            // When the check is on, both a path and a non-zero file ID are required before the
            // publish record is read.
            if (needCheckFileOrFolderId)
            {
                if (string.IsNullOrEmpty(filepath) || fileid == 0)
                {
                    return 5;
                }
            }

            IEDoc2FilePublish publish;
            // The file publish record is required for both prefixes, and its auth type and
            // password feed the key check at the end.
            WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(this.Code, out publish);
            if (publish == null)
            {
                return 5;
            }

            bool needValidate = publish.PublishAuthType == 2;
            string validatePassword = publish.Publish_Password;

            // The switch is case-sensitive, unlike ParamsCheck. Any prefix other than "A" or "B"
            // leaves check false and returns 5.
            var codePrefix = this.Code.Substring(0, 1);
            switch (codePrefix)
            {
                case "A":
                    List<IEDoc2FilePublishDetail> files;
                    WebsiteUtility.Instance.DocumentManagement.GetPublishFilesByCode(this.Code, out files);
                    if (files != null)
                    {
                        if (this.IsAttachment(fileid))
                        {
                            int masterFileId;
                            WebsiteUtility.Instance.DocumentManagement.GetAttachmentMasterFileId(fileid, out masterFileId);

                            // For an attachment, the master file's ID must be in the published
                            // list instead of the attachment's own ID.
                            check = files.Select((x) => x.FileId).ToList().Contains(masterFileId);
                        }
                        else
                        {
                            check = files.Select((x) => x.FileId).ToList().Contains(fileid);
                        }
                    }
                    break;
                case "B":
                    IEDoc2Folder folder;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(publish.FolderId, out folder);
                    if (needCheckFileOrFolderId)
                    {
                        if (this.IsAttachment(fileid))
                        {
                            int masterFileId;
                            WebsiteUtility.Instance.DocumentManagement.GetAttachmentMasterFileId(fileid, out masterFileId);
                            IEDoc2File masterFile;
                            WebsiteUtility.Instance.DocumentManagement.GetFileById(masterFileId, out masterFile);
                            // Both paths get a trailing backslash before the prefix test, so a
                            // folder "\Pub\Docs" does not match the file "\Pub\Docs2\x", while
                            // "\Pub\Docs\x" matches.
                            check = (masterFile.FilePath + "\\").StartsWith(folder.FolderPath.TrimEnd('\\') + "\\");
                        }
                        else if (folder != null)
                        {
                            check = (filepath + "\\").StartsWith(folder.FolderPath.TrimEnd('\\') + "\\");
                        }
                    }
                    else
                    {
                        check = true;
                    }
                    break;
            }
            // With the file check off under prefix "B", check is already true and only the
            // verify-code and key rules remain.
            if (!check)
            {
                return 5;
            }

            var codekey = PageHelper.GetQueryStringValue("codekey", string.Empty);
            this.VerifyCode = PageHelper.GetQueryStringValue("verify", string.Empty);
            // At least one of "verify" and "codekey" must be present in the query string.
            if (string.IsNullOrEmpty(this.VerifyCode) && string.IsNullOrEmpty(codekey))
            {
                return 5;
            }
            // A verify code must map, in the "File_Download_Verify_Code" cache, to exactly this
            // publish code.
            if (!string.IsNullOrEmpty( this.VerifyCode))
            {
                var verifyCodeObj =  WebsiteUtility.Instance.SystemManagement.GetCacheObject("File_Download_Verify_Code", this.VerifyCode);
                if (verifyCodeObj == null || verifyCodeObj.ToString()!= this.Code)
                    return 5;
            }

            // The key is compared only when the publish uses auth type 2 and a key was sent. The
            // comparison is between the MD5 of the stored password and the key, ignoring case on
            // both sides.
            if (needValidate && !string.IsNullOrEmpty(codekey))
            {
                if (Cryptography.MD5Encode(validatePassword).ToLower() != codekey.ToLower())
                {
                    return 5;
                }
            }
            return ErrorCode.Success;
        }
        /// <summary>
        ///判断是否是附件
        /// </summary> 
        /// <param name="fileId"></param>
        /// <returns></returns>
        private bool IsAttachment(int fileId)
        {
            // Non-positive IDs are never attachments. Otherwise the file's parent must be the
            // attachment root folder.
            if (fileId > 0)
            {
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
                if (file != null && file.ParentFolderId == WebsiteUtility.AttachmentRootFolderId)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when the document service accepts the download-count change for this code and
        /// file.
        /// </summary>
        private bool IsSetDownloadTimes(string code, int fileId)
        {
            return WebsiteUtility.Instance.DocumentManagement.ChangePublishFileDownloadTime(this.Token, code, "file", fileId) == ErrorCode.Success;
        }

        /// <summary>
        /// 过滤一些文件
        /// </summary>
        /// <returns>第一个参数大于0时失败,"xxx文件..."</returns>
        protected override (int, string) FilterFiles()
        {
            // Returns a code and a message. The message names the files that were left out when
            // only some could be downloaded.
            var result = ErrorCode.Success;
            string message = string.Empty;
            bool linkIsFile = this.Code.StartsWith("A");
            // Folder requests in compressed mode skip all count limits and return success right
            // away.
            if (this.IsCompressed)
            {
                if (FolderIds.Count > 0)
                {
                    return (result, "");
                }
                List<int> enableDownLoadFileIds = null;
                // For folder links every requested file is allowed. For file links the batch check
                // fills in the subset that still has downloads left.
                if (!linkIsFile)
                {
                    // 发布文件夹的情况不用限制
                    enableDownLoadFileIds = this.FileIds;
                }
                else
                {
                    result = WebsiteUtility.Instance.DocumentManagement.CheckPublishFileDownloadTimeBatch("", this.Code, linkIsFile ? "file" : "folder", this.FileIds, ref enableDownLoadFileIds);
                }
                // When no file is allowed, the result is 8 and the download counts are left
                // unchanged.
                if (enableDownLoadFileIds == null || enableDownLoadFileIds.Count <= 0)
                {
                    result = 8;
                    return (result, message);
                }
                else if (enableDownLoadFileIds.Count < this.FileIds.Count)
                {
                    // Example: with 5 requested and 3 allowed, the count is 2, and "@@number" in
                    // the message template becomes "2".
                    var unDownLoadFileCount = this.FileIds.Count - enableDownLoadFileIds.Count;

                    // Only the first excluded ID is passed to the name lookup, and
                    // GetPublishFewFileNames fills fileNames from it.
                    int enbleFileId = this.FileIds.Except(enableDownLoadFileIds).FirstOrDefault();
                    string fileNames = string.Empty;
                    WebsiteUtility.Instance.DocumentManagement.GetPublishFewFileNames(enbleFileId, ref fileNames);

                    fileNames += string.Format(" {0}", signUsExt.ZipFilesNotEnough.Replace("@@number", unDownLoadFileCount.ToString()));
                    message = fileNames;
                }
                // The counts are updated for the requested IDs, and the list it returns replaces
                // FileIds, so later steps only see files that passed.
                WebsiteUtility.Instance.DocumentManagement.ChangePublishFileDownloadTimeBatch("", this.Code, linkIsFile ? "file" : "folder", this.FileIds, ref enableDownLoadFileIds);
                if (enableDownLoadFileIds != null)
                {
                    this.FileIds = enableDownLoadFileIds;
                }


            }
            else
            {
                // For a single download, the file ID comes from the version when one is given, and
                // otherwise from the first file ID. Failing to record the count returns 8.
                var fileId = 0;
                if (this.FileVerId > 0)
                {
                    IEDoc2File file;
                    WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(this.FileVerId, out file);
                    fileId = file.FileId;
                }
                else
                {
                    fileId = this.FileIds[0];
                }
                if (!this.IsSetDownloadTimes(this.Code, fileId))
                { 
                    result = 8;
                }

            }
            return (result, message);
        }
    }
    /// <summary>
    /// 外链分享下载检查
    /// </summary>
    public class ShareDownloaderCheck : DownloaderCheckBase
    {
        /// <summary>
        /// Parsed from the "shareCode" query value in InitToken and used for the share permission
        /// check on each file.
        /// </summary>
        public int ShareId { get; private set; }

        internal override int InitToken()
        {
            int nResult = ErrorCode.Success;
            // A missing share code returns success with no token. A code that is not an integer
            // returns 5 before any impersonation.
            string code = Code_Expand.HttpContext.Current.Request.Query["shareCode"];
            if (!string.IsNullOrEmpty(code))
            {
                int shareId;
                if (int.TryParse(code, out shareId))
                {
                    this.ShareId = shareId;
                }
                else
                {
                    return 5;
                }
                // The impersonation result becomes the return code. Impersonating is set whenever
                // a token was produced, whatever the code.
                nResult = ImpersonationHelper.ImpersonateShare(code, WebsiteUtility.UserHostAddress, out this.Token);
                if (!string.IsNullOrEmpty(this.Token))
                {
                    this.Impersonating = true;
                }
            }
            return nResult;
        }

        /// <summary>
        /// Runs the share permission check before the base entry is built, and returns 5 without
        /// building anything when the share does not grant it.
        /// </summary>
        internal override int BulidDownloadDocInfo(int requiredPermission, int fileId, string path, out DownloadDocInfo downloadDocInfo)
        {
            downloadDocInfo = null;
            // A version ID takes precedence. The fileId argument is replaced by that version's
            // file when the lookup succeeds.
            if (this.FileVerId > 0)
            {
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(this.Token, this.FileVerId, out file);
                if (file != null)
                {
                    fileId = file.FileId;
                }
            }
            var userToken = WebsiteUtility.CurrentUserToken;
            bool result;
            // The current user's token, not the impersonated one, is checked against the share
            // with the value 2 for this file.
            WebsiteUtility.Instance.ShareManagement.HashSharePermission(userToken, this.ShareId, 2, fileId, out result);
            if (!result)
            {
                return 5;
            }
            // The possibly replaced fileId is the one passed on, so the entry describes the file
            // that passed the permission check.
            return base.BulidDownloadDocInfo(requiredPermission, fileId, path, out downloadDocInfo);
        }
    }

    /// <summary>
    /// 附件下载类
    /// </summary>
    public class AttachmentDownloader : DownloaderBase
    {
        public AttachmentDownloader() : base()
        {

        }

        public AttachmentDownloader(AttachmentDownloadInfo downloadInfo) : base(downloadInfo)
        {
        }

        /// <summary>
        /// Creates a fresh AttachmentDownloadInfo and lets the base class fill it, so the returned
        /// object carries this downloader's current settings.
        /// </summary>
        public override DownloadInfo GetDownloadInfo()
        {
            AttachmentDownloadInfo nativeInfo = new AttachmentDownloadInfo();
            this.SetDownloadInfo(nativeInfo);
            return nativeInfo;
        }
    }
}
