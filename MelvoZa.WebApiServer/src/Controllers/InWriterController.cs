/*
 * Serves an in-writer client over HTTP. Index reads a module name and a function name from the
 * form, finds the matching instance method by reflection, runs it on a dictionary and returns that
 * dictionary as JSON, with optional call logging. The module object and the MethodInfo it finds
 * are kept in two static tables so later requests skip reflection. The other actions stream
 * chapter files from the region file agent under names such as iw_doc_{chapterId}{extname}, and
 * reject any name that is not a bare file name. GetChapterDoc also builds a missing document on
 * its first request and writes it back to the agent, and GetUpgradeFile copies a shared-storage
 * file to the response in chunks.
 */
using MelvoZa.Api.Region;
using MelvoZa.ESProvider.Dto;
using MelvoZa.ESProvider.InWriter;
using MelvoZa.LogAnalysis;
using MelvoZa.Website;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.Preview;
using MelvoZa.Website.Core.InWriterControls;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using MelvoZa.Aspose.Extract;
using MelvoZa.FileAgent;

namespace MelvoZa.WebApiServer.Controllers
{
    public class InWriterController : BaseController
    {
        /// <summary>
        /// Shared by all requests: maps a module name to the instance last created for it. Cached
        /// methods are invoked on this entry, so when a new function of an already-seen module is
        /// resolved, its new instance replaces the one that earlier cached functions of that module
        /// also use.
        /// </summary>
        public static Hashtable Modules = new Hashtable();
        /// <summary>
        /// Keyed by module and function joined with no separator, e.g. SearchManager and Chapter
        /// give SearchManagerChapter; the value is the MethodInfo found for that pair.
        /// </summary>
        public static Hashtable Methods = new Hashtable();
        public IActionResult Index()
        {
            string module = PageHelper.GetFormValue("module", "SearchManager");
            string fun = PageHelper.GetFormValue("fun", "Chapter");

            // Passed to the invoked method as its only argument; the method fills it and the whole
            // dictionary becomes the response.
            Dictionary<string, object> objects = new Dictionary<string, object>();

            try
            {
                // A non-empty return from FilterRequest is treated as the offending text and
                // thrown, so the outer catch turns it into an exception result.
                string k = FilterRequest();
                if (!string.IsNullOrEmpty(k))
                {
                    throw new ArgumentException("非法字符串：" + k);
                }

                MethodInfo methodInfo;
                Type type;
                object moduleObject;
                string md = module + fun;
                // On a cache hit the type comes from the cached method's declaring type, not from
                // the module name.
                if (Methods.Contains(md))
                {
                    //调用缓存方法
                    methodInfo = Methods[md] as MethodInfo;
                    type = methodInfo.DeclaringType;
                    moduleObject = Modules[module];
                }
                else
                {
                    // Resolves module only as a class in the InWriterControls namespace of the
                    // MelvoZa.Website.Core assembly.
                    string moduleString = string.Format("MelvoZa.Website.InWriterControls.{0},MelvoZa.Website.Core", module);
                    type = Type.GetType(moduleString);
                    // Matches a public or non-public instance method named fun that takes exactly
                    // one Dictionary<string, object>; any other signature yields null.
                    methodInfo = type.GetMethod(fun, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Dictionary<string, object>) }, null);
                    // Needs a parameterless constructor; if Activator throws, the outer catch
                    // returns an exception result.
                    moduleObject = Activator.CreateInstance(type);

                    // Both tables are written under the one Methods lock, so a module instance and
                    // its method are stored together.
                    lock (Methods)
                    {
                        Modules[module] = moduleObject;
                        Methods[md] = methodInfo;
                    }
                }

                // No method with the expected signature was found, so the exception result carries
                // code 5701 and nothing is invoked.
                if (methodInfo == null)
                {
                    IDictionary dictionary = new Dictionary<string, object>();
                    dictionary["Exception"] = 5701;
                    return Content(JsonConvert.SerializeObject(WebsiteUtility.GetExceptionResult(dictionary)));
                }

