using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Downloader.Model;
using MelvoZa.FDFS;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HttpContext = Code_Expand.HttpContext;

namespace MelvoZa.Website.Download.Downloader
{
    public abstract class DownloaderCheckBase
    {
        protected bool NeedMessage = true;
        //要下载的文件（直接传一个文件和压缩传多个文件的方式不同）
        internal List<int> FileIds = new List<int>();
        //要下载的目录
        internal List<int> FolderIds = new List<int>();
        protected string UserHostAddress = WebsiteUtility.UserHostAddress;

        protected long AllfileTotalSize;  //需要下载文件大小
        protected bool Impersonating;
        internal string Token;  //谁操作的

        internal int FileVerId;  //只能通过文件id和版本id来传参
        protected bool IsCompressed;  //是否压缩

        /// <summary>
        /// 获取需要下载的文件，如果有文件夹展开文件夹或目录下所有和子目录里所有文件
        /// </summary>
        /// <returns></returns>
        protected virtual (int, string) FilterFiles()
        {
            return (0, "");
        }

        internal abstract int InitToken();

        internal virtual int CheckToken()
        {
            if (string.IsNullOrEmpty(Token))
            {
                //未登录
                return 5;
            }
            if (!WebsiteUtility.Instance.OrgnizationManagement.IsLogin(Token))
            {
                return -1;
            }
            return 0;
        }

        public (int, string, DownLoadCheckResult) Check()
        {
            DownLoadCheckResult DownLoadCheck;
            int code = 0;
            try
            {
                DateTime startTime = DateTime.Now;
                code = this.InitToken();
                if (code != 0)
                {
                    return (code, "", (DownLoadCheckResult)null);
                }
                DateTime tokenTime = DateTime.Now;
                Console.WriteLine($"InitToken{(tokenTime - startTime).TotalMilliseconds}");

                code = this.CheckToken();
                if (code != 0)
                {
                    return (code, "", (DownLoadCheckResult)null);
                }
                DateTime ctTime = DateTime.Now;
                Console.WriteLine($"CheckToken{(ctTime - tokenTime).TotalMilliseconds}");


                code = this.ParamsCheck();
                if (code != 0)
                {
                    return (code, "", (DownLoadCheckResult)null);
                }
                DateTime pcTime = DateTime.Now;
                Console.WriteLine($"ParamsCheck{(pcTime - ctTime).TotalMilliseconds}");


                code = this.CheckPermission(out int requiredPermission);
                if (code != 0)
                {
                    return (code, "", (DownLoadCheckResult)null);
                }
                DateTime cpTime = DateTime.Now;

                Console.WriteLine($"CheckPermission{(cpTime - pcTime).TotalMilliseconds}");

                this.IsCompressed = this.FolderIds.Count > 0 || this.FileIds.Count > 1;

                if (this.IsCompressed)
                {
                    var allSizeCount = this.GetTotalFileSize();

                    this.AllfileTotalSize = allSizeCount.Item1;
                    int allCount = allSizeCount.Item2;
                    code = this.CheckFilesSizeAndTotal(this.AllfileTotalSize, allCount);
                    if (code != 0)
                    {
                        return (code, "", (DownLoadCheckResult)null);
                    }
                }

                DateTime fTime = DateTime.Now;
                var filterCode = this.FilterFiles();
                string message = filterCode.Item2;
                code = filterCode.Item1;

                if (code != 0)
                {
                    return (code, filterCode.Item2, (DownLoadCheckResult)null);
                }
                DateTime filesTime = DateTime.Now;
                Console.WriteLine($"FilterFiles{(filesTime - fTime).TotalMilliseconds}");

                code = this.GetRule(requiredPermission, out DownLoadCheck);

                DateTime grTime = DateTime.Now;
                Console.WriteLine($"GetRule{(grTime - filesTime).TotalMilliseconds}");
                if (code == 0)
                {
                    //判断是否开启被动缓存
                    int fastRegionId = 0;
                    bool value = false;

                    if (string.IsNullOrEmpty(HttpContext.Current.Request.Query["regionId"]))
                    {
                        var regionList = RegionConfig.FastRegionList;
                        if (regionList != null && regionList.Count > 0)
                        {
                            fastRegionId = regionList[0].RegionId;
                        }
                        //在外网情况下，指定当前操作环境没有文件时，会执行以下方法，在文件不存在时，不旁路
                        if (fastRegionId > 0)
                        {
                            IEDoc2Region passiveRegion;
                            WebsiteUtility.Instance.RegionManagement.GetRegionById(fastRegionId, out passiveRegion);
                            if (passiveRegion != null && passiveRegion.PassiveRun && DownLoadCheck.RegionId != fastRegionId)
                            {
                                value = true;
                            }
                        }
                    }

                    //发出被动计划
                    if (value)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            foreach (DownloadDocInfo item in DownLoadCheck.DownloadDocInfos)
                            {
                                WebsiteUtility.Instance.RegionSyncManagement.CreateAndTriggerPassivePlan(this.Token, item.FileVerId, fastRegionId, DownLoadCheck.RegionId);
                            }
                        });
                    }
                }

