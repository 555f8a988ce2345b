/*
 * Makes sure files under /external/ or /scripts/app/doc/customdoc/ exist in local shared storage,
 * then always passes the request to the next middleware. Unlike the favicon and resource
 * middlewares, it never writes a response. It may fetch a file from storage and may rewrite
 * Request.Path to the file's timestamped local path. A static cache keyed by path plus timestamp
 * records which files are already known to be local.
 */
using MelvoZa.Common.Cache;
using MelvoZa.Core.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace MelvoZa.Website.Core
{
    public static class ShareStorageMiddlewareExtensions
    {
        public static IApplicationBuilder UseShareStorage(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ShareStorageMiddleware>();
        }
    }

    public class ShareStorageMiddleware
    {
        private readonly RequestDelegate _next;

        /// <summary>
        /// EDoc2Instance实例
        /// </summary>
        private static IEDoc2Instance _eDoc2Instance;

        /// <summary>
        /// 获取一个EDoc2Instance实例
        /// </summary>
        private static IEDoc2Instance EDoc2Instance
        {
            get
            {
                if (_eDoc2Instance == null)
                    EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out _eDoc2Instance);
                return _eDoc2Instance;
            }
        }

        private static readonly IList<string> Urls = new List<string> { "/external/", "/scripts/app/doc/customdoc/" };

        private static readonly EDoc2CacheManager ShareStorageCache = new EDoc2CacheManager("ShareStorageMiddlewareCache", true);

        public ShareStorageMiddleware(RequestDelegate next)
        {
            _next = next;
        }



        public async Task Invoke(HttpContext context)
        {
            //获取请求的Url
            var fileUrl = context.Request.Path.ToString();
            fileUrl = WebUtility.UrlDecode(fileUrl);
            //验证是否请求的是存储中的文件
            if (Urls.Any(u => fileUrl.StartsWith(u)) && !fileUrl.Split('/', '\\').Contains(".."))
            {
                if (fileUrl.StartsWith('/'))
                {
                    fileUrl = fileUrl.TrimStart('/');
                }
                // Request.Path excludes the query string, so a ? here comes from a decoded %3F.
                // When the path contains the fileresourcemanager prefix and the ? lies past index
                // 40, the rest is cut off.
                if (fileUrl.IndexOf("external/eform/upload/fileresourcemanager") > -1 && fileUrl.IndexOf("?") > 40)
                {
                    fileUrl = fileUrl.Substring(0, fileUrl.IndexOf("?"));
                }
                //如果存在时间戳
                long? timestamp = null;
                StringValues sv;
                // Only a timestamp value that parses as a long takes effect. Request.Path is then
                // rewritten to the resolved local path, with / separators and a leading /, while
                // fileUrl keeps the unversioned form for the storage calls below.
                if (context.Request.Query.TryGetValue("timestamp", out sv) && long.TryParse(sv.ToString(), out long time))
                {
                    timestamp = time;
                    //获取真实的本地文件路径
                    var localPath = SharedStorageHelper.ResolveFilePath(fileUrl, timestamp).Replace(Path.DirectorySeparatorChar, '/');
                    if (!localPath.StartsWith('/')) localPath = "/" + localPath;
                    //修改Url
                    context.Request.Path = localPath;
                }

                // Example: fileUrl "external/a.png" with timestamp 5 gives the key
                // "external/a.png?timestamp=5", so each timestamp is cached separately.
                var cacheKey = timestamp.HasValue ? fileUrl + "?timestamp=" + timestamp.Value : fileUrl;
                if (!ShareStorageCache.ContainsKey(cacheKey))
                {
                    if (!EDoc2Instance.SharedStorageProvider.ExistsLocalFile(fileUrl, timestamp))
                    {
                        //如果本地文件不存在，则从分布式存储中获取文件，存储到本地
                        using (var stream = EDoc2Instance.SharedStorageProvider.ReadFile(fileUrl, timestamp, true, null))
                        {
                            if (stream != null)
                            {
                                ShareStorageCache.Add(cacheKey, true);
                            }
                        }
                    }
                    else
                    {
                        ShareStorageCache.Add(cacheKey, true);
                    }
                }

            }

            //调用后续处理
            await _next(context);
        }

    }
}