                LogAnalysisMessageModel messageModel = null;
                // Logging is best-effort. A record is started only when info logging is on and the
                // ClientUser rule matches the Type.Method name, and any failure while building it
                // is swallowed so the call still runs.
                if (LogAnalysisHelper.IsInfoEnabled())
                {
                    try
                    {
                        PatternInterceptModuleEnum patternInterceptModuleEnum = PatternInterceptModuleEnum.ClientUser;
                        var methodName = GetMethodName(methodInfo, type);
                        if (LogAnalysisHelper.CheckRule(patternInterceptModuleEnum, methodName))
                        {
                            messageModel = new LogAnalysisMessageModel();
                            messageModel.InterceptModuleId = patternInterceptModuleEnum;
                            messageModel.MethodName = methodName;
                            messageModel.MethodArgs = PageHelper.getFormParam();
                            messageModel.CallStartTime = DateTime.Now;
                        }
                    }
                    catch
                    {
                    }
                }

                // Exceptions thrown inside the module method reach the outer catch wrapped in a
                // TargetInvocationException.
                methodInfo.Invoke(moduleObject, new object[] {objects});

                // Dates are written in the Microsoft /Date(...)/ form and converted to local time.
                var returnJson = JsonConvert.SerializeObject(objects,
                    new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                        DateTimeZoneHandling = DateTimeZoneHandling.Local
                    });