                if (code != 0)
                {
                    return (code, "", (DownLoadCheckResult)null);
                }
                else
                {
                    return (code, message, DownLoadCheck);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("DownLoadCheckBase", ex.Message, ex.StackTrace);
                if (this.Impersonating)
                {
                    WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(this.Token);
                    this.Impersonating = false;
                }
                if (code == 0)
                {
                    code = 614;
                }
                return (code, ex.Message, (DownLoadCheckResult)null);
            }
        }

        internal virtual int ParamsCheck()
        {
            int result = 0;
            if (this.FileIds.Count == 0 && this.FileVerId == 0)
            {
                var file_id = PageHelper.GetQueryStringValue("file_id", 0);
                //需要下载的文件ID
                string str = PageHelper.GetQueryStringValue("fileIds", "");
                if (string.IsNullOrEmpty(str) && HttpContext.Current.Request.Method == "POST")
                {
                    str = HttpContext.Current.Request.Form["fileIds"].ToString();
                }
                if (!string.IsNullOrEmpty(str))
                {
                    var fileStr = str.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    this.FileIds.AddRange(Array.ConvertAll<string, int>(fileStr, int.Parse));
                }
                else
                {
                    this.FileIds.Add(file_id);
                }
                this.FileVerId = PageHelper.GetQueryStringValue("ver_id", 0);
            }
            //需要下载的目录
            var folderStr = PageHelper.GetQueryStringValue("folderIds", "");
            if (string.IsNullOrEmpty(folderStr) && HttpContext.Current.Request.Method == "POST")
            {
                folderStr = HttpContext.Current.Request.Form["folderIds"].ToString();
            }
            if (!string.IsNullOrEmpty(folderStr))
            {
                var strV = folderStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                this.FolderIds.AddRange(Array.ConvertAll<string, int>(strV, int.Parse));
            }
            if (this.FileIds.Count <= 0 && this.FileVerId <= 0)
            {
                result = -1;
            }
            return result;
        }


        internal virtual int CheckPermission(out int requiredPermission)
        {
            requiredPermission = 32;
            return 0;
        }
        protected virtual string FixFileName(string fileVerName, int parentFolderId)
        {
            string result = fileVerName;

            WebsiteUtility.Instance.DocumentManagement.GetAttachRootId(out int attachRootId);
            if (parentFolderId == attachRootId)
            {
                //去掉_（GUID），因为附件不过页面提交之前裁剪了一个全局唯一标识出来，下载的时候文件名要需要将其去除
                result = result.Substring(result.IndexOf("_") + 1);
            }
            return result;
        }
        internal virtual int BulidDownloadDocInfo(int requiredPermission, int fileId, string path, out DownloadDocInfo downloadDocInfo)
        {
            DateTime t1 = DateTime.Now;
            downloadDocInfo = null;

            Console.WriteLine("GetRule-BulidDownloadDocInfon-GetPhysicalFileVer进："+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            int num = WebsiteUtility.Instance.DocumentManagement.GetPhysicalFileVer(Token, fileId, FileVerId, requiredPermission, out IEDoc2FileVer fileVer);
            Console.WriteLine($"GetRule-BulidDownloadDocInfon-GetPhysicalFileVer出：{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") }，耗时:{(DateTime.Now - t1).TotalMilliseconds}");
            if (num != 0)
            {
                return num;
            }
            t1 = DateTime.Now;
            Console.WriteLine("GetRule-BulidDownloadDocInfon-GetFileById进：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            num = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileVer.File_Id, out IEDoc2File file);
            Console.WriteLine($"GetRule-BulidDownloadDocInfon-GetFileById出：{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") }，耗时:{(DateTime.Now - t1).TotalMilliseconds}");

            if (num != 0)
            {
                return num;
            }
            string fileName = this.FixFileName(file.FileName, file.ParentFolderId);
            string contentType = "application/octet-stream";
            int fileVerId = fileVer.File_VerId;
            downloadDocInfo = new DownloadDocInfo
            {
                ContentType = contentType,
                FileId = fileVer.File_Id,
                FileVerId = fileVerId,
                FileName = fileName,
                FileSize = fileVer.File_Size,
                Path = path
            };
            long encryptFileSize = (file.FileCurSize != file.FileLastSize) ? file.FileLastSize : file.FileCurSize;

            t1 = DateTime.Now;
            Console.WriteLine("GetRule-BulidDownloadDocInfon-GetCurrentEncryptHeadSizeByFileInfo进：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            bool isNeedEncryped;
            num = WebsiteUtility.Instance.EncryptionManagement.GetCurrentEncryptHeadSizeByFileInfo(file.FileCurVerId, file.FileId, file.FileName, out isNeedEncryped, true);
            Console.WriteLine($"GetRule-BulidDownloadDocInfon-GetCurrentEncryptHeadSizeByFileInfo出：{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") }，耗时:{(DateTime.Now - t1).TotalMilliseconds},file.FileId={file.FileId},FileCurVerId={file.FileCurVerId},isNeedEncryped={isNeedEncryped}");

            if (num != 0)
            {
                return num;
            }
            downloadDocInfo.isNeedEncryped = isNeedEncryped;
            downloadDocInfo.EncryptFileSize = encryptFileSize;
            if (isNeedEncryped && PageHelper.GetQueryStringValue("notEncryped", false) && HttpContext.Current.Request.Method == "POST")
            {
                downloadDocInfo.isNeedEncryped = false;
            }
            t1 = DateTime.Now;
            Console.WriteLine("GetRule-BulidDownloadDocInfon-IsExistWatermarkByFolderId进：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));

            int parentFolderId = file.ParentFolderId;
            bool isExistWatermark = WebsiteUtility.Instance.WatermarkManagement.IsExistWatermarkByFolderId(parentFolderId);
            downloadDocInfo.WM = isExistWatermark;

            Console.WriteLine($"GetRule-BulidDownloadDocInfon-IsExistWatermarkByFolderId出：{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") }，耗时:{(DateTime.Now - t1).TotalMilliseconds}");
            return 0;
        }

        protected virtual int GetRule(int requiredPermission, out DownLoadCheckResult downLoadCheckResult)
        {
           
            DateTime t1 = DateTime.Now;
            Console.WriteLine("GetRule-进去：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            downLoadCheckResult = new DownLoadCheckResult();
            int num = 0;
            if (FolderIds.Count > 0)
            {
                ZipRootFolderList("", FolderIds, requiredPermission, downLoadCheckResult);
                ZipRootFileList("", FileIds, requiredPermission, downLoadCheckResult);
            }
            else if (FileIds.Count == 1)
            {
                Console.WriteLine("GetRule-BulidDownloadDocInfo-进去："+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                num = BulidDownloadDocInfo(requiredPermission, FileIds[0], "", out DownloadDocInfo item);
                Console.WriteLine("GetRule-BulidDownloadDocInfo-出去：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));

                if (num != 0)
                {
                    return num;
                }
                downLoadCheckResult.DownloadDocInfos.Add(item);
            }
            else
            {
                foreach (int fileId in FileIds)
                {
                    num = BulidDownloadDocInfo(requiredPermission, fileId, "", out DownloadDocInfo item);
                    if (num != 0)
                    {
                        break;
                    }
                    downLoadCheckResult.DownloadDocInfos.Add(item);
                }
            }
            if (num != 0)
            {
                return num;
            }

            StringValues regionId;

            int requestRegionId;

            regionId = HttpContext.Current.Request.Query["regionId"];
            //判断是否跨区

            if (!string.IsNullOrEmpty(regionId))
            {
            
                bool check = Int32.TryParse(regionId, out requestRegionId);
                if (check && requestRegionId > 0)
                {

                    WebsiteUtility.Instance.RegionManagement.GetRegionById(requestRegionId, out IEDoc2Region region);
                    if (region != null)
                    {
                        downLoadCheckResult.RegionId = region.RegionId;
                        downLoadCheckResult.RegionType = region.RegionType;
                        downLoadCheckResult.RegionUrl = region.TSAP;
                        //查询FDFS文件服务器配置表，获取跨区域存储位置
                        if (downLoadCheckResult.DownloadDocInfos.Count > 0)
                        {
                            foreach (DownloadDocInfo d in downLoadCheckResult.DownloadDocInfos)
                            {
                                WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(d.FileVerId, requestRegionId, out EDoc2FileStorageInfo tmpFileStorageInfo);
                                if (tmpFileStorageInfo != null)
                                {
                                    //如果已经存在服务器，则使用服务器地址
                                    d.StoragePlatform = tmpFileStorageInfo.StoragePlatform;
                                    d.StorageId = tmpFileStorageInfo.StorageId;
                                    d.StoragePath = tmpFileStorageInfo.StoragePath;
                                }
                                else
                                {
                                    d.StoragePlatform = StoragePlatform.DMS;
                                    d.StorageId = 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        check = false;
                    }

                    if (!check)
                    {
                        return 3001;
                    }
                }
            }
            else
            {
                if (downLoadCheckResult.DownloadDocInfos.Count > 0)
                {
                    //获取文件下载的规则
                    var verIds = downLoadCheckResult.DownloadDocInfos.Select(p => p.FileVerId).ToList();

                    //计时
                    t1 = DateTime.Now;
                    Console.WriteLine("GetRule-GetDownloadRuleResult进：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    RuleStorageResult ruleStorageResult = null;
                    num = WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(this.Token, verIds, out ruleStorageResult);
                    Console.WriteLine($"GetRule-GetDownloadRuleResult出：{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") }，耗时:{(DateTime.Now - t1).TotalMilliseconds}");
                    if (ruleStorageResult.RuleStorageCode != RuleStorageCode.Success)
                    {
                        if (ruleStorageResult.RuleStorageCode == RuleStorageCode.DmsError)
                        {
                            num = ruleStorageResult.DmsErrorCode;
                        }
                        else
                        {
                            LogManager.Info("获取下载规则失败：" + ruleStorageResult.RuleStorageCode.ToString(), null);
                            num = 4215;
                        }
                    }
                    downLoadCheckResult.RegionId = ruleStorageResult.RegionId;
                    downLoadCheckResult.RegionType = ruleStorageResult.RegionType;
                    downLoadCheckResult.RegionUrl = ruleStorageResult.RegionUrl;

                    if (ruleStorageResult as ZipDownRuleStorageResult is ZipDownRuleStorageResult zipDownRuleStorageResult)
                    {
                        foreach (DownloadDocInfo d in downLoadCheckResult.DownloadDocInfos)
                        {
                            var s = zipDownRuleStorageResult.ZipEDoc2FileStorageInfo.FirstOrDefault(s => s.RegionId == ruleStorageResult.RegionId && s.FileVerId == d.FileVerId);
                            d.StoragePlatform = s == null ? StoragePlatform.DMS : s.StoragePlatform;
                            d.StorageId = s == null ? 1 : s.StorageId;

                            d.StoragePath = s?.StoragePath;
                        }
                    }
                    else
                    {
                        foreach (DownloadDocInfo d in downLoadCheckResult.DownloadDocInfos)
                        {
                            d.StoragePlatform = ruleStorageResult.StoragePlatform;
                            d.StorageId = ruleStorageResult.StorageId;
                            d.StoragePath = ruleStorageResult.StoragePath;
                        }
                    }
                }
                else
                {
                    downLoadCheckResult.RegionId =1;
                    downLoadCheckResult.RegionType = Region.RegionTypes.Local;
                    downLoadCheckResult.RegionUrl = string.Empty;
                }
            }
            if (num == 0)
            {
                downLoadCheckResult.AllfileTotalSize = AllfileTotalSize;
                downLoadCheckResult.IsCompressed = IsCompressed;
                downLoadCheckResult.Token = Token;
                downLoadCheckResult.RequiredPermission = requiredPermission;
                downLoadCheckResult.NeedMessage = NeedMessage;
                downLoadCheckResult.Impersonating = Impersonating;

                //把数据写入缓存
                string regionHash = Guid.NewGuid().ToString("N");
                if (IsCompressed)
                {
                    downLoadCheckResult.RegionHash = regionHash;
                }
                else
                {
                    bool isIe;
                    bool.TryParse(PageHelper.GetRequestValue("isIe"), out isIe);
                    if (isIe)
                    {
                        downLoadCheckResult.RegionHash = $"{regionHash}z";
                    }
                    else
                    {
                        string base64 = MelvoZa.Common.Cryptography.EncodingToBase64(JsonConvert.SerializeObject(downLoadCheckResult));
                        base64 = base64.Replace("%", "%25").Replace("+", "%2B").Replace("#", "%23").Replace("=", "%3D").Replace("?", "%3F").Replace("/", "%2F").Replace("&", "%26");
                        downLoadCheckResult.RegionHash = string.Format("{0}|{1}", regionHash, base64);
                    }
                }
                DownloadInfoCache.Add(regionHash, downLoadCheckResult,
                    new MelvoZa.Common.Cache.CacheDependency.ExpirationCacheDependency(new TimeSpan(0, 10, 0)));
            }
            Console.WriteLine("GetRule-出去：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            return num;
        }

        /// <summary>
        /// 检查文件不大于批量下载文件大小和批量下载文件个数限制
        /// </summary>
        /// <param name="allfileTotalSize"></param>
        /// <param name="fileCount"></param>
        /// <returns></returns>
        protected int CheckFilesSizeAndTotal(long allfileTotalSize, int fileCount)
        {
            var instanceConfig = WebsiteUtility.InstanceConfig;
            long maxSize = instanceConfig.BatchDownLoadMaxFileSize;
            var maxCount = instanceConfig.BatchDownLoadMaxFileCount;
            if (maxSize != 0)
            {
                maxSize = maxSize * 1024 * 1024;
                if (allfileTotalSize > maxSize)
                {
                    //文件总大小超过限制
                    return 631;
                }
            }
            if (maxCount != 0 && fileCount > maxCount)
            {
                //批量下载文件个数
                return 632;
            }
            return 0;
        }

        /// <summary>
        /// 获取所有文件的大小
        /// </summary>
        /// <returns></returns>
        protected (long, int) GetTotalFileSize()
        {
            long totalFileSize = 0;
            int fileCount = 0;
            foreach (var fileId in FileIds)
            {
                IEDoc2File file = null;
                //文件没删除，目录是动态获得
                if (WebsiteUtility.Instance.DocumentManagement.GetFileById(Token, fileId, out file) != 0)
                {
                    continue;
                }
                fileCount++;
                long fileSize = file.FileCurVerId == 0 ? file.FileLastSize : file.FileCurSize;
                totalFileSize += fileSize;
            }
            foreach (var folderId in FolderIds)
            {
                IFolderSizeChildCacheEntity folderSize;
                if (WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(folderId, out folderSize, false) == 0)
                {
                    totalFileSize += folderSize.FolderSize;
                    fileCount += folderSize.ChildFiles;
                }
            }
            return (totalFileSize, fileCount);
        }

        protected void ZipRootFolderList(string path, List<int> folderIdList, int requiredPermission, DownLoadCheckResult downLoadCheckResult)
        {
           
            if (null == folderIdList || folderIdList.Count == 0)
                return;
            List<IEDoc2Folder> list = new List<IEDoc2Folder>();

            foreach (var folderId in folderIdList)
            {
                IEDoc2Folder iedoc2Folder = null;
                if (WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out iedoc2Folder) == 0)
                {

                };
              
                list.Add(iedoc2Folder);
            }
            ZipChildFolderList(path, list, requiredPermission, downLoadCheckResult);
        }
        private void ZipChildFolderList(string path, List<IEDoc2Folder> folderIdList, int requiredPermission, DownLoadCheckResult downLoadCheckResult)
        {
            path = path.TrimStart('/');
            foreach (var folder in folderIdList)
            {
                if (folder != null)
                {
                    string childPath = (path + "/" + folder.FolderName + "/").TrimStart('/');

                    downLoadCheckResult.DownloadFolderInfos.Add(new DownloadFolderInfo()
                    {
                        FolderId = folder.FolderId,
                        FolderName = folder.FolderName,
                        Path = childPath
                    });
                    List<IEDoc2Folder> childFolderList;
                    WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(Token, folder.FolderId, out childFolderList);
                    ZipChildFolderList(path + "/" + folder.FolderName, childFolderList, requiredPermission, downLoadCheckResult);


                    List<IEDoc2File> childFileList;
                    WebsiteUtility.Instance.DocumentManagement.GetChildFileList(Token, folder.FolderId, out childFileList);
                    ZipChildFileList(path + "/" + folder.FolderName, childFileList, requiredPermission, downLoadCheckResult);
                }
            }
        }

        protected void ZipRootFileList(string path, List<int> fileIdList, int requiredPermission, DownLoadCheckResult downLoadCheckResult)
        {
            if (null == fileIdList || fileIdList.Count == 0)
                return;
            string fileIds = string.Join(",", fileIdList.Select(fileId => $"{fileId}").ToArray());

            WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(Token, fileIds, out List<IEDoc2File> fileList);
            ZipChildFileList(path, fileList, requiredPermission, downLoadCheckResult);
        }

        private void ZipChildFileList(string path, List<IEDoc2File> fileList, int requiredPermission, DownLoadCheckResult downLoadCheckResult)
        {
            foreach (var file in fileList)
            {
                if (file != null)
                {
                    string childPath = path + "/";

                    int num = this.BulidDownloadDocInfo(requiredPermission, file.FileId, childPath, out DownloadDocInfo item);

                    if (num == 0)
                    {
                        downLoadCheckResult.DownloadDocInfos.Add(item);
                    }
                }
            }
        }

        public static DownloaderCheckBase GetCheckDownloader()
        {
            DownloaderCheckBase result = null;
            if (!string.IsNullOrEmpty(PageHelper.GetFormValue("code", string.Empty)))
            {
                result = new PublishDownloaderCheck();
            }
            else if (!string.IsNullOrEmpty((string)HttpContext.Current.Request.Query["mailCode"]) || (!string.IsNullOrEmpty((string)HttpContext.Current.Request.Query["msgId"]) && !string.IsNullOrEmpty((string)HttpContext.Current.Request.Query["msgType"])) || IsAttachment)
            {
                result = new AttachmentDownloaderCheck();
            }
            else if (!string.IsNullOrEmpty((string)HttpContext.Current.Request.Query["shareCode"]))
            {
                result = new ShareDownloaderCheck();
            }
            else if (!string.IsNullOrEmpty((string)HttpContext.Current.Request.Query["sourceFileVerId"]))
            {
                result = new DiffDownloaderCheck();
            }
            else
            {
                result = new GeneralDownloaderCheck();
            }
            return result;
        }

        private static bool IsAttachment
        {
            get
            {
                int file_id = PageHelper.GetQueryStringValue("file_id", 0);
                if (file_id > 0)
                {
                    IEDoc2File file;
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(file_id, out file);
                    if (file != null && file.ParentFolderId == WebsiteUtility.AttachmentRootFolderId)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        public static MelvoZa.Common.Cache.EDoc2CacheManager DownloadInfoCache = new MelvoZa.Common.Cache.EDoc2CacheManager(new MelvoZa.Common.Cache.CacheConfig
        { CacheName = "DownloadInfoCache", Appendonly = true, EnableCSC = true });
    }

}
