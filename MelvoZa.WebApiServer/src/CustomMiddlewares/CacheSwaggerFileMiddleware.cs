/*
 * Serves any request whose path ends in swagger.json from a file cache under the application base
 * directory, and passes every other request straight on. On a miss the response body is swapped
 * for a memory stream so the downstream generator writes into it. The captured bytes are saved to
 * disk only for a non-empty 200 response, then copied to the client. On a hit the saved file is
 * copied out without calling the rest of the pipeline. The finally block puts the original body
 * stream back whichever branch ran.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace MelvoZa.WebApiServer.CustomMiddlewares
{
    public class CacheSwaggerFileMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger _logger;

        public CacheSwaggerFileMiddleware(RequestDelegate next, ILoggerFactory loggerFactory)
        {
            _next = next;
            _logger = loggerFactory.CreateLogger<CacheSwaggerFileMiddleware>();
        }

        public async Task Invoke(HttpContext context)
        {
            context.Request.EnableBuffering();
            var request = context.Request;
            var responseStream = context.Response.Body; //保存原始response正文流
            try
            {
                // EndsWith here is case-sensitive, so a path ending in SWAGGER.JSON bypasses the
                // cache.
                if (!request.Path.Value.EndsWith("swagger.json"))
                {
                    await _next(context);//跳过
                    return;
                }
                else
                {                 
                    //缓存目录是否存在
                    string directory = Path.Combine(AppContext.BaseDirectory, "temp-swagger");
                    if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

                    // Flattens the path into one file name, so each document gets its own cache
                    // file: /swagger/v1/swagger.json becomes -swagger-v1-swagger.json.
                    string path = request.Path.Value.Replace("/", "-");
                    string filePath = Path.Combine(directory, path);
                    var newResponseStream = new MemoryStream();
                    context.Response.Body = newResponseStream;
                    #region 是否有缓存文件
                    if (File.Exists(filePath)) //缓存文件存在
                    {
                        using (var fs = File.OpenRead(filePath))
                        {
                            //返回缓存
                            await fs.CopyToAsync(responseStream);
                            await fs.FlushAsync();
                            fs.Close();
                        }
                        // Returning here skips _next, so the generator does not run; the memory
                        // stream set above is left unused and finally restores the real body.
                        return;
                    }
                    else //缓存是不存在
                    {
                        // The downstream output is captured in memory, then written to disk when
                        // successful, before being copied to the client.
                        await _next(context);
                        // Any outcome other than a non-empty 200 writes into Stream.Null, so the
                        // response is still forwarded but nothing is cached and the next request
                        // regenerates it.
                        using (var fs = context.Response.StatusCode == StatusCodes.Status200OK && newResponseStream.Length > 0 ? File.OpenWrite(filePath) : Stream.Null)
                        {
                            //重置response缓存.以供读取
                            newResponseStream.Position = 0;
                            await newResponseStream.CopyToAsync(fs);
                            await fs.FlushAsync();
                            fs.Close();

                            //重置response流.以供读取（不然读取不到）
                            newResponseStream.Position = 0;
                            //返回缓存
                            await newResponseStream.CopyToAsync(responseStream);
                            newResponseStream.Close();
                        }
                    }
                }
                #endregion

            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so it does not reach earlier
                // middleware.
                _logger.LogError($" 缓存 swagger.json 发生错误: {e.ToString()}");
            }
            finally
            {
                await responseStream.FlushAsync();
                context.Response.Body = responseStream;
            }
            context.Response.OnCompleted(() =>
            {
                return Task.CompletedTask;
            });
        }
    }
}