                if (LogAnalysisHelper.IsInfoEnabled())
                {
                    try
                    {
                        if (messageModel != null && !string.IsNullOrEmpty(messageModel.MethodName))
                        {
                            // A record whose start time was never set gets a start one minute
                            // before its end.
                            if (messageModel.CallStartTime == default(DateTime))
                                messageModel.CallStartTime = DateTime.Now.AddMinutes(-1);
                            messageModel.CallEndTime = DateTime.Now;
                            // The logged return is the exact JSON string sent back to the client.
                            messageModel.MethodReturn = returnJson;
                            LogAnalysisHelper.WriteLog(messageModel, false);
                        }
                    }
                    catch
                    {
                    }
                }
                return Content(returnJson);
            }
            catch (Exception ex)
            {
                // Every failure, from rejected input to errors inside the module method, is
                // returned as serialized exception content rather than as an error status.
                IDictionary dictionary = new Dictionary<string, object>();
                dictionary["Exception"] = ex;
                return Content(JsonConvert.SerializeObject(WebsiteUtility.GetExceptionResult(dictionary)));
            }
        }

        /// <summary>
        /// Produces TypeName.MethodName, e.g. SearchManager.Chapter, the name the log rules are
        /// checked against.
        /// </summary>
        protected string GetMethodName(MethodInfo method, Type methodType)
        {
            return string.Format("{0}.{1}",methodType.Name, method.Name);
        }

        /// <summary>
        /// Accepts a name only if it has no directory part, no invalid file-name character and no
        /// slash of either kind. For example iw_../a.jpg fails because GetFileName returns a.jpg,
        /// which differs from the input.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                   && name == Path.GetFileName(name)
                   && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                   && name.IndexOf('/') < 0
                   && name.IndexOf('\\') < 0;
        }

        public Task<IActionResult> ChapterthThumbnail()
        {
            // The query value is inserted as given; an absent chapterId gives iw_.jpg.
            var chapterId = Request.Query["chapterId"];
            ResultStream resultStream = new ResultStream();
            var fileName = $"iw_{chapterId}.jpg";
            if (!IsPlainFileName(fileName))
            {
                return Task.FromResult((IActionResult) BadRequest());
            }
            var fileAgent = RegionApi.CreateFileAgent();
            // When no thumbnail is stored, an empty stream is still returned as a JPEG, so the
            // client gets zero bytes rather than an error.
            if (fileAgent.ExistsFileAsync(0, fileName).Result)
            {
                resultStream.StreamData = fileAgent.OpenReadAsync(0, fileName).Result;
                resultStream.ContentType = "image/jpg";
            }
            else
            {
                resultStream.StreamData = new MemoryStream(new byte[0]);
                resultStream.ContentType = "image/jpg";
            }
            FileStreamResult fileStreamResult = new FileStreamResult(resultStream.StreamData, resultStream.ContentType);
            return Task.FromResult((IActionResult) fileStreamResult);
        }

        public Task<IActionResult> GetChapterDoc()
        {
            var chapterId = Request.Query["chapterId"];
            var extname = Request.Query["extname"];
            // The extension defaults to .pptx, so chapterId 42 with no extname maps to
            // iw_doc_42.pptx.
            extname = string.IsNullOrEmpty(extname.ToString()) ? ".pptx" : extname.ToString();
            ResultStream resultStream = new ResultStream();
            var fileName = $"iw_doc_{chapterId}{extname}";
            if (!IsPlainFileName(fileName))
            {
                return Task.FromResult((IActionResult) BadRequest());
            }
            var fileAgent = RegionApi.CreateFileAgent();
            if (fileAgent.ExistsFileAsync(0, fileName).Result)
            {
                var stream = fileAgent.OpenReadAsync(0, fileName).Result;
                // Rewinds the stored stream so the whole file is sent and its length is reported
                // in Content-Length.
                stream.Position = 0;
                resultStream.StreamData = stream;
            }
            else
            {
                // On a cache miss the source file version and sort value come from the chapter
                // provider, or else from the favorite-chapter manager; if neither knows the
                // chapter, both stay 0.
                int fileVer = 0;
                float sort = 0;
                IwFileChapterDto iwFileChapterDto = InWriterChapterProvider.GetByChapterId(chapterId);
                if (iwFileChapterDto != null)
                {
                    fileVer = int.Parse(iwFileChapterDto.FileVerId);
                    sort = iwFileChapterDto.Sort;
                }
                else
                {
                    var iwFavoriteChapterDataEntity = WebsiteUtility.Instance.EDoc2Managers
                        .InWriterFavoriteChapterManager.GetByChapterId(chapterId);
                    if (iwFavoriteChapterDataEntity != null)
                    {
                        fileVer = int.Parse(iwFavoriteChapterDataEntity.FileVerId);
                        sort = iwFavoriteChapterDataEntity.Sort;
                    }
                }

                // Gets the source file for that version and rewinds it before building from it.
                var fileStream = IwFileManager.Instance.GetFileStream(fileVer);
                fileStream.Position = 0;
                // Builds the chapter's document from the source stream, the chapter's sort value
                // and the requested extension.
                var memoryStream =
                    Aspose.Extract.IwAsposeUtil.GetPptByPageNum(fileStream, sort, extname);
                memoryStream.Position = 0;
                // Writes the built bytes back under the same name, so the next request for this
                // chapter and extension is read from the file agent.
                using (Stream stream = fileAgent.OpenWriteAsync(0, fileName, memoryStream.Length).Result)
                {
                    stream.Write(memoryStream.ToArray());
                }
                // Rewound again after ToArray so the response starts from the first byte.
                memoryStream.Position = 0;
                resultStream.StreamData = memoryStream;
            }
            resultStream.ContentType = "application/octet-stream";
            // The download name is the chapter id plus extension, without the iw_doc_ prefix used
            // in storage.
            HttpContext.Response.Headers.Add("Content-Disposition", $"attachment; filename={chapterId}{extname}");
            HttpContext.Response.Headers.Add("Content-Length", resultStream.StreamData.Length.ToString());
            FileStreamResult fileStreamResult = new FileStreamResult(resultStream.StreamData, resultStream.ContentType);
            return Task.FromResult((IActionResult) fileStreamResult);
        }

        public Task<IActionResult> GetWordChapterHtml()
        {
            var chapterId = Request.Query["chapterId"];
            ResultStream resultStream = new ResultStream();
            var fileName = $"iw_doc_{chapterId}.html";
            if (!IsPlainFileName(fileName))
            {
                return Task.FromResult((IActionResult) BadRequest());
            }
            var fileAgent = RegionApi.CreateFileAgent();
            // Serves stored chapter HTML as plain text; a missing file gives an empty body.
            if (fileAgent.ExistsFileAsync(0, fileName).Result)
            {
                resultStream.StreamData = fileAgent.OpenReadAsync(0, fileName).Result;
                resultStream.ContentType = "text/plain";
            }
            else
            {
                resultStream.StreamData = new MemoryStream(new byte[0]);
                resultStream.ContentType = "text/plain";
            }
            FileStreamResult fileStreamResult = new FileStreamResult(resultStream.StreamData, resultStream.ContentType);

            return Task.FromResult((IActionResult) fileStreamResult);
        }

        public Task<IActionResult> GetWordChapterDoc()
        {
            var chapterId = Request.Query["chapterId"];
            var extname = Request.Query["extname"];
            // The extension defaults to .docx here.
            extname = string.IsNullOrEmpty(extname.ToString()) ? ".docx" : extname.ToString();
            ResultStream resultStream = new ResultStream();
            var fileName = $"iw_doc_{chapterId}{extname}";
            if (!IsPlainFileName(fileName))
            {
                return Task.FromResult((IActionResult) BadRequest());
            }
            var fileAgent = RegionApi.CreateFileAgent();
            if (fileAgent.ExistsFileAsync(0, fileName).Result)
            {
                var stream = fileAgent.OpenReadAsync(0, fileName).Result;
                stream.Position = 0;
                resultStream.StreamData = stream;
            }
            else
            {
                // Unlike GetChapterDoc, a missing Word document is not built, so the client gets
                // an empty attachment with Content-Length 0.
                resultStream.StreamData = new MemoryStream(new byte[0]);
            }
            resultStream.ContentType = "application/octet-stream";
            HttpContext.Response.Headers.Add("Content-Disposition", $"attachment; filename={chapterId}{extname}");
            HttpContext.Response.Headers.Add("Content-Length", resultStream.StreamData.Length.ToString());
            FileStreamResult fileStreamResult = new FileStreamResult(resultStream.StreamData, resultStream.ContentType);

            return Task.FromResult((IActionResult) fileStreamResult);
        }

        public ActionResult GetUpgradeFile()
        {
            var timestamp = Request.Query["timestamp"];
            var filename = Request.Query["filename"];
            // Only the last segment of the requested name is kept and placed under the external
            // and InWriterwindows folders.
            string storageFileName = Path.Combine("external", "InWriterwindows", Path.GetFileName(filename));
            Stream knowledgeFileStream = null;
            long size = 0;
            // timestamp is parsed as a 64-bit integer and passed with the storage name to both the
            // existence check and the read.
            if (WebsiteUtility.Instance.SharedStorageProvider.Exists(
                storageFileName, Int64.Parse(timestamp)))
            {
                knowledgeFileStream = WebsiteUtility.Instance.SharedStorageProvider.ReadFile(storageFileName,
                    Int64.Parse(timestamp), true, null);
            }

            // size stays 0 when the file is missing or empty, so the copy loop is skipped and an
            // empty attachment is sent.
            if (knowledgeFileStream != null && knowledgeFileStream.Length > 0)
            {
                size = knowledgeFileStream.Length;
            }

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            HttpContext.Response.Headers.Add("Content-Disposition",
                "attachment; filename=" + WebsiteUtility.GetDownloadFileName(Path.GetFileName(filename)));
            HttpContext.Response.Headers.Add("Content-Length", size.ToString());

            // Copies in 102,400-byte chunks and flushes after each one, counting size down by the
            // bytes read until the announced length has been sent.
            var buffetLen = 1024 * 100L;
            byte[] buffet = new byte[buffetLen];
            while (size > 0)
            {
                var len = knowledgeFileStream.Read(buffet, 0, Convert.ToInt32(buffetLen));
                this.HttpContext.Response.Body.Write(buffet, 0, len);
                this.HttpContext.Response.Body.Flush();
                size -= len;
            }

            // The body is written and closed directly, so an EmptyResult is returned in place of a
            // normal result.
            this.HttpContext.Response.Body.Close();
            return new EmptyResult();
        }
    }
}
