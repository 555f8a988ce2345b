/*
 * Checks a diff-download request and builds the result that describes it, comparing a source file
 * version with a target version or file. InitToken stores the caller's token, and ParamsCheck
 * reads the request ids into properties. GetRule builds document info from those properties,
 * fetches download rules plus region and storage details for it, and on success caches the result
 * under a fresh key. Each step returns 0 on success or an error code.
 */
using MelvoZa;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Document;
using MelvoZa.Downloader.Model;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.Download.Downloader
{
    public class DiffDownloaderCheck : DownloaderCheckBase
    {
        internal override int InitToken()
        {
            // Later sent with the rule lookup and copied into the cached result.
            Token = WebsiteUtility.CurrentUserToken;
            return 0;
        }

        public int SourceFileVerId { get; set; }
        public int FileId { get; set; }

        internal override int ParamsCheck()
        {
            // Read from the form with a default of 0, so a missing value gives error 701.
            SourceFileVerId = PageHelper.GetFormValue("sourceFileVerId", 0);
            if (SourceFileVerId == 0)
            {
                LogManager.Info("DiffDownloaderCheck", "未传入sourceFileVerId");
                return 701;
            }

            FileVerId = PageHelper.GetQueryStringValue("ver_id", 0);
            // FileId is read only when ver_id is absent, so when a version id is given FileId
            // stays 0.
            if (FileVerId==0)
            {
                FileId = PageHelper.GetQueryStringValue("fileIds", 0);
            }
            
            if (FileId == 0 && FileVerId == 0)
            {
                LogManager.Info("DiffDownloaderCheck", "ver_id或fileIds都未传值");
                return 701;
            }
            IEDoc2FileVer sourceFile;
            // The looked-up source version is discarded; only the returned code decides whether
            // the check passes.
            return WebsiteUtility.Instance.DocumentManagement.GetFileVerById(SourceFileVerId, out sourceFile);
        }

        protected override int GetRule(int requiredPermission, out DownLoadCheckResult downLoadCheckResult)
        {
            downLoadCheckResult = null;
            DiffDownLoadCheckResult result = new DiffDownLoadCheckResult();
            result.SourceFileVerId = SourceFileVerId;
            //文档部分
            int errorCode = 0;
            DownloadDocInfo downloadDocInfo;
            // A nonzero code returns at once, with downLoadCheckResult still null and nothing
            // cached.
            errorCode = BulidDownloadDocInfo(requiredPermission, FileId, "", out downloadDocInfo);
            if (errorCode != 0)
                return errorCode;
            result.DownloadDocInfos.Add(downloadDocInfo);

            if (result.DownloadDocInfos.Count > 0)
            {
                //规则引擎部分
                List<int> list = result.DownloadDocInfos.Select(p => p.FileVerId).ToList();
                RuleStorageResult ruleStorageResult;
                // This call's code is kept only when the status is Success. A Remote status
                // substitutes the service's DMS error code, and any other status is logged and
                // becomes 4215.
                errorCode = WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(Token, list, out ruleStorageResult);
                if (ruleStorageResult.RuleStorageCode != RuleStorageCode.Success)
                {
                    if (ruleStorageResult.RuleStorageCode == RuleStorageCode.Remote)
                    {
                        errorCode = ruleStorageResult.DmsErrorCode;
                    }
                    else
                    {
                        LogManager.Info("获取下载规则失败：" + ruleStorageResult.RuleStorageCode.ToString());
                        errorCode = 4215;
                    }
                }
                // Region and storage fields are copied even when the rule lookup failed.
                result.RegionId = ruleStorageResult.RegionId;
                result.RegionType = ruleStorageResult.RegionType;
                result.RegionUrl = ruleStorageResult.RegionUrl;
                foreach (DownloadDocInfo downloadDocInfoitem in result.DownloadDocInfos)
                {
                    downloadDocInfoitem.StoragePlatform = ruleStorageResult.StoragePlatform;
                    downloadDocInfoitem.StorageId = ruleStorageResult.StorageId;
                }
            }

            if (errorCode == 0)
            {
                result.AllfileTotalSize = AllfileTotalSize;
                result.IsCompressed = false;
                result.Token = Token;
                result.RequiredPermission = requiredPermission;
                result.NeedMessage = NeedMessage;
                result.Impersonating = Impersonating;
                // A GUID formatted with "N" gives 32 hex digits without hyphens, used as the cache
                // key for an entry that expires after ten minutes.
                string hash = Guid.NewGuid().ToString("N");
                result.RegionHash = hash;
                DownloadInfoCache.Add(hash, result, new ExpirationCacheDependency(TimeSpan.FromMinutes(10)));//加入缓存
            }

            // The result is handed back even when errorCode is nonzero, but it is cached only when
            // errorCode is 0.
            downLoadCheckResult = result;
            return errorCode;
        }
    }
}
