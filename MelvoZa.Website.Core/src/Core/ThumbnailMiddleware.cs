/*
 * ASP.NET Core middleware that answers thumbnail requests whose path contains
 * "Thumbnails/default/{fileId}". Invoke parses the id, may redirect to another region's server,
 * prunes an on-disk cache under wwwroot/external/tempFileThumbnails, then picks a source. GIFs are
 * copied from the original file into the cache and streamed back unchanged. Thumbnails from the
 * conversion service are fetched into the cache, and other thumbnails are read from a storage
 * directory. Found images are re-encoded to JPEG. When none is found, an empty body is returned
 * and thumbnail generation is resubmitted in the background.
 */
using MelvoZa.Api.Region;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.RuleStorageService;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.Storage;
using MelvoZa.Package;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using System.DrawingCore;
using System.DrawingCore.Imaging;
using System.Configuration;
using MelvoZa.FDFS;
using System.Collections.Generic;

namespace MelvoZa.Website.Core
{
    /// <summary>
    /// 文件缩略图服务
    /// </summary>
    public class ThumbnailMiddleware
    { 
        /// <summary>
        /// Stored by the constructor but not called in Invoke, so the pipeline ends here for every
        /// request that reaches this middleware.
        /// </summary>
        private readonly RequestDelegate _next;

        public ThumbnailMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            var requestUrl = context.Request.Path.ToString();
            string fileId = string.Empty;
            // Everything after the marker is the id part; for example
            // "/x/Thumbnails/default/123.jpg" splits into "/x/" and "123.jpg". A path without the
            // marker yields a single piece, which leaves fileId empty.
            string[] requestUrls = requestUrl.Split(new string[] { "Thumbnails/default/" }, StringSplitOptions.RemoveEmptyEntries);
            string type = context.Request.Query["type"].ToString();
            if (requestUrls.Length > 1)
            {
                // Slashes are removed before the extension is stripped, e.g. "123.jpg/" becomes
                // "123.jpg" and then "123".
                fileId = requestUrls[requestUrls.Length - 1].Replace("/", "");
                fileId = Path.GetFileNameWithoutExtension(fileId);
            }
            // With no id, an empty body is answered instead of an error status.
            if (string.IsNullOrEmpty(fileId))
            {
                context.Response.Clear();
                context.Response.ContentType = "application/jpg";
                await context.Response.WriteAsync(string.Empty);
                return;
            }

            Thread.Sleep(1);
            // The id must be numeric: Convert.ToInt32 throws FormatException for other text, and
            // Invoke does not catch it.
            int iFileId = Convert.ToInt32(fileId);
            // A non-empty result is another region's server address plus this path, and the client
            // is redirected there instead of being served locally.
            string rurl = IsToBrandRegion(iFileId, requestUrl);
            if (!string.IsNullOrEmpty(rurl))
            {
                context.Response.Redirect(rurl);
                return;
            }
            string strTempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "tempFileThumbnails");
            if (!Directory.Exists(strTempPath))
            {
                Directory.CreateDirectory(strTempPath);
            }

            #region delete cache
            int deletecachedays;
            try
            {
                // The setting is a negative day offset from now. The default -3 removes cache
                // files created three or more days ago. A positive value moves the cutoff into the
                // future, so every cached file is removed.
                string sdeleteFileCache = System.Configuration.ConfigurationSettings.AppSettings["fileThumbnailsDeleteDays"];
                //缩略图删除文件时间配置
                deletecachedays = string.IsNullOrEmpty(sdeleteFileCache) ? -3 : Convert.ToInt32(sdeleteFileCache);
            }
            catch
            {
                deletecachedays = -3;
                LogManager.Error("ThumbnailMiddlewareExtensions.Invoke", "缩略图缓存文件清除配置：fileThumbnailsDeleteDays异常！", null);
            }
            // Pruning walks the whole cache tree on every request, before any image is looked up.
            DeleteFolder(strTempPath, deletecachedays);
            #endregion

