/*
 * Serves document downloads for a region. A request is first checked through the download manager,
 * then either one file is streamed to the HTTP response or several files, optionally with folders,
 * are packed into an uncompressed zip under TempPath. Download handles a live request and reads
 * its query string and Range header, while StartDownloadTask repeats the work from fields restored
 * by the DownloadInfo constructor. Both copy the check result, token, impersonation flag and total
 * size into shared fields before WriteFile picks the single-file path or an archive builder.
 * Archive builders publish progress in a cache under ZipGuid and, when no watermark is wanted,
 * reuse a finished archive found under a content hash; every file goes through GetFileStream and
 * WriteData.
 */
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Downloader;
using MelvoZa.Downloader.Model;
using MelvoZa.Encryption;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.Core.Preview;
using MelvoZa.Website.Download.Writer;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using MelvoZa.Api.Region;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Code_Expand.HttpContext;

namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// 下载者基类
    /// </summary>
    public abstract class DownloaderBase
    {
        /// <summary>
        /// Captured when the object is built and refreshed at the start of Download.
        /// SendDownloadMessage passes this stored value with each message, so background work does
        /// not read it from the request.
        /// </summary>
        protected string UserHostAddress = WebsiteUtility.UserHostAddress;
       
        /// <summary>
        /// For a compressed download of files only, this chooses between building the archive on a
        /// new background thread (true, the default) and awaiting it inline. WriteFile ignores it
        /// when folders are included.
        /// </summary>
        public bool Async
            =true;
        #region 成员变量

        /// <summary>
        /// Lifetime in hours of every cache entry this class adds. It comes from the same
        /// configuration value that TimedClearTempFiles uses as the age limit for archive files.
        /// </summary>
        public int CacheTime;

        /// <summary>
        /// 总文件大小
        /// </summary>
        protected long AllfileTotalSize;

        /// <summary>
        /// 当前下载文件大小
        /// </summary>
        protected long CurrentDownLoadSize;

        /// <summary>
        /// 不要水印标记
        /// </summary>
        public bool NotWatermark;

        /// <summary>
        /// 包括文件版本号
        /// 0  包含切换版本和当前版本 用于单文件下载
        /// 1  1代表不包含切换版本  用于多文件下载或选择文件夹
        /// </summary>
        protected int FileVerId;

        /// <summary>
        /// Progress record for the current archive. The same object is added to the cache under
        /// ZipGuid again after each change, so readers of that key see Begin, Ziping, then Complete
        /// or Error, with CurrentPosition growing by each file's FileSize.
        /// </summary>
        public ZipStatus ZipStatus;

        /// <summary>
        /// Task id taken from the DownloadInfo. It is the cache key for ZipStatus and for the
        /// stored task, and Download writes the task cache only when it is non-empty.
        /// </summary>
        public string ZipGuid;

        protected bool NeedMessage;

        /// <summary>
        /// Token from the check result. Download's finally passes it to UndoImpersonate, and
        /// SendDownloadMessage uses it when not impersonating.
        /// </summary>
        protected string Token;

        /// <summary>
        /// Set from the check result. While it is true, Download's finally undoes the impersonation
        /// once and then clears the flag.
        /// </summary>
        protected bool Impersonating;

        /// <summary>
        /// Created in WriteFile only for compressed downloads, so the archive builders and hash
        /// checks need WriteFile to have run first. It holds per-task statuses keyed by ZipGuid and
        /// finished archives keyed by content hash.
        /// </summary>
        protected EDoc2CacheManager Cache;

        /// <summary>
        /// Result of GetDownloadCheckInfo. It supplies the file and folder lists, the region data
        /// used by GetFileStream and the message flags, and both entry points set it before
        /// WriteFile.
        /// </summary>
        public DownLoadCheckResult DownLoadCheckResult;

        #endregion 成员变量

        #region 构造函数

        /// <summary>
        /// Only sets CacheTime; the other fields keep their defaults until Download or the
        /// DownloadInfo constructor fills them.
        /// </summary>
        public DownloaderBase()
        {
            CacheTime = WebsiteConfig.DownLoadFileCacheTime;
        }
        /// <summary>
        /// Rebuilds a downloader for StartDownloadTask from a stored task, the reverse of
        /// SetDownloadInfo. NotWatermark becomes true for any non-empty stored string, so "1" and
        /// "0" both turn the watermark off.
        /// </summary>
        public DownloaderBase(DownloadInfo downloadInfo)
            : this()
        {
            this.ZipGuid = downloadInfo.TaskId;
            this.Async = true;
            this.notWatermark = downloadInfo.NotWatermark;
            this.notfile = downloadInfo.Notfile;
            this.FileVerId = downloadInfo.FileVerId;
            if (!string.IsNullOrEmpty(notWatermark))
            {
                NotWatermark = true;
            }
            this.RegionHash = downloadInfo.RegionHash;
        }
        /// <summary>
        /// Raw query values kept as strings, so they can be stored in DownloadInfo and handed to
        /// the watermark context exactly as received.
        /// </summary>
        private string notWatermark { get; set; }
        private string notfile { get; set; }
        /// <summary>
        /// Identifies the download check. Download requires it, and StartDownloadTask relies on the
        /// constructor having set it.
        /// </summary>
        internal string RegionHash { get; set; }


        #endregion

        #region 方法

        /// <summary>
        /// 获取下载项
        /// </summary>
        /// <returns></returns>
        public abstract DownloadInfo GetDownloadInfo();

        /// <summary>
        /// 本地下载点击
        /// </summary>
        /// <returns>0或者非0  0代表成功</returns>
        public virtual async Task<int> Download()
        {
            // Returns 0 when the file was written or the archive started; 633 and any code from
            // the check or from WriteFile are returned unchanged. The try/finally makes sure
            // impersonation is undone on every exit once it was turned on, including when
            // WriteFile throws.
            int nResult = 0;
            try
            {
                this.UserHostAddress = WebsiteUtility.UserHostAddress;
                // These query values overwrite anything the constructor set, so on a live request
                // the query string always decides watermarking, inline marking and the version.
                notWatermark = (string)Current.Request.Query["notWatermark"];//  不需要添加水印
                notfile = (String)Current.Request.Query["notfile"];//行内下载标记
                // Defaults to 0 when ver_id is absent. SendDownloadMessage compares this value
                // with each file's version to choose the message type.
                FileVerId = PageHelper.GetQueryStringValue("ver_id", 0);// 获得切换版本号


                if (!string.IsNullOrEmpty(notWatermark))
                {
                    NotWatermark = true;
                }

                RegionHash = PageHelper.GetQueryStringValue("regionHash", "");
                // Without a region hash there is nothing to check, so the request ends with 633
                // before any state is set.
                if (string.IsNullOrEmpty(RegionHash))
                {
                    return 633;
                }
                // The check result comes back through the out parameter; a non-zero code is
                // returned as is and nothing is written.
                nResult = DownloadManager.Downloader.GetDownloadCheckInfo(RegionHash, out DownLoadCheckResult downLoadCheckResult);
                if (nResult != 0)
                {
                    return nResult;
                }
                // When the check result's GetCount is above zero, the request is accepted only
                // with a Range header whose start offset is above zero. Any other request returns
                // 633.
                if (downLoadCheckResult.GetCount > 0)
                {
                    StringValues range = Current.Request.Headers["Range"];
                    if (range.Count == 0)
                    {
                        return 633;
                    }
                    long pos = 0;

                    range = Current.Request.Headers["Range"];
                    // Start offset parse: "bytes=100-200" becomes "100-200", the dash is at index
                    // 3, and the split gives pos 100. "bytes=-500" puts the dash at index 0 and
                    // gives 0, and "bytes=100" parses directly to 100. A value that fails to parse
                    // leaves pos at 0.
                    var rangStr = range.ToString().Replace("bytes=", "");
                    if (rangStr.IndexOf("-") < 0)
                    {
                        long.TryParse(rangStr, out pos);
                    }
                    else if (rangStr.IndexOf("-") == 0)
                    {
                        pos = 0;
                    }
                    else if (rangStr.IndexOf("-") > 0)
                    {
                        var vals = rangStr.Split('-');
                        long.TryParse(vals[0], out pos);
                    }
                    else if (rangStr.EndsWith("-"))
                    {
                        long.TryParse(rangStr.Replace("-", ""), out pos);
                    }

                    // A zero start is rejected, whether it comes from a parse failure, a suffix
                    // range or "bytes=0-".
                    if (pos == 0)
                    {
                        return 633;
                    }
                }

                // Copy the check result into the fields that WriteFile, GetFileStream and
                // SendDownloadMessage read; this has to happen before WriteFile.
                this.DownLoadCheckResult = downLoadCheckResult;
                Token = downLoadCheckResult.Token;

                NeedMessage = DownLoadCheckResult.NeedMessage;
                Impersonating = DownLoadCheckResult.Impersonating;

                AllfileTotalSize = DownLoadCheckResult.AllfileTotalSize;

                // Stores the task so that it can later be reloaded into a DownloadInfo; what is
                // stored is whatever the subclass's GetDownloadInfo builds.
                if (!string.IsNullOrEmpty(ZipGuid))
                {
                    WriteDownloadTaskCache();
                }

                nResult = await WriteFile();
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            finally
            {
                // For background archives this runs as soon as WriteFile has started the thread,
                // not after the archive is finished.
                if (Impersonating)
                {
                    RegionApi.UndoImpersonate(Token);
                    Impersonating = false;
                }
            }
            return nResult;
        }

        /// <summary>
        /// 将下载任务写入缓存中
        /// </summary>
        private void WriteDownloadTaskCache()
        {
            // The entry lasts CacheTime hours under the task id returned by GetDownloadInfo. A new
            // task cache manager is created on each call.
            var downloadInfo = GetDownloadInfo();
            var downloadTaskCache = new EDoc2CacheManager("downloadTaskCache", false);
            downloadTaskCache.Add(downloadInfo.TaskId, downloadInfo, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
        }

        /// <summary>
        /// 设置任务信息
        /// </summary>
        protected virtual void SetDownloadInfo(DownloadInfo downloadInfo)
        {
            // Copies the request-derived fields into a task record. Together with the DownloadInfo
            // constructor, this carries the version, flags, region hash and task id from one
            // downloader to another.
            downloadInfo.FileVerId = FileVerId;
            downloadInfo.Notfile = notfile;
            downloadInfo.NotWatermark = notWatermark;
            downloadInfo.RegionHash = RegionHash;
            downloadInfo.TaskId = ZipGuid;
        }

        /// <summary>
        /// 开始下载任务,供下载任务调用
        /// </summary>
        public async Task<int> StartDownloadTask()
        {

            // Uses only fields restored by the DownloadInfo constructor; no query string or Range
            // header is read here.
            DownloadManager.Downloader.GetDownloadCheckInfo(RegionHash, out DownLoadCheckResult downLoadCheckResult);
            this.DownLoadCheckResult = downLoadCheckResult;
            Token = downLoadCheckResult.Token;
            NeedMessage = DownLoadCheckResult.NeedMessage;
            Impersonating = DownLoadCheckResult.Impersonating;

            AllfileTotalSize = DownLoadCheckResult.AllfileTotalSize;
            return await WriteFile();
        }

        /// <summary>
        /// 写文件  压缩和文件,文件夹和压缩和文件,块
        /// </summary>
        /// <returns>0或者非0  0代表成功</returns>
        protected virtual async Task<int> WriteFile()
        {
            // Returns 0 at once when an archive is handed to a thread, so callers learn of archive
            // failures only from ZipStatus in the cache. For a single file it returns
            // WriteOneFile's code.
            int nResult = 0;
            DownLoadCheckResult downLoadCheckResult = DownLoadCheckResult;
            int requiredPermission = downLoadCheckResult.RequiredPermission;
            try
            {
                // The archive builders create their zips in TempPath, so the folder must exist
                // before any of them runs.
                if (!Directory.Exists(TempPath))
                {
                    Directory.CreateDirectory(TempPath);
                }
                downLoadCheckResult.MsgToken = WebsiteUtility.CurrentUserToken;
                if (downLoadCheckResult.IsCompressed)
                {
                    // The archive builders read this field, so it is set before any of them
                    // starts.
                    Cache = new EDoc2CacheManager("zipCache", true);

                    if (downLoadCheckResult.DownloadFolderInfos.Count == 0)//下载文件
                    {
                        if (Async)
                        {
                            // The thread receives the permission and a copy of the query string in
                            // a StateWrapper. WriteMultiFileEx attaches those queries to each file
                            // for watermarking instead of reading the request.
                            Thread thread = new Thread(state =>
                            {
                                StateWrapper wrapper = state as StateWrapper;
                                if (wrapper != null)
                                {
                                    WriteMultiFileEx(wrapper);
                                }
                            })
                            {
                                IsBackground = true
                            };
                            // When Current is null, the wrapper gets an empty dictionary of
                            // queries.
                            thread.Start(new StateWrapper()
                            {
                                Permission = requiredPermission,
                                Queries = Current?.Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString()) ?? new Dictionary<string, string>(),

                            });
                        }
                        else
                        {
                            // Inline path: the caller waits for the whole archive to be built.
                            await WriteMultiFile(requiredPermission);
                        }
                    }
                    else if (downLoadCheckResult.DownloadFolderInfos.Count > 0)//文件和文件夹
                    {
                        // The files-and-folders archive is always built on a background thread,
                        // whatever Async says. This method returns 0 straight away, and progress
                        // is read from the cache.
                        // The query string is copied before the thread starts, as for the files' archive.
                        var queries = Current?.Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString()) ?? new Dictionary<string, string>();
                        // Queries are set on each file before the thread starts, so GetFileStream
                        // finds them already filled and never falls back to the request.
                        downLoadCheckResult.DownloadDocInfos.ForEach(docInfo => docInfo.Queries = queries);
                        var thread = new Thread(perm => { WriteMultiFileAndFolder(perm); })
                        {
                            IsBackground = true
                        };
                        thread.Start(requiredPermission);
                    }
                }
                else//单文件
                {
                    // A single file goes straight to the response body, and only the first entry
                    // of DownloadDocInfos is used.
                    nResult = await WriteOneFile(downLoadCheckResult.DownloadDocInfos[0], Current.Response.Body);
                }
            }

            catch (Exception ex)
            {
                // The exception is logged with an empty category and then rethrown, so Download's
                // finally still runs.
                LogManager.Error("", ex.ToString());
                throw;
            }
            return nResult;
        }

        /// <summary>
        /// 将一个文件写入目标流中
        /// </summary>
        /// <param name="downloadDocInfo">下载信息</param>
        /// <param name="outputStream">输出流</param>
        /// <returns>0或者非0  0代表成功</returns>
        protected async Task<int> WriteOneFile(DownloadDocInfo downloadDocInfo, Stream outputStream)
        {
            // Opens the file's stream, or an empty one when the recorded size is zero, and hands
            // it to WriteData, which also closes it.
            int nResult = 0;

            var fileName = downloadDocInfo.FileName;
            string contentType = downloadDocInfo.ContentType;
            // Example: MasterFileId 0 with FileId 55 gives 55, while MasterFileId 40 gives 40.
            int nMasterFileId = downloadDocInfo.MasterFileId > 0 ? downloadDocInfo.MasterFileId : downloadDocInfo.FileId;
            Stream stream = null;
            // Files recorded with size zero skip storage and write an empty MemoryStream, so the
            // zip entry or the response still appears, with no bytes.
            if (downloadDocInfo.FileSize > 0)
            {
                var (getByFAResult, fileStream) = await GetFileStream(downloadDocInfo);
                // If storage returns a zero-length stream for a non-empty record, the method
                // returns 614 without calling WriteData. The FDFS platform skips this length
                // check.
                if (downloadDocInfo.StoragePlatform != StoragePlatform.MELVOZA_STORAGE_PLATFORM_FDFS && fileStream.Length == 0)
                {
                    LogManager.Error("WriteOneFile", $"FileVerId={downloadDocInfo.FileVerId}的文件实体大小是0, storagePlatform={downloadDocInfo.StoragePlatform}");
                    nResult = 614;
                    return nResult;
                }

                // This is GetFileStream's code; WriteData runs only when it is 0.
                nResult = getByFAResult;
                stream = fileStream;
            }
            else
            {
                stream = new MemoryStream();
            }

            if (nResult == 0)
            {
                nResult = WriteData(stream, outputStream, nMasterFileId, downloadDocInfo, fileName, contentType);
            }
            return nResult;
        }

        /// <summary>
        /// 将多个文件写入目标流中
        /// </summary>
        /// <param name="requiredPermission">要求的权限编号</param>
        protected virtual async Task WriteMultiFile(object requiredPermission)
        {
            // The name is a timestamp to the second plus random hex, so archives started in the
            // same second still get different names.
            var zipPath = Path.Combine(TempPath, NewZipFileName("yyyyMMddHHmmss"));

            try
            {
                int nResult = 0;

                // A fresh status goes into the cache under ZipGuid at once, so a poller finds an
                // entry even before the fields below are set.
                ZipStatus = new ZipStatus();
                Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                ZipStatus.Status = "Begin";
                ZipStatus.TotalSize = AllfileTotalSize;
                ZipStatus.ZipName = Path.GetFileName(zipPath);
                Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                List<DownloadDocInfo> docInfos = DownLoadCheckResult.DownloadDocInfos;
                var hash = string.Empty;

                // True means an archive with the same versions was finished earlier and its file
                // is still in TempPath. In that case the task key is pointed at the old status and
                // its ZipName, messages are sent as if the files were downloaded, and nothing is
                // zipped.
                if (DealWriteMultiFileHash(docInfos, (int)requiredPermission, FileVerId, out hash))
                {
                    var old_zipStatus = (ZipStatus)Cache[hash];
                    Cache.Add(ZipGuid, old_zipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    foreach (var item in docInfos)
                    {
                        SendDownloadMessage(item);
                    }
                    return;
                }

                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipPath)))
                {
                    ZipStatus.Status = "Ziping";
                    Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    // Level 0 stores entries without compression.
                    s.SetLevel(0);


                    // After the first failure nResult stays non-zero, so the remaining files are
                    // skipped and no entries are added for them.
                    foreach (var docInfo in docInfos)
                    {
                        if (nResult == 0)
                        {
                            var fileName = docInfo.FileName;
                            ZipStatus.CurrentFileName = fileName;
                            ZipEntry entry = new ZipEntry(fileName);
                            entry.IsUnicodeText = true;
                            entry.DateTime = DateTime.Now;
                            // The entry is opened first; WriteOneFile then streams the file's
                            // bytes into it.
                            s.PutNextEntry(entry);
                            nResult = await WriteOneFile(docInfo, s);
                            // Progress adds the recorded FileSize even when the write failed.
                            // Example: files of 100 and 250 bytes give positions 100, then 350.
                            CurrentDownLoadSize += docInfo.FileSize;
                            ZipStatus.CurrentPosition = CurrentDownLoadSize;
                            Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                        }
                    }

                    s.Finish();
                    s.Close();
                }

                // A failure that already set Status to Error, as WriteData's catch does, keeps its
                // text. Only a code returned without that becomes ErrorCode plus the number, such
                // as ErrorCode614 after a zero-length stream.
                if (nResult != 0 && ZipStatus.Status == "Ziping")
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = "ErrorCode" + nResult;
                }
                // Only a clean run reaches Complete, and only then is the status also stored under
                // the hash key, so later identical requests can reuse the file. When watermarking
                // is on the hash is empty, so nothing is stored.
                if (ZipStatus.Status == "Ziping")
                {
                    ZipStatus.Status = "Complete";
                    if (!string.IsNullOrEmpty(hash))
                    {
                        Cache.Add(hash, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    }

                }

            }
            catch (Exception ex)
            {

                // Missing file or directory errors become ErrorCode601, and the messages 631 and
                // 632 become ErrorCode631 and ErrorCode632. Any other error keeps the full
                // exception text, and the partial zip is deleted in every case.
                if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = "ErrorCode601";
                }
                else
                {
                    ZipStatus.Status = "Error";
                    if (ex.Message == "631" || ex.Message == "632")
                    {
                        ZipStatus.Ex = "ErrorCode" + ex.Message;
                    }
                    else
                    {
                        ZipStatus.Ex = ex.ToString();
                    }
                }
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

            }
            // Final write of the status under ZipGuid, reached after success and after a caught
            // failure. The reuse return skips it, having already pointed the key at the old
            // status.
            Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
        }

        /// <summary>
        /// 将多个文件写入目标流中
        /// </summary>
        /// <param name="wrapper">权限编号与请求参数</param>
        protected virtual async Task WriteMultiFileEx(StateWrapper wrapper)
        {
            // Same flow as WriteMultiFile, but the permission comes from the wrapper and the query
            // copy is attached to each file before WriteOneFile.
            var requiredPermission = wrapper.Permission;

            // Milliseconds are included in the timestamp here.
            var zipPath = Path.Combine(TempPath, NewZipFileName("yyyyMMddHHmmssfff"));

            try
            {
                int nResult = 0;

                ZipStatus = new ZipStatus();
                Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                ZipStatus.Status = "Begin";
                ZipStatus.TotalSize = AllfileTotalSize;
                ZipStatus.ZipName = Path.GetFileName(zipPath);
                Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                List<DownloadDocInfo> docInfos = DownLoadCheckResult.DownloadDocInfos;
                string hash = string.Empty;

                if (DealWriteMultiFileHash(docInfos, requiredPermission, FileVerId, out hash))
                {
                    var old_zipStatus = (ZipStatus)Cache[hash];
                    Cache.Add(ZipGuid, old_zipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    foreach (var item in docInfos)
                    {
                        SendDownloadMessage(item);
                    }
                    return;
                }

                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipPath)))
                {
                    ZipStatus.Status = "Ziping";
                    Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    s.SetLevel(0);


                    foreach (var docInfo in docInfos)
                    {
                        if (nResult == 0)
                        {
                            var fileName = docInfo.FileName;
                            ZipStatus.CurrentFileName = fileName;
                            ZipEntry entry = new ZipEntry(fileName);
                            entry.IsUnicodeText = true;
                            entry.DateTime = DateTime.Now;
                            s.PutNextEntry(entry);
                            // Attaching the queries here means GetFileStream's watermark step
                            // never reads the request from this thread.
                            docInfo.Queries = wrapper.Queries;
                            nResult = await WriteOneFile(docInfo, s);
                            CurrentDownLoadSize += docInfo.FileSize;
                            ZipStatus.CurrentPosition = CurrentDownLoadSize;
                            Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                        }
                    }

                    s.Finish();
                    s.Close();
                }

                if (nResult != 0 && ZipStatus.Status == "Ziping")
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = "ErrorCode" + nResult;
                }
                if (ZipStatus.Status == "Ziping")
                {
                    ZipStatus.Status = "Complete";
                    if (!string.IsNullOrEmpty(hash))
                    {
                        Cache.Add(hash, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    }

                }

            }
            catch (Exception ex)
            {

                if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = "ErrorCode601";
                }
                else
                {
                    ZipStatus.Status = "Error";
                    if (ex.Message == "631" || ex.Message == "632")
                    {
                        ZipStatus.Ex = "ErrorCode" + ex.Message;
                    }
                    else
                    {
                        ZipStatus.Ex = ex.ToString();
                    }
                }
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
            }
            Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
        }

        /// <summary>
        /// 处理批量下载的压缩文件名
        /// </summary>
        /// <param name="docInfos"></param>
        /// <param name="requiredPermission"></param>
        /// <param name="fileVerId"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        protected virtual bool DealWriteMultiFileHash(List<DownloadDocInfo> docInfos, int requiredPermission, int fileVerId, out string hash)
        {
            // The hash input is the FileVerIds each followed by a comma, so versions 12 and
            // 345 give "12,345,". Item order changes the string and so changes the hash.
            hash = string.Empty;
            var sb = new StringBuilder("");
            foreach (var item in docInfos)
            {
                var fileVerId_str = item.FileVerId.ToString();
                sb.Append(fileVerId_str).Append(',');
                // Every item's FileSize is added to AllfileTotalSize while the key is built,
                // whether or not a hash is then used.
                AllfileTotalSize += item.FileSize;
            }
            // A watermarked archive belongs to its own request, so it is neither reused nor
            // recorded under a shared key.
            if (!NotWatermark)
            {
                return false;
            }
            // The hash of the version list is the shared cache key.
            hash = WebsiteUtility.GetHash(sb.ToString());
            // A cached status alone is not enough: the archive it names must still exist in
            // TempPath, because TimedClearTempFiles deletes old files regardless of cache expiry.
            if (Cache[hash] != null)
            {
                var zipName = ((ZipStatus)Cache[hash]).ZipName;
                return File.Exists(Path.Combine(TempPath, zipName));
            }
            return false;
        }

        /// <summary>
        /// 将数据写入
        /// </summary>
        /// <param name="stream">数据流</param>
        /// <param name="outputStream">输出流</param>
        /// <param name="nMasterFileId"></param>
        /// <param name="downloadDocInfo"></param>
        /// <param name="fileName">文件名</param>
        /// <param name="contentType">内容类别</param>
        /// <returns>0或者非0  0代表成功</returns>
        protected virtual int WriteData(Stream stream, Stream outputStream, int nMasterFileId, DownloadDocInfo downloadDocInfo, string fileName, string contentType)
        {
            // Picks a writer, lets it copy stream into outputStream, and sends a download message
            // when the writer reports success. It returns 0, or 614 after any exception; the
            // exception is logged and also marks ZipStatus Error when an archive is in progress.
            int nResult = 0;
            try
            {
                WriterBase downloaderWriter = null;


                var encryptedEngine = new EncryptedEngine();

                // An encryption engine reporting one particular name gets its dedicated writer.
                // Any other name, or no encryption info at all, uses NormalWriter.
                if (encryptedEngine.EncryptInfo != null)
                {
                    if (encryptedEngine.EncryptInfo.Name == "Tipray")
                    {
                        downloaderWriter = new TiprayWriter();
                    }
                    else
                    {
                        downloaderWriter = new NormalWriter();
                    }
                }
                else
                {
                    downloaderWriter = new NormalWriter();
                }

                if (nResult == 0 && downloaderWriter != null)
                {
                    downloaderWriter.Downloader = this;
                    // A message is sent only when the writer returns true.
                    var isDownloaded = downloaderWriter.WriteData(stream, outputStream, fileName, contentType, downloadDocInfo, encryptedEngine);
                    //发送下载消息
                    if (isDownloaded)
                    {
                        this.SendDownloadMessage(downloadDocInfo);
                    }
                }
            }

            catch (Exception ex)
            {
                if (ZipStatus != null)
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = ex.ToString();
                }

                LogManager.Error("", GetType().Name + ", " + ex?.ToString());
                nResult = 614;
            }
            finally
            {
                // The input stream is closed on every path, so WriteData owns it once called and
                // callers must not reuse it.
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return nResult;
        }

        /// <summary>
        /// 得到文件流
        /// </summary>
        /// <param name="downloadDocInfo"></param>
        /// <returns></returns>
        protected virtual async Task<(int, Stream)> GetFileStream(DownloadDocInfo downloadDocInfo)
        {
            // The storage location combines the region from the check result with the file's own
            // storage platform and id.
            var info = new RuleStorageResult
            {
                RegionId = DownLoadCheckResult.RegionId,
                RegionUrl = DownLoadCheckResult.RegionUrl,
                RegionType = DownLoadCheckResult.RegionType,
                StoragePlatform = downloadDocInfo.StoragePlatform,
                StorageId = downloadDocInfo.StorageId,
            };
            // The version id, not the file id, selects which data is read.
            var masterVerId = downloadDocInfo.FileVerId;

            var faInput = new FAInput(masterVerId, FileStorageType.FILE_DATA, info, downloadDocInfo.FileName);

            Stream fileStream = await RegionApi.CreateFileAgent().OpenReadAsync(faInput);

            // 添加水印
            if (!NotWatermark)
            {
                // When a watermark is wanted, the opened stream is wrapped and the filter's stream
                // is returned instead. The filter receives the file, the version, the query values
                // and the raw flags.
                var watermarkFilter = new WatermarkFilter();
                // Queries already set by a background path are kept; otherwise the current
                // request's query string is copied, which needs a live request.
                downloadDocInfo.Queries = downloadDocInfo.Queries ?? Current.Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString());
                watermarkFilter.FilterContext = new DownloadFileHandle(downloadDocInfo.FileId, masterVerId, downloadDocInfo.Queries, "", notWatermark, notfile);
                watermarkFilter.MsgToken = this.Token;

                fileStream = watermarkFilter.DownLoadStream(fileStream, DownLoadCheckResult.MsgToken, downloadDocInfo);

            }

            // The code is always 0 here; storage failures surface as exceptions.
            return (0, fileStream);

        }

        /// <summary>
        /// 将多个文件和文件夹写入目标流中
        /// </summary>
        /// <param name="requiredPermission">要求的权限编号</param>
        protected virtual async Task WriteMultiFileAndFolder(object requiredPermission)
        {
            // Folder variant: it writes a data-less entry for each folder path, then each file
            // under its folder path. When no watermark is wanted, it reuses a finished archive
            // found by a folder-and-version hash.
            var zipPath = Path.Combine(TempPath, NewZipFileName("yyyyMMddHHmmss"));

            try
            {
                ZipStatus = new ZipStatus();
                Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                ZipStatus.Status = "Begin";
                ZipStatus.TotalSize = AllfileTotalSize;
                ZipStatus.ZipName = Path.GetFileName(zipPath);
                Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                List<DownloadDocInfo> docInfos = DownLoadCheckResult.DownloadDocInfos;
                var hash = string.Empty;

                // Same reuse rule as the file-only archive, but the key also includes the folder
                // ids.
                if (DealWriteMultiFolderAndFileHash(out hash))
                {
                    var old_zipStatus = (ZipStatus)Cache[hash];
                    Cache.Add(ZipGuid, old_zipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    foreach (var item in docInfos)
                    {
                        SendDownloadMessage(item);
                    }
                    return;
                }

                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipPath)))
                {
                    ZipStatus.Status = "Ziping";
                    Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    s.SetLevel(0);

                    //字段压缩文件夹
                    foreach (var downloadFolderInfo in DownLoadCheckResult.DownloadFolderInfos)
                    {
                        // Folder entries carry no data, and their Path is used as given.
                        ZipEntry entry = new ZipEntry(downloadFolderInfo.Path);
                        entry.IsUnicodeText = true;
                        s.PutNextEntry(entry);
                    }

                    //循环压缩文件序列
                    foreach (var file in docInfos)
                    {
                        var fileName = file.FileName;
                        ZipStatus.CurrentFileName = fileName;
                        Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));

                        // Joins Path and FileName with one slash: "docs" and "a.txt" give
                        // "docs/a.txt", and "docs/" gives the same result.
                        ZipEntry entry = new ZipEntry(file.Path.EndsWith("/") ? file.Path + fileName : file.Path + "/" + fileName);
                        entry.DateTime = DateTime.Now;
                        entry.IsUnicodeText = true;
                        s.PutNextEntry(entry);

                        // In the folder variant every file is attempted whatever happened to
                        // earlier ones; a failed one marks the archive Error.
                        int nResult = await WriteOneFile(file, s);
                        if (nResult != 0 && ZipStatus.Status == "Ziping")
                        {
                            ZipStatus.Status = "Error";
                            ZipStatus.Ex = "ErrorCode" + nResult;
                        }
                        CurrentDownLoadSize += file.FileSize;
                        ZipStatus.CurrentPosition = CurrentDownLoadSize;
                        Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    }

                    s.Finish();
                    s.Close();
                }

                // Only a run with no file errors reaches Complete and is cached under the hash.
                if (ZipStatus.Status == "Ziping")
                {
                    ZipStatus.Status = "Complete";
                    if (!string.IsNullOrEmpty(hash))
                    {
                        Cache.Add(hash, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
                    }

                }

            }
            catch (Exception ex)
            {

                // Unlike the file-only builders, messages 631 and 632 are not turned into codes
                // here; the full exception text is kept.
                if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = "ErrorCode601";
                }
                else
                {
                    ZipStatus.Status = "Error";
                    ZipStatus.Ex = ex.ToString();
                }
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
            }
            Cache.Add(ZipGuid, ZipStatus, new ExpirationCacheDependency(TimeSpan.FromHours(CacheTime)));
        }

        /// <summary>
        /// 发送消息 (不影响下载)
        /// </summary>
        /// <param name="downloadDocInfo"></param>
        protected virtual void SendDownloadMessage(DownloadDocInfo downloadDocInfo)
        {
            // The task is not awaited, so a failed message never affects the download. The flags
            // and tokens are read when the task runs, not when it is queued.
            Task.Factory.StartNew(
              () =>
              {
                  var fileId = downloadDocInfo.FileId;
                  var fileVerId = downloadDocInfo.FileVerId;
                  if (DownLoadCheckResult.NeedMessage)
                  {
                      // While impersonating, the message is sent under the check result's MsgToken
                      // rather than Token.
                      var token = DownLoadCheckResult.Impersonating ? DownLoadCheckResult.MsgToken : Token;
                          
                      // Example: FileVerId 0 sends a plain message for any file. FileVerId 12
                      // sends a plain message for version 12 and a version download message for
                      // version 13.
                      if (FileVerId == 0 || FileVerId == fileVerId)
                      {
                          RegionApi.SendDownloadMessage(token, fileId, false, UserHostAddress, "");
                      }
                      else
                      {
                          RegionApi.SendFileVersionDownloadMessage(token, fileId, UserHostAddress);
                      }
                  }
              });

        }

        private static string NewZipFileName(string timeFormat)
        {
            // The 16 random bytes become 32 lowercase hex digits. The name is the timestamp (14
            // digits for yyyyMMddHHmmss), an underscore, the hex, then .zip.
            var bytes = new byte[16];
            RandomNumberGenerator.Fill(bytes);
            return DateTime.Now.ToString(timeFormat) + "_" + BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant() + ".zip";
        }

        /// <summary>
        /// Key text is each folder id followed by ';', then each version followed by ','. Folders 7
        /// and 9 with version 12 give "7;9;12,".
        /// </summary>
        private void GetFolderAndFileIdStrting(out StringBuilder sb)
        {
            sb = new StringBuilder();
            foreach (var folderInfo in DownLoadCheckResult.DownloadFolderInfos)
            {
                var folderId = folderInfo.FolderId;
                sb.Append(folderId).Append(';');
            }
            foreach (var docInfo in DownLoadCheckResult.DownloadDocInfos)
            {
                sb.Append(docInfo.FileVerId).Append(',');
            }
        }

        /// <summary>
        /// 处理批量下载的压缩文件名
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        private bool DealWriteMultiFolderAndFileHash(out string hash)
        {
            hash = string.Empty;
            // A watermarked archive belongs to its own request, as for the files' archive.
            if (!NotWatermark)
            {
                return false;
            }
            StringBuilder sb;
            GetFolderAndFileIdStrting(out sb);
            hash = WebsiteUtility.GetHash(sb.ToString());
            // Reuse also requires the archive file to still exist in TempPath.
            if (Cache[hash] != null)
            {
                var zipName = ((ZipStatus)Cache[hash]).ZipName;
                return File.Exists(Path.Combine(TempPath, zipName));
            }
            return false;
        }
        #endregion
        #region 清理压缩文件和S3文件块
        /// <summary>
        /// Static folder for built archives, wwwroot/external/ziptemp below the application base
        /// directory. WriteFile creates it on demand and the timer prunes it.
        /// </summary>
        public static string TempPath = string.Format("{0}wwwroot{1}external{2}ziptemp", AppDomain.CurrentDomain.BaseDirectory, Path.DirectorySeparatorChar, Path.DirectorySeparatorChar);

        /// <summary>
        /// Each call creates a new auto-resetting timer that fires every 8 hours (1000*60*60*8 =
        /// 28,800,000 ms). It does not run at once.
        /// </summary>
        public static void TimedClearTempFiles()
        {
            var timer = new System.Timers.Timer
            {
                AutoReset = true,
                Enabled = true,
                Interval = 1000 * 60 * 60 * 8
            };

            timer.Elapsed += new System.Timers.ElapsedEventHandler((object sender, System.Timers.ElapsedEventArgs args) =>
            {
                // One timestamp is used for both folders, so all ages are measured from the same
                // moment.
                DateTime now = DateTime.Now;
                try
                {
                    LogManager.Info("定时清理压缩文件...");
                    var dir = TempPath;
                    if (Directory.Exists(dir))
                    {
                        var files = Directory.GetFiles(dir);

                        foreach (var file in files)
                        {
                            var fileInfo = new FileInfo(file);
                            if (fileInfo.Exists)
                            {
                                // Age is measured from creation time. With a cache time of 24, a
                                // file created 25 hours ago is deleted and one 23 hours old stays.
                                if ((now - fileInfo.CreationTime).TotalHours >= WebsiteConfig.DownLoadFileCacheTime)
                                {
                                    fileInfo.Delete();
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("TimedClearTempFiles", "定时删除压缩文件-" + ex.Message, ex.ToString());
                }
                // Separate try blocks let the chunk folder be cleaned even if the archive folder
                // failed. A failure inside a loop still stops the remaining files of that folder.
                try
                {
                    LogManager.Info("定时清理S3块缓存文件...");
                    var dir = $@"{AppDomain.CurrentDomain.BaseDirectory}wwwroot{Path.DirectorySeparatorChar}external{Path.DirectorySeparatorChar}S3Upload{Path.DirectorySeparatorChar}";
                    if (Directory.Exists(dir))
                    {
                        var files = Directory.GetFiles(dir);

                        foreach (var file in files)
                        {
                            var fileInfo = new FileInfo(file);
                            if (fileInfo.Exists)
                            {
                                // Upload chunk files use a fixed 24-hour limit instead of the
                                // configured cache time.
                                if ((now - fileInfo.CreationTime).TotalHours >= 24)
                                {
                                    fileInfo.Delete();
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("TimedClearTempFiles", "定时清理S3块缓存文件-" + ex.Message, ex.ToString());
                }
            });
        }
        #endregion
        /// <summary>
        /// Carries the permission and a copy of the query string to the background thread in one
        /// object, because Thread.Start takes a single argument.
        /// </summary>
        public class StateWrapper
        {
            public int Permission { get; set; }
            public Dictionary<string, string> Queries { get; set; }
        }
    }
}
