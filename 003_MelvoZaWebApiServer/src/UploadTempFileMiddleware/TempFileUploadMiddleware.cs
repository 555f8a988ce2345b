using MelvoZa.Api.Configuration;
using MelvoZa.Package.Log;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MelvoZa.UploadTempFileMiddleware
{
    /// <summary>
    /// Takes a POST to ".../upload/tempfile" and keeps each uploaded file (or the raw body) as a temp file under
    /// {StorageRoot}/tempfiles, named by a new id; answers {"result":0,"files":[{"id","fileName","size"}]}.
    /// </summary>
    public class TempFileUploadMiddleware
    {
        private readonly RequestDelegate _next;

        public TempFileUploadMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// The folder of the temp files.
        /// </summary>
        public static string TempFileDirectory
        {
            get { return Path.Combine(Path.GetFullPath(ConfigManager.Get("StorageRoot", "storage")), "tempfiles"); }
        }

        public async Task Invoke(HttpContext context)
        {
            var files = new List<object>();
            try
            {
                Directory.CreateDirectory(TempFileDirectory);
                if (context.Request.HasFormContentType)
                {
                    var form = await context.Request.ReadFormAsync();
                    foreach (var formFile in form.Files)
                    {
                        using (var stream = formFile.OpenReadStream())
                        {
                            files.Add(await SaveAsync(stream, Path.GetFileName(formFile.FileName)));
                        }
                    }
                }
                else
                {
                    string fileName = context.Request.Query["fileName"];
                    files.Add(await SaveAsync(context.Request.Body, string.IsNullOrEmpty(fileName) ? "" : Path.GetFileName(fileName)));
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("TempFileUpload", ex.Message, ex);
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { result = 1, message = ex.Message }));
                return;
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(new { result = 0, files }));
        }

        private static async Task<object> SaveAsync(Stream stream, string fileName)
        {
            string id = Guid.NewGuid().ToString("N");
            string path = Path.Combine(TempFileDirectory, id + Path.GetExtension(fileName));
            using (var output = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
            {
                await stream.CopyToAsync(output);
            }
            return new { id, fileName, size = new FileInfo(path).Length };
        }
    }
}
