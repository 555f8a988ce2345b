/*
 * Serves files requested under /resourcefiles/ from a shared storage area chosen by a root folder
 * id in the query string, and passes every other request to the next middleware. Invoke builds a
 * storage id below external/eform/upload/fileresourcemanager. It drops the local copy when the
 * form resource cache reports a newer modify time, and fetches the file into local storage if
 * needed. It then streams the local disk file through CopyToAsync. The static ResourceStorageCache
 * and the lazily fetched EDoc2Instance are shared by all requests, so a file is not read from
 * storage again while its cache entry lasts and its local copy exists.
 */
using MelvoZa.Common.Cache;
using MelvoZa.Form.Core.Helper;
using MelvoZa.Form.Core.Service;
using MelvoZa.Form.Core.Utility;
using MelvoZa.Form.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace MelvoZa.Website.Core
{
    public static class ResourceFilesExtensions
    {
        public static IApplicationBuilder UseResourceFiles(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ResourceFilesMiddleware>();
        }
    }

    public class ResourceFilesMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger _logger;
        private readonly FileExtensionContentTypeProvider _contentTypeProvider;

        //自定义模板资源文件数据服务
        private readonly IFileResourcesDetailService fileResourcesDetailService;

        /// <summary>
        /// EDoc2Instance实例
        /// </summary>
        private static IEDoc2Instance _eDoc2Instance;

        /// <summary>
        /// 获取一个EDoc2Instance实例
        /// </summary>
        private static IEDoc2Instance EDoc2Instance
        {
            // Looks up the instance named "default" on first access and returns the stored result
            // after that.
            get
            {
                if (_eDoc2Instance == null)
                    EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out _eDoc2Instance);
                return _eDoc2Instance;
            }
        }

        /// <summary>
        /// 存放存储缓存是否存储过静态文件的缓存
        /// </summary>
        private static readonly EDoc2CacheManager ResourceStorageCache = new EDoc2CacheManager("ResourceFilesMiddlewareCache", true);

        public ResourceFilesMiddleware(RequestDelegate next, ILoggerFactory loggerFactory)
        {
            _next = next;
            this._logger = loggerFactory.CreateLogger<ResourceFilesMiddleware>();
            this._contentTypeProvider = new FileExtensionContentTypeProvider();
            fileResourcesDetailService = ServiceHelper.Service<FileResourcesDetailService>();//自定义模板资源文件数据服务
        }


        public async Task Invoke(HttpContext context)
        {
            const string urlBase = "/resourcefiles/";//资源文件基础目录
            const string rootVarKey = "system_var_rootId";//资源文件替换Key
            // The path is URL-decoded and lowercased, so fileName and ext below are lowercase,
            // e.g. "/ResourceFiles/CSS/Site.css" becomes "/resourcefiles/css/site.css".
            var url = WebUtility.UrlDecode(context.Request.Path.ToString()).ToLower();

            //验证是否请求了资源文件
            if (url.StartsWith(urlBase))
            {
                //获取文件名
                var fileName = url.Replace(urlBase, "");
                string contentType;
                // contentType stays null when the provider does not know the extension; for
                // "css/site.css" it becomes "text/css".
                this._contentTypeProvider.TryGetContentType(fileName, out contentType);
                string ext = Path.GetExtension(fileName).TrimStart('.');

                var rootPath = context.Request.Query[rootVarKey];
                // Without a system_var_rootId query value the method returns with nothing written
                // and _next not called.
                if (string.IsNullOrEmpty(rootPath)) return;
                //组合资源文件ID
                var id = System.IO.Path.Combine(new string[] { "external", "eform", "upload", "fileresourcemanager", rootPath, fileName });
                var resourceBase = Path.GetFullPath(Path.Combine("external", "eform", "upload", "fileresourcemanager")) + Path.DirectorySeparatorChar;
                // Both paths are resolved against the same working directory, so a rootId or
                // fileName whose ".." segments lead outside the resource base makes the method
                // return with nothing written.
                if (!Path.GetFullPath(id).StartsWith(resourceBase, StringComparison.OrdinalIgnoreCase)) return;
                try
                {
                    // A local copy older than the ModifyTime in the form resource cache for this
                    // id is deleted, so the block below fetches it from storage again; any
                    // exception raised here is swallowed and serving continues.
                    if (EDoc2Instance.SharedStorageProvider.ExistsLocalFile(id))
                    {
                        var ct = FormAllFileResourceDataCacheManger.Get(id) as FileResourceCache;
                        if (ct != null)
                        {
                            var diskPath = EDoc2Instance.SharedStorageProvider.GetDiskFilePath(id);
                            if (ct.ModifyTime > File.GetCreationTime(diskPath))
                            {
                                File.Delete(diskPath);
                            }
                        }
                    }
                }
                catch
                {

                }
                Stream readStream = null;


                // Storage is consulted only when the id is not yet in ResourceStorageCache or the
                // local copy is missing; the id is added once a local copy is found or a read
                // returns a stream.
                if (!ResourceStorageCache.ContainsKey(id) || !EDoc2Instance.SharedStorageProvider.ExistsLocalFile(id))
                {
                    if (!EDoc2Instance.SharedStorageProvider.ExistsLocalFile(id))
                    {
                        // The FileStream below opens GetDiskFilePath(id) directly, so serving
                        // needs a local copy to exist after this call; the callback shapes the
                        // content read from storage.
                        using var stream = EDoc2Instance.SharedStorageProvider.ReadFile(id, null, true, sm =>
                        {
                            Stream stream;
                            // Text resources have their $system_var_rootId$ placeholders replaced
                            // with the request's rootId and are re-encoded as UTF-8; e.g.
                            // "$system_var_rootId$/img/a.png" with rootId "abc" becomes
                            // "abc/img/a.png". Other types pass the source stream through
                            // unchanged.
                            if (ext.Equals("css") || ext.Equals("js") || ext.Equals("json"))
                            {
                                using (StreamReader reader = new StreamReader(sm))
                                {
                                    string text = reader.ReadToEnd();
                                    //如果引用文件包含跟目录文件占位符，进行处理
                                    text = text.Replace("$" + rootVarKey + "$", rootPath);
                                    stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
                                }
                            }
                            else
                            {
                                return sm;
                            }
                            return stream;
                        });
                        if (stream != null)
                        {
                            ResourceStorageCache.Add(id, true);
                        }

                    }
                    else
                    {
                        ResourceStorageCache.Add(id, true);
                    }
                }

                int bufferSize = 1024 * 16;
                // FileShare.ReadWrite lets other handles read or write the file while this one
                // streams it.
                readStream = new FileStream(EDoc2Instance.SharedStorageProvider.GetDiskFilePath(id), FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize, FileOptions.Asynchronous | FileOptions.SequentialScan);

                context.Response.ContentType = contentType;

                // Any non-blank download query value makes the response an attachment. It is named
                // by the fileName query value, or else by the lowercased file name from the path.
                if (!string.IsNullOrWhiteSpace(context.Request.Query["download"]))
                {
                    var downloadfilename = context.Request.Query["fileName"].ToString();
                    context.Response.Headers.Add("Content-Disposition", "attachment; filename=" + WebsiteUtility.GetDownloadFileName(string.IsNullOrEmpty(downloadfilename) ? fileName : downloadfilename));
                }

                using (readStream)
                {
                    // The file's full length is the count, so CopyToAsync stops after that many
                    // bytes or at end of file, whichever comes first.
                    await CopyToAsync(readStream, context.Response.Body, readStream.Length, bufferSize, CancellationToken.None);
                }
            }
            else
            {
                //调用后续处理
                await _next(context);
            }
        }




        /// <summary>
        /// 读取文件流，然后发送
        /// </summary>
        /// <param name="source">要发送的文件流</param>
        /// <param name="destination">浏览器响应流</param>
        /// <param name="count">要读取的总长度</param>
        /// <param name="bufferSize">缓存的长度</param>
        /// <param name="cancel">取消标记</param>
        public async Task CopyToAsync(Stream source, Stream destination, long? count, int bufferSize, CancellationToken cancel)
        {
            // A null count copies until the source returns 0 bytes.
            var bytesRemaining = count;
            // The pooled buffer may be larger than bufferSize, and chunks use its full length; the
            // finally block returns it to the pool even when a read, write or cancellation throws.
            var buffer = ArrayPool<byte>.Shared.Rent(bufferSize);
            try
            {
                while (true)
                {
                    if (bytesRemaining.HasValue && bytesRemaining.Value <= 0)
                    {
                        // Read exactly the requested amount or reach the end.
                        return;
                    }

                    cancel.ThrowIfCancellationRequested();

                    int read;
                    var data = buffer.Length;
                    // Example with a 16384-byte buffer and count 40000: reads of 16384, 16384 and
                    // 7232, after which bytesRemaining is 0 and the loop returns.
                    if (bytesRemaining.HasValue)
                    {
                        // Reduce the chunk size to that remaining.
                        data = (int)Math.Min(bytesRemaining.Value, data);
                    }

                    read = await source.ReadAsync(buffer, 0, data, cancel);
                    if (bytesRemaining.HasValue)
                    {
                        bytesRemaining -= read;
                    }

                    // A zero read means the source has ended, so a count larger than the file
                    // stops here without error.
                    if (read == 0)
                    {
                        return;
                    }
                    cancel.ThrowIfCancellationRequested();
                    await destination.WriteAsync(buffer, 0, read, cancel);
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer, clearArray: false);
            }
        }
    }
}
