using MelvoZa.Api.Configuration;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using MelvoZa.Website;
using MelvoZa.Website.Core;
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
    /// {StorageRoot}/tempfiles, named by a new id (its file name beside it in "{id}.name"); answers {"result":0,"files":[{"id","fileName","size"}]}.
    /// A file comes in parts: a part that names the "id" of a temp file is added to its end. The part that names
    /// a "folderId" (or a "fileId") ends the upload: the whole temp file becomes a new file of that folder (or a
    /// new version of that file, by "strategy": majorUpgrade, minorUpgrade or overlayLatestVersion), its content
    /// written to the storage by the file agent; the answer then also tells "fileId" and "fileVerId", and its
    /// result is the document code of a refusal (such as 611 for an extension the folder forbids). Either way the
    /// temp file is removed.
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
            var files = new List<Dictionary<string, object>>();
            int result = 0;
            try
            {
                Directory.CreateDirectory(TempFileDirectory);
                IFormCollection form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
                string id = Value(context, form, "id");
                if (form != null)
                {
                    foreach (var formFile in form.Files)
                    {
                        using (var stream = formFile.OpenReadStream())
                        {
                            files.Add(await SaveAsync(stream, id, Path.GetFileName(formFile.FileName)));
                        }
                    }
                }
                else
                {
                    string fileName = Value(context, form, "fileName");
                    files.Add(await SaveAsync(context.Request.Body, id, string.IsNullOrEmpty(fileName) ? "" : Path.GetFileName(fileName)));
                }
                int.TryParse(Value(context, form, "folderId"), out int folderId);
                int.TryParse(Value(context, form, "fileId"), out int fileId);
                if (folderId > 0 || fileId > 0)
                {
                    foreach (var file in files)
                    {
                        result = fileId > 0
                            ? CreateFileVersion(file, fileId, Value(context, form, "strategy"), Value(context, form, "remark"))
                            : CreateFile(file, folderId, Value(context, form, "remark"));
                        if (result != EDoc2WebCode.OK)
                        {
                            break;
                        }
                    }
                    // A refused ending part ends the upload too: its temp files are of no further use.
                    files.FindAll(file => !file.ContainsKey("fileId")).ForEach(Discard);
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
            files.ForEach(file => file.Remove("path"));
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(new { result, files }));
        }

        private static string Value(HttpContext context, IFormCollection form, string name)
        {
            string value = context.Request.Query[name];
            if (string.IsNullOrEmpty(value) && form != null)
            {
                value = form[name];
            }
            return value;
        }

        /// <summary>
        /// Keeps a part: a new temp file, or the end of the temp file that the id names (its name is kept).
        /// </summary>
        private static async Task<Dictionary<string, object>> SaveAsync(Stream stream, string id, string fileName)
        {
            string path;
            if (!string.IsNullOrEmpty(id))
            {
                path = Path.Combine(TempFileDirectory, Path.GetFileName(id));
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("No temp file " + id);
                }
                fileName = File.ReadAllText(path + ".name");
            }
            else
            {
                id = Guid.NewGuid().ToString("N");
                path = Path.Combine(TempFileDirectory, id);
                File.WriteAllText(path + ".name", fileName);
            }
            using (var output = new FileStream(path, FileMode.Append, FileAccess.Write))
            {
                await stream.CopyToAsync(output);
            }
            return new Dictionary<string, object> { { "id", id }, { "fileName", fileName }, { "size", new FileInfo(path).Length }, { "path", path } };
        }

        /// <summary>
        /// A new file of the folder from a whole temp file; the file is undone when its content can't be written.
        /// </summary>
        private static int CreateFile(Dictionary<string, object> temp, int folderId, string remark)
        {
            string token = WebsiteUtility.CurrentUserToken;
            string fileName = (string)temp["fileName"];
            long size = (long)temp["size"];
            WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult(token, folderId, 0, size, false, 0, out RuleStorageResult rule);
            int result = WebsiteUtility.Instance.DocumentManagement.CreateFile(rule.RegionId, token, folderId, fileName, remark, null,
                Path.GetExtension(fileName), null, 0, size, false, null, null, out IEDoc2File file);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            try
            {
                result = TempFileUtils.UpdateFileBlockByTempFile(token, file.FileId, file.FileLastVerId, (string)temp["path"], rule, out Stream stream);
                if (result != EDoc2WebCode.OK)
                {
                    WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(token, file.FileId);
                    return result;
                }
                result = WebsiteUtility.Instance.DocumentManagement.SetFileStateNormal(token, file.FileId);
            }
            catch (Exception)
            {
                WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(token, file.FileId);
                throw;
            }
            Finish(temp, file.FileId, file.FileLastVerId);
            return result;
        }

        /// <summary>
        /// A new version of the file from a whole temp file.
        /// </summary>
        private static int CreateFileVersion(Dictionary<string, object> temp, int fileId, string strategy, string remark)
        {
            string token = WebsiteUtility.CurrentUserToken;
            long size = (long)temp["size"];
            int result = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            string fileName = string.IsNullOrEmpty((string)temp["fileName"]) ? file.FileName : (string)temp["fileName"];
            temp["fileName"] = fileName;
            WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult(token, file.ParentFolderId, fileId, size, true, 0, out RuleStorageResult rule);
            FileVerValueInfo fileVer;
            result = strategy == "minorUpgrade"
                ? WebsiteUtility.Instance.DocumentManagement.CreateFileSubVersion(rule.RegionId, token, fileId, size, fileName, Path.GetExtension(fileName), 0, out fileVer)
                : WebsiteUtility.Instance.DocumentManagement.CreateFileVersion(rule.RegionId, token, fileId, size, fileName, Path.GetExtension(fileName), 0, out fileVer, strategy);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            result = TempFileUtils.UpdateFileBlockByTempFile(token, fileId, fileVer.FileVerId, (string)temp["path"], rule, out Stream stream);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            result = TempFileUtils.EndUpdateFileByTempFile(token, file.FileCurVerId, fileVer.FileVerId, fileId, size, remark, strategy, EDoc2EditType.Word);
            Finish(temp, fileId, fileVer.FileVerId);
            return result;
        }

        /// <summary>
        /// The temp file of a finished upload is removed; the answer tells what it became.
        /// </summary>
        private static void Finish(Dictionary<string, object> temp, int fileId, int fileVerId)
        {
            Discard(temp);
            temp["fileId"] = fileId;
            temp["fileVerId"] = fileVerId;
        }

        private static void Discard(Dictionary<string, object> temp)
        {
            string path = (string)temp["path"];
            File.Delete(path);
            File.Delete(path + ".name");
        }
    }
}