            // A record whose FileId is 0 gets the requested id, so later logging and task
            // resubmission carry it.
            var file = RegionApi.GetFileById(iFileId);
            if (file != null && file.FileId == 0)
                file.FileId = iFileId;
            int result = 0;

            if (result != 0 || file == null)
            {
                context.Response.Clear();
                context.Response.ContentType = "application/jpg";
                await context.Response.WriteAsync(string.Empty);
                return;
            }

            // The cache name combines id, latest version id and the raw type query value. For
            // example, id 123, version 45 and type "small" give "123_45small.jpg", so a new file
            // version misses the old cache entry.
            string tempFileImage = Path.Combine(strTempPath, iFileId.ToString() + '_' + file.FileLastVerId.ToString() + type + ".jpg");
            // type comes straight from the query string, so the combined path is rejected unless
            // it resolves inside the cache directory.
            if (!IsUnderDirectory(tempFileImage, strTempPath))
            {
                context.Response.Clear();
                context.Response.ContentType = "application/jpg";
                await context.Response.WriteAsync(string.Empty);
                return;
            }
            if (file.FileExtName.Equals(".gif", StringComparison.OrdinalIgnoreCase))
            {
                //gif图的处理
                tempFileImage = Path.Combine(strTempPath, iFileId.ToString() + '_' + file.FileLastVerId.ToString() + type + ".gif");
                if (!IsUnderDirectory(tempFileImage, strTempPath))
                {
                    context.Response.Clear();
                    context.Response.ContentType = "application/jpg";
                    await context.Response.WriteAsync(string.Empty);
                    return;
                }
                // On a cache miss, the original file itself is copied into the cache as the GIF,
                // with no resizing.
                if (!File.Exists(tempFileImage))
                {
                    Stream stream = await GetOriginFile(file);
                    CreateFileThumbnails(tempFileImage, stream);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                if (File.Exists(tempFileImage))
                {
                    context.Response.Clear();
                    context.Response.ContentType = "image/gif";

                    // The cached GIF is streamed in 102400-byte chunks, flushing after each chunk,
                    // until the file length has been written.
                    FileStream fsm = new FileStream(tempFileImage, FileMode.Open, FileAccess.Read);

                    long dataToRead = fsm.Length;

                    // Read the bytes.

                    byte[] stream1 = new byte[102400];

                    int lengthRead;

                    while (dataToRead > 0)
                    {

                        // Read the data in buffer

                        lengthRead = fsm.Read(stream1, 0, Convert.ToInt32(102400));
                        context.Response.Body.Write(stream1, 0, lengthRead);
                        context.Response.Body.Flush();
                        dataToRead = dataToRead - lengthRead;
                    }
                    if (fsm != null)
                    {
                        fsm.Close();
                    }
                    return;
                }
                context.Response.Clear();
                context.Response.ContentType = "application/jpg";
                await context.Response.WriteAsync(string.Empty);
                return;
            }

            // The stored thumbnail value decides the source. Because type is appended to it, the
            // non-empty check below passes even when only type is set.
            string guidString = RegionApi.GetFileThumbnailByFileId(iFileId);
            //得到缩略图的规范变量
            guidString += type;
            if (!string.IsNullOrEmpty(guidString))
            {
                // Values containing "thumbnails" are treated as conversion-service output and
                // cached under tempFileImage.
                if (guidString.Contains("thumbnails"))
                {
                    //缩略图是由tss转换模式生成
                    if (File.Exists(tempFileImage))
                    {
                        context.Response.Clear();
                        context.Response.ContentType = "application/jpg";
                        byte[] bytes;
                        // A cache hit is decoded and re-encoded as JPEG rather than sent as raw
                        // bytes.
                        using (var cachedImage = new Bitmap(tempFileImage))
                            bytes = BitmapToBytes(cachedImage);
                        context.Response.Body.Write(bytes, 0, bytes.Length);
                        context.Response.Body.Flush();
                        return;
                    }
                    // On a miss, the conversion output is written to tempFileImage, and control
                    // falls through to the common code below, which reads it back or resubmits the
                    // task.
                    Stream stream = await GetConversionFile(guidString, file);
                    CreateFileThumbnails(tempFileImage, stream);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                else
                {
                    // Otherwise the stored value is a path relative to the directory returned for
                    // id 7. For example, "/a/b.jpg" becomes "a\b.jpg" under DirPath. If that
                    // directory is null, tempFileImage keeps the cache path computed earlier.
                    var storageDir = RegionApi.GetStorageDirectory(7);
                    if (result == 0 && storageDir != null)
                    {
                        string thumbanailPath = guidString.TrimStart('/').Replace('/', '\\');
                        tempFileImage = Path.Combine(storageDir.DirPath, thumbanailPath);
                        if (!IsUnderDirectory(tempFileImage, storageDir.DirPath))
                        {
                            context.Response.Clear();
                            context.Response.ContentType = "application/jpg";
                            await context.Response.WriteAsync(string.Empty);
                            return;
                        }
                    }
                }
            }

            context.Response.Clear();
            context.Response.ContentType = "application/jpg"; ;
            // A missing image yields an empty body plus a background resubmission of the thumbnail
            // task.
            if (!File.Exists(tempFileImage))
            {
                ReAddThumbnailTask(file, guidString);
                await context.Response.WriteAsync(string.Empty);

                return;
            }
            byte[] bitmap;
            using (var thumbImage = new Bitmap(tempFileImage))
                bitmap = BitmapToBytes(thumbImage);
            context.Response.Body.Write(bitmap, 0, bitmap.Length);
            context.Response.Body.Flush();

        }
        #region 根据拥有文件分支域下架文件

        /// <summary>
        /// 根据拥有文件分支域下架文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        public string IsToBrandRegion(int fileId, string requestUrl)
        {
            // Only the head region redirects. It reads the storage records of the file's latest
            // version, and when the first record belongs to a non-head region it returns that
            // region's server address with the original path appended. In every other case it
            // returns an empty string.
            var file = RegionApi.GetFileById(fileId);
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Head)
            {
                IList<EDoc2FileStorageInfo> storages;
                WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(file.FileLastVerId, out storages);
                if (storages.Count > 0)
                {
                    IEDoc2Region ieDoc2Region;
                    WebsiteUtility.Instance.RegionManagement.GetRegionById(storages[0].RegionId, out ieDoc2Region);
                    if (ieDoc2Region.RegionType != RegionTypes.Head)
                    {
                        return ieDoc2Region.RegionServer + requestUrl;
                    }
                }
            }
            return "";
        }
        #endregion
        /// <summary>
        /// Always false; nothing in this class reads it.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        private static bool IsUnderDirectory(string path, string baseDir)
        {
            // A trailing separator is appended so that a sibling such as "C:\cache2\x.jpg" does
            // not match the base "C:\cache". Both paths are normalised with GetFullPath, so ".."
            // segments are resolved before the comparison.
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="path"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool CreateFileThumbnails(string path, Stream stream)
        {
            try
            {
                // Any existing file at path is deleted first, even when stream is null and nothing
                // replaces it.
                if (File.Exists(path))
                    File.Delete(path);
                if (stream == null) return false;
                using (var outFileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    int lengthToRead = 10240;
                    // The copy relies on Position and Length, so the stream must be seekable. It
                    // works in chunks of at most 10240 bytes; for example, 25000 bytes are copied
                    // as 10240, 10240 and 4520.
                    while (stream.Position < stream.Length)
                    {
                        if (stream.Length - stream.Position < lengthToRead)
                        {
                            lengthToRead = (int)(stream.Length - stream.Position);
                        }

                        var buffer = new byte[lengthToRead];
                        var bytesRead = stream.Read(buffer, 0, lengthToRead);

                        outFileStream.Write(buffer, 0, bytesRead);
                    }

                    outFileStream.Close();
                }
            }
            catch
            {
                // Any exception turns into false. The callers in Invoke ignore this result and
                // check File.Exists instead.
                return false;
            }
            return true;
        }

        #region BitmapToBytes
        /// <summary>  
        /// 将Bitmap转换成byte[]  
        /// </summary> 
        /// <param name="bitmap">实例化Bitmap对象</param>
        /// <returns>byte[]</returns>
        public static byte[] BitmapToBytes(Bitmap bitmap)
        {
            // The bitmap is encoded as JPEG into memory, the stream is rewound, and its whole
            // content is copied into an array of exactly its length.
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);//将Bitmap转换成只读的内存流
                byte[] buffer = new byte[stream.Length];//实例化byte[]对象，length值为stream最后的值
                stream.Seek(0, SeekOrigin.Begin);//重置stream的位置
                stream.Read(buffer, 0, Convert.ToInt32(stream.Length));
                return buffer;
            }
        }
        /// <summary>  
        /// 将Bitmap转换成byte[]  
        /// </summary> 
        /// <param name="bitmap">实例化Bitmap对象</param>
        /// <returns>byte[]</returns>
        public static byte[] GifBitmapToBytes(Bitmap bitmap)
        {
            // Same steps as BitmapToBytes but GIF-encoded; nothing in this class calls it.
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Gif);//将Bitmap转换成只读的内存流
                byte[] buffer = new byte[stream.Length];//实例化byte[]对象，length值为stream最后的值
                stream.Seek(0, SeekOrigin.Begin);//重置stream的位置
                stream.Read(buffer, 0, Convert.ToInt32(stream.Length));
                return buffer;
            }
        }

        #endregion
        /// <summary>
        /// 删除过期的文件
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="days"></param>
        private void DeleteFolder(string dir, int days)
        {
            // The single try wraps the loop, so the first exception silently skips the rest of
            // this level. Each recursive call has its own try, so a failure inside a subfolder
            // does not stop its parent.
            try
            {
                //去除文件夹和子文件夹没有写权限的文件夹
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        FileInfo fi = new FileInfo(d);
                        // The ReadOnly attribute is cleared first because File.Delete throws
                        // UnauthorizedAccessException on read-only files.
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        // Creation time, not last write time, decides expiry. With days = -3, a
                        // file created four days ago is deleted and one created two days ago is
                        // kept.
                        if (fi.CreationTime <= DateTime.Now.AddDays(days))
                            File.Delete(d);
                    }
                    else
                    {
                        // Subfolders are recursed into, but the folders themselves are never
                        // removed.
                        DeleteFolder(d, days);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 原始文件转换服务文件
        /// </summary>
        /// <param name="convKey"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        private async Task<Stream> GetConversionFile(String convKey, IEDoc2File file)
        {
            try
            {
                // Looks up the conversion record for the latest version and key; when no record
                // exists, the method returns null.
                var fileVerGuid = RegionApi.GetFileVerGuidByGuidAndFileVerId(file.FileLastVerId, convKey);
                if (fileVerGuid != null)
                {
                    string convExtName = fileVerGuid.FileExtName;
                    // The stored file name is the key plus the record's extension, with a dot
                    // added only when missing; for example, key "abc" and extension "jpg" give
                    // "abc.jpg".
                    string convFileName = convKey + (convExtName.StartsWith('.') ? convExtName : ("." + convExtName));
                    var fileAgent = RegionApi.CreateFileAgent();
                    int convRegionId = RegionConfig.CurrentRegion.RegionId;
                    var convFileStorage = RegionApi.GetConvFileStorageInfo(file.FileLastVerId, convRegionId, convFileName);
                    // Routes the read to the current region and to the storage platform and id
                    // recorded for this conversion file.
                    RuleStorageResult ruleStorageResult = new RuleStorageResult()
                    {
                        RegionId = convRegionId,
                        RegionType = RegionConfig.CurrentRegion.RegionType,
                        RegionUrl = RegionConfig.CurrentRegion.TSAP,
                        StoragePlatform = convFileStorage.StoragePlatform,
                        StorageId = convFileStorage.StorageId
                    };
                    FAInput faInput = new FAInput(file.FileLastVerId,
                        FileStorageType.NormalConv, ruleStorageResult, convFileName);
                    return await fileAgent.OpenReadAsync(faInput).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(string.Format("get conversion file error; convKey={0},error={1}", convKey, ex.ToString()), ex.ToString(), null);
            }

            // Null, on a missing record or a logged exception, tells CreateFileThumbnails there is
            // nothing to write.
            return null;
        }

        private async Task<Stream> GetOriginFile(IEDoc2File file)
        {
            // 先尝试从原文件获取
            try
            {
                // Reads the storage record of the latest version in the current region. A size of
                // zero or less returns null before any read is attempted.
                EDoc2FileStorageInfo fileStorages = RegionApi.GetFileStorageInfo(file.FileLastVerId, RegionConfig.CurrentRegion.RegionId);
                if (fileStorages.FileSize <= 0)
                {
                    return null;
                }
                else
                {
                    RuleStorageResult ruleStorageResult = new RuleStorageResult()
                    {
                        RegionId = RegionConfig.CurrentRegion.RegionId,
                        RegionType = RegionConfig.CurrentRegion.RegionType,
                        StorageId = fileStorages == null ? 1 : fileStorages.StorageId,
                        StoragePlatform = fileStorages == null ? StoragePlatform.FDFS : fileStorages.StoragePlatform,
                        RegionUrl = RegionConfig.CurrentRegion.TSAP
                    };
                    var fileAgent = RegionApi.CreateFileAgent();
                    FAInput faInput = new FAInput(file.FileLastVerId, FileStorageType.Normal, ruleStorageResult, "");
                    // Blocks on .Result inside the async method, so the caller's await waits for
                    // the open to finish.
                    var stream = fileAgent.OpenReadAsync(faInput).Result;
                    return stream;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the file and version ids and turned into a null stream.
                LogManager.Error(string.Format("get origin file error; fileid={0},fileverid={1}", file.FileId, file.FileLastVerId), ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 缩略图不存在时，重新提交一次缩略图生成任务。
        /// </summary>
        /// <param name="file"></param>
        /// <param name="guidString"></param>
        private void ReAddThumbnailTask(IEDoc2File file, string guidString)
        {
            // Fire-and-forget: Invoke sends its empty response without waiting, and errors inside
            // the task are logged, not rethrown.
            Task.Run(() =>
            {
                try
                {
                    // guidString arrives with type appended, so the stored thumbnail record is
                    // deleted whenever either part is non-blank.
                    if (!String.IsNullOrWhiteSpace(guidString))
                    {
                        RegionApi.DeleteFileThumbnailByFileId(file.FileId);
                    }

                    int FileVersionRegionId = RegionApi.GetFileRegionIdByFileVerId(file.FileLastVerId);

                    if (FileVersionRegionId == 0)
                    {
                        // A region id of 0 is turned into an exception, so the catch below logs it
                        // together with the file ids.
                        throw new Exception("regionid=0");
                    }
                    // Resubmits generation to the region that holds this file version, passing the
                    // extension so the thumbnail can be produced.
                    RegionApi.ReAddThumbnailTask(FileVersionRegionId, file.FileId, file.FileLastVerId, file.FileExtName);
                }
                catch (Exception ex)
                {
                    LogManager.Error("ThumbnailMiddlewareExtensions ReAddThumbnailTask error fileid=" + file.FileId + ",fileverId=" + file.FileLastVerId, ex.ToString(), null);
                }
            });
        }


    }
}
