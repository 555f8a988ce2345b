using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Website;
using MelvoZa.Website.Core.Preview;
using MelvoZa.Website.Download;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MelvoZa.WebApiServer.Controllers
{
    public class PreviewController : BaseController
    {
        static readonly EDoc2CacheManager Edoc2WaterDataTimeMarkCache = new EDoc2CacheManager("edoc2WaterDataTimeMarkCache", true);

        string ConvStorKey => (string)(this.Request.Query["convStorKey"]);

        string ConvStorType => (string)(this.Request.Query["convStorFileType"]);

        private int BrowserPlatform
        {
            get
            {
                int browserPlatform;
                int.TryParse((string)(this.Request.Query["browserPlatform"]), out browserPlatform);
                return browserPlatform;
            }
        }

        public Task<IActionResult> GetPreviewPara()
        {
            var jcondata = new MelvoZa.Website.Core.Preview.PreviewResult()
            {
            };
            try
            {
                PreviewHandle handle = (PreviewHandle)new PreviewDataHandle(this.Request);
                handle.PreviewLogicalors = new List<IPreviewLogicalor> { new PermLogicalor(), new ConversionLogicalor() };
                handle.AbsoluteUrl = BuildAbsolute();
                var previewDataHandle = handle;
                previewDataHandle.PreviewLogicals(jcondata, false);
                jcondata.data.token = Token;
                MelvoZa.Conversion.PreviewParamInfo result = previewDataHandle.GetPreviewParam();
                if (!string.IsNullOrEmpty(result.Code)) jcondata.data.code = result.Code;
                if (!string.IsNullOrEmpty(result.ShareCode)) jcondata.data.shareCode = result.ShareCode;
            }
            catch (Exception ex)
            {
                LogManager.Error("GetPreviewPara", ex.Message + " | " + ex.StackTrace);
                jcondata.errorMsg = ex.Message + " | " + ex.StackTrace;
            }
            try
            {
                if (jcondata.status.ToLower().Equals("ok"))
                {
                    WaterMark(jcondata.data);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("预添加水印出错", ex?.ToString() ?? "");
            }
            return Task.FromResult<IActionResult>(new JsonResult(jcondata));
        }

        public Task<IActionResult> GetOnlineEditing()
        {

            var jcondata = new MelvoZa.Website.Core.Preview.PreviewResult()
            {
            };
            try
            {

                var noPreviewLog = PageHelper.GetFormValue("noPreviewLog", false);
                PreviewHandle handle = (PreviewHandle)new PreviewDataHandle(this.Request);
                handle.PreviewLogicalors = new List<IPreviewLogicalor> { new PermLogicalor(), new ConversionLogicalor() };
                handle.AbsoluteUrl = BuildAbsolute();
                handle.PreviewLogicals(jcondata, noPreviewLog);
            }
            catch (Exception ex)
            {
                LogManager.Error("GetPreviewPara", ex.Message + " | " + ex.StackTrace);
                jcondata.errorMsg = ex.Message + " | " + ex.StackTrace;
            }
            try
            {
                if (jcondata.status.ToLower().Equals("ok"))
                {
                    WaterMark(jcondata.data);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("预添加水印出错", ex?.ToString() ?? "");
            }
            return Task.FromResult<IActionResult>(new JsonResult(jcondata.data));
        }

        public string BuildAbsolute()
        {
            HttpRequest request = this.Request;
            var protocolType = Environment.GetEnvironmentVariable("HTTP_PROTOCOL_TYPE");
            protocolType = string.IsNullOrEmpty(protocolType) ? "http" : protocolType.ToLower();
            return Microsoft.AspNetCore.Http.Extensions.UriHelper.BuildAbsolute(protocolType, request.Host);
        }

        public Task<IActionResult> GetConversionFile()
        {
            ResultStream stream = null;
            try
            {
                FileHandle handle = (FileHandle)new ConversionFileHandle(this.HttpContext);
                handle.ParaX = (string)this.Request.Query["x"];
                handle.Filters = new List<IfilterStream> { new WatermarkFilter() };
                stream = handle.ProcessFile(ConvStorKey, ConvStorType);
            }
            catch (Exception ex)
            {
                LogManager.Error("GetConversionFile", ex.Message + Environment.NewLine + ex.StackTrace);
            }
            if (null == stream || stream.StreamData == null)
            {
                var result = new ContentResult();
                result.Content = "error";
                return Task.FromResult<IActionResult>(result);
            }
            var fileStreamResult = new FileStreamResult(stream.StreamData, stream.ContentType);

            if (stream.ContentType.Contains("video") || stream.ContentType.Contains("pdf") || stream.ContentType.Contains("audio"))
            {
                fileStreamResult.EnableRangeProcessing = true;
            }

            return Task.FromResult<IActionResult>(fileStreamResult);
        }

        [PreviewFileStreamFilter]
        public Task<IActionResult> GetOriginFile()
        {
            ResultStream stream = null;
            string fileType = string.Empty;
            try
            {
                FileHandle handle = (FileHandle)new OriginFileHandle(this.HttpContext);
                handle.ParaX = (string)this.Request.Query["x"];
                handle.Filters = new List<IfilterStream> { new TextFilter() ,new WatermarkFilter() };
                stream = handle.ProcessFile("", "");
            }
            catch (Exception ex)
            {
                LogManager.Error("GetOriginFile", ex.Message + Environment.NewLine + ex.StackTrace);
            }
            if (null == stream || stream.StreamData == null)
            {
                var result = new ContentResult();
                result.Content = "error";
                return Task.FromResult<IActionResult>(result);
            }
            var fileStreamResult = new FileStreamResult(stream.StreamData, stream.ContentType);

            if (stream.ContentType.Contains("video") || stream.ContentType.Contains("pdf") || stream.ContentType.Contains("audio"))
            {
                fileStreamResult.EnableRangeProcessing = true;
            }

            return Task.FromResult<IActionResult>(fileStreamResult);
        }

        public Task<IActionResult> GetOriginByteFile()
        {
            ResultStream stream = null;
            string fileType = string.Empty;
            try
            {
                FileHandle handle = (FileHandle)new OriginFileHandle(this.HttpContext);
                handle.ParaX = (string)this.Request.Query["x"];
                handle.Filters = new List<IfilterStream> { new TextFilter() ,new WatermarkFilter() };
                handle.noTranscode = true;
                stream = handle.ProcessFile("", "");
            }
            catch (Exception ex)
            {
                LogManager.Error("GetOriginFile", ex.Message + Environment.NewLine + ex.StackTrace);
            }
            if (null == stream || stream.StreamData == null)
            {
                var result = new ContentResult();
                result.Content = "error";
                return Task.FromResult<IActionResult>(result);
            }
            var fileStreamResult = new FileStreamResult(stream.StreamData, stream.ContentType);

            if (stream.ContentType.Contains("video") || stream.ContentType.Contains("pdf") || stream.ContentType.Contains("audio"))
            {
                fileStreamResult.EnableRangeProcessing = true;
            }

            return Task.FromResult<IActionResult>(fileStreamResult);
        }

        [PreviewFileStreamFilter]
        public Task<IActionResult> GetImageFile()
        {
            bool isThumbnail = false;
            if (!bool.TryParse((string)this.Request.Query["t"], out isThumbnail))
                isThumbnail = false;
            ResultStream stream = null;
            try
            {
                IEDoc2FileConversion conversionfile = MelvoZa.Api.Region.RegionApi.GetFileConversion(Token, FileId, FileVerId, (int)OutFileTypes.Image, BrowserPlatform);
                if (isThumbnail)
                {
                    stream = GetConvThumbnailFile(conversionfile);
                }
                else
                {
                    stream = GetConvFile(conversionfile);
                }

            }
            catch (Exception ex)
            {
                LogManager.Error("GetImageFile", ex.Message + Environment.NewLine + ex.StackTrace);
                stream = GetErrorFile();
            }
            var fileStreamResult = new FileStreamResult(stream.StreamData, stream.ContentType);
            return Task.FromResult<IActionResult>(fileStreamResult);
        }

        ResultStream GetConvThumbnailFile(IEDoc2FileConversion conversionfile)
        {
            ResultStream stream = null;
            try
            {
                FileHandle handle = (FileHandle)new ConversionFileHandle(this.HttpContext);
                handle.ParaX = (string)this.Request.Query["x"];
                handle.Filters = new List<IfilterStream> { new WatermarkFilter() };
                stream = handle.ProcessFile(conversionfile.MiddleImageFileKey, Path.GetExtension(conversionfile.MiddleImageFileName));
                if (stream == null || stream.StreamData == null)
                {
                    stream = GetConvFile(conversionfile);
                }
            }
            catch
            {
                stream = GetConvFile(conversionfile);
            }
            return stream;
        }


        ResultStream GetConvFile(IEDoc2FileConversion conversionfile)
        {
            ResultStream stream = null;
            try
            {
                FileHandle handle = (FileHandle)new ConversionFileHandle(this.HttpContext);
                handle.ParaX = (string)this.Request.Query["x"];
                handle.Filters = new List<IfilterStream> { new WatermarkFilter() };
                stream = handle.ProcessFile(conversionfile.ConversionFileKey, Path.GetExtension(conversionfile.ConversionFileName));
                if (stream == null || stream.StreamData == null)
                {
                    stream = GetUploadFile(conversionfile);
                }
            }
            catch
            {
                stream = GetUploadFile(conversionfile);
            }
            return stream;
        }


        ResultStream GetUploadFile(IEDoc2FileConversion conversionfile)
        {
            ResultStream stream = new ResultStream();

            try
            {
                string filerExtName = "";
                int fileVerId = 0;
                int fileId = 0;
                string fileVerName = "";
                if (FileVerId == 0)
                {
                    var fileinfo = Api.Region.RegionApi.GetFileById(FileId);
                    filerExtName = string.IsNullOrEmpty(fileinfo.FileExtName) ? fileinfo.FileLastVerExtName : fileinfo.FileExtName;
                    fileVerId = fileinfo.FileCurVerId;
                    fileId = fileinfo.FileId;
                    fileVerName = fileinfo.FileLastVerName;
                }
                else
                {
                    var fileVerObj = Api.Region.RegionApi.GetFileVerById(FileVerId);
                    filerExtName = fileVerObj.File_VerExtName;
                    fileVerId = fileVerObj.File_VerId;
                    fileId = fileVerObj.File_Id;
                    fileVerName = fileVerObj.File_VerName;
                }
                string[] imgTypew = { ".png", ".gif", ".jpg", ".jpeg", ".bmp" };
                if (!imgTypew.Contains(filerExtName.ToLower()))
                {
                    return GetErrorFile();
                }
                IFileAgent fileAgent = Api.Region.RegionApi.CreateFileAgent();
                EDoc2FileStorageInfo storageInfo = MelvoZa.Api.Region.RegionApi.GetFileStorageInfo(fileVerId, RegionConfig.CurrentRegion.RegionId);
                RuleStorageResult ruleResult = new RuleStorageResult()
                {
                    RegionId = RegionConfig.CurrentRegion.RegionId,
                    RegionType = RegionConfig.CurrentRegion.RegionType,
                    StoragePlatform = storageInfo.StoragePlatform,
                    StorageId = storageInfo.StorageId,
                    RegionUrl = RegionConfig.CurrentRegion.TSAP
                };
                FAInput fAInput = new FAInput(fileVerId, MelvoZa.FDFS.FileStorageType.Source, ruleResult, filerExtName);
                stream.StreamData = fileAgent.OpenReadAsync(fAInput).Result;
                if (stream.StreamData == null)
                {
                    return GetErrorFile();
                }
                stream.FileExtName = filerExtName.Replace(".", "");
                stream.ContentType = "image/png";
                return stream;
            }
            catch
            {
                return GetErrorFile();
            }
        }


        ResultStream GetOrgFile()
        {
            ResultStream stream = null;
            FileHandle handle = (FileHandle)new OriginFileHandle(this.HttpContext);
            handle.ParaX = (string)this.Request.Query["x"];
            handle.Filters = new List<IfilterStream> { new TextFilter(), new WatermarkFilter() };
            stream = handle.ProcessFile("", "");
            return stream;
        }


        ResultStream GetErrorFile()
        {
            ResultStream stream = null;
            ResultStream imagestream = new ResultStream();

            //读取图片作为输入基流

            imagestream.StreamData = Base64ToStream(errorimg);
            imagestream.FileExtName = "png";
            imagestream.ContentType = "image/png";
            return imagestream;
        }


        System.IO.Stream Base64ToStream(string base64)
        {
            if (!string.IsNullOrEmpty(base64))
            {
                byte[] arr = Convert.FromBase64String(base64);

                System.IO.Stream stream = new System.IO.MemoryStream(arr);
                return stream;
            }
            return null;
        }

        //解析出第一个参数：用户的token
        public string Token
        {
            get
            {
                string paraX = (string)this.Request.Query["x"];
                if (!string.IsNullOrEmpty(paraX))
                {
                    string[] paraXs = paraX.Split(',');
                    if (paraXs.Length >= 3)
                    {
                        string userToken = paraXs[2];
                        if (userToken.IndexOf(".", StringComparison.Ordinal) >= 0)
                        {
                            userToken = userToken.Remove(userToken.IndexOf(".", StringComparison.Ordinal));
                        }
                        if (WebsiteUtility.CurrentUserToken.Length == 36)
                        {
                            return WebsiteUtility.CurrentUserToken;
                        }
                        else
                        {
                            return ConvertUtils.DecryptDES(userToken, EDoc2ApiConst.PreviewEncryptKey);
                        }
                    }
                }
                return WebsiteUtility.CurrentUserToken;
            }
        }

        public int FileId
        {
            get
            {

                int fileId = 0;
                string paraX = (string)this.Request.Query["x"];
                if (!string.IsNullOrEmpty(paraX))
                {
                    string[] paraXs = paraX.Split(',');
                    if (paraXs.Length >= 3)
                    {
                        var parastr = paraXs[0];
                        if (!int.TryParse(paraXs[0], out fileId))
                        {
                            parastr = ConvertUtils.DecryptDES(parastr, EDoc2ApiConst.PreviewEncryptKey);
                            int.TryParse(parastr, out fileId);
                        }
                    }
                }
                return fileId;
            }
        }

        public int FileVerId
        {
            get
            {
                int fileVerId = 0;
                string paraX = (string)this.Request.Query["x"];
                if (!string.IsNullOrEmpty(paraX))
                {
                    string[] paraXs = paraX.Split(',');
                    if (paraXs.Length >= 3)
                    {
                        var parastr = paraXs[1];
                        if (!int.TryParse(parastr, out fileVerId))
                        {
                            parastr = ConvertUtils.DecryptDES(parastr, EDoc2ApiConst.PreviewEncryptKey);
                            int.TryParse(parastr, out fileVerId);
                        }
                    }
                }
                return fileVerId;
            }
        }

        public Task<IActionResult> GetConvertStatus()
        {
            var tokenResult = this.Request.Query["token"];

            int fileVerId = 0;
            try
            {
                fileVerId = int.Parse((string)this.Request.Query["fileVerId"]);
            }
            catch
            {
            }
            int browserPlatform = 0;
            int.TryParse((string)this.Request.Query["browserPlatform"], out browserPlatform);
            int convertStatus = 0;
            WebsiteUtility.Instance.ConversionManagement.GetConvertStatus(fileVerId, browserPlatform, out convertStatus);
            var convFile = WebsiteUtility.Instance.ConversionManagement.GetFileConversion(0, fileVerId, browserPlatform);
            if (convFile != null)
            {
                if ((convFile.ConversionState == (int)OdcState.ConversionSuccess && convFile.IsUseStorage == 1 && convFile.HaveChild == 1 && convFile.IsPaging == 1 && convFile.PageCount >= 2) || convFile.ConversionState == (int)OdcState.ConversionBakSuccess)
                {
                    convertStatus = 1;
                }
                else if (convFile.ConversionState == (int)OdcState.ConversionDeleted)
                {
                    WebsiteUtility.Instance.ConversionManagement.UpdateFileConversionState(fileVerId, (int)OdcState.ConversionWait, browserPlatform);
                }
            }
            else
            {
                convertStatus = (int)OdcState.NotConvert;
            }
            var result = new ContentResult
            {
                Content = convertStatus.ToString()
            };
            return Task.FromResult<IActionResult>(result);
        }

        public IActionResult Transform()
        {

            var path = "1001";
            var sourceFile = "y4.dwg";
            var convitedfile = "y4.ocf";

            string outdata = "";
            var fullpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot");
            var filenameold = Path.Combine(fullpath, "file/ocf/1001/" + convitedfile);
            if (System.IO.File.Exists(filenameold))
            {
                outdata = JsonConvert.SerializeObject(new { rid = path, state = 1, message = "OK", data = ("http://localhost/Content/flash/" + convitedfile) });
            }

            return new ContentResult() { Content = outdata, ContentType = "text/plain" };
        }

        private void WaterMark(PreviewPara data)
        {
            Edoc2WaterDataTimeMarkCache[Token, new ExpirationCacheDependency(DateTime.Now.AddDays(1))] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (data.controller.Trim() != "preview/controllers/pdfjs/web/viewer") return;

            List<EDoc2FolderWatermark> watermarks = MelvoZa.Api.Region.RegionApi.GetWatermarks(Token, data.parentFolderId);
            bool flag = false;
            if (watermarks == null || watermarks.Count == 0) return;
            var ext = data.fileExtName;
            if (string.IsNullOrEmpty(ext)) ext = Path.GetExtension(data.fileName);
            if (string.IsNullOrWhiteSpace(ext)) return;
            ext = ext.ToLower();
            foreach (var item in watermarks)
            {
                if (item.WatermarkFiletype.IndexOf(ext, StringComparison.OrdinalIgnoreCase) > -1)
                    if ((item.WatermarkAction & (int)WatermarkActionEnum.显示) > 0)
                        flag = true;
            }
            if (flag == false)
                return;
            var arr = MelvoZa.Api.Region.RegionApi.GetDownloadRuleResult(WebsiteUtility.CurrentUserToken, data.fileVerId);
            var storageInfo = Api.Region.RegionApi.GetFileStorageInfo(data.fileVerId, arr.RegionId);
            if (arr.RegionType != RegionTypes.本地)
            {
                var region = MelvoZa.Api.Region.RegionApi.GetRegionById(arr.RegionId);
                string url = region.IntranetAddress;
                if (string.IsNullOrWhiteSpace(url) || !string.IsNullOrWhiteSpace(region.RegionServer))
                {
                    url = region.RegionServer;
                }
                else
                {
                    return;
                }
                MelvoZa.Api.Region.RegionApi.LoaDingWaterMark(Token, url, data.parentFolderId, data.fileVerId, data.fileId, data.convType, data.convKey, BrowserPlatform);
                return;
            }
            if (storageInfo == null)
            {
                int browserPlatform = 0;
                int.TryParse((string)this.Request.Query["browserPlatform"], out browserPlatform);
                var convFile = MelvoZa.Api.Region.RegionApi.Instance.ConversionManagement.GetFileConversion(data.fileId, data.fileVerId, browserPlatform);
                storageInfo = MelvoZa.Api.Region.RegionApi.GetConvFileStorageInfo(data.fileVerId, arr.RegionId, convFile.ConversionFileName);
                if (storageInfo == null)
                {
                    LogManager.Info("水印未找到storageInfo,fileName:" + data.fileName);
                    return;
                }
            }
            RuleStorageResult rr = new RuleStorageResult
            {
                RegionId = arr.RegionId,
                RegionType = arr.RegionType,
                StoragePlatform = arr.StoragePlatform,
                StorageId = storageInfo.StorageId,
                RegionUrl = arr.RegionUrl
            };
            Stream obTmpFileStream = null;
            var fileAgent = MelvoZa.Api.Region.RegionApi.CreateFileAgent();
            try
            {
                if (string.IsNullOrEmpty(data.convKey) && string.IsNullOrEmpty(data.convType))
                {
                    FAInput fAInput = new FAInput(data.fileVerId, FileStorageType.Source, rr, "");
                    obTmpFileStream = fileAgent.OpenReadAsync(fAInput).Result;
                }
                else
                {
                    string posFile = data.convKey;
                    string ctype = data.convType;
                    string fileName = posFile + ctype;
                    FAInput fAInput = new FAInput(data.fileVerId, FileStorageType.Conversion, rr, fileName);
                    obTmpFileStream = fileAgent.OpenReadAsync(fAInput).Result;
                }
                var watermark = new WatermarkFilter();
                watermark.FilterContext = (FileHandle)new DownloadFileHandle(data.fileId, data.fileVerId, this.HttpContext, data.convKey);
                obTmpFileStream = watermark.filterStream(obTmpFileStream);
            }
            catch (Exception ex)
            {
                LogManager.Error("WaterMarkError", $"msg{ex}");
                throw;
            }
            finally
            {
                if (obTmpFileStream != null)
                {
                    obTmpFileStream.Close();
                    obTmpFileStream.Dispose();
                }
            }
        }

        string errorimg = @"iVBORw0KGgoAAAANSUhEUgAAAKAAAACgCAYAAACLz2ctAAAACXBIWXMAAAsSAAALEgHS3X78AAAJVUlEQVR4nO2dP2/cyBmHfysHAmLIkKxDcvBdob0NgTtfY7lLZ6ZKwQWsANeLrpImiPIJRH+COEVqU/cFTgaWTSqqS6qsiuuYPam8Ky5WcQqQwkrBd7QUd/ln/+kdcn8PsBiTS+7Orh6/M/Nydti5ubkBIVpsaFeArDcUkKhCAYkqFJCoQgGJKhSQqEIBiSoUkKhCAYkqFJCoQgGJKhSQqEIBiSoUkKhCAYkqFJCoQgGJKhSQqEIBiSoUkKhCAYkqFJCoQgGJKhSQqEIBiSoUkKhCAYkqFJCoQgGJKhSQqEIBiSoUkKhCAYkqFJCoQgGJKhSQqEIBiSoUkKhCAYkqFJCoQgGJKhSQqPIz7QoAwCCKfAD78rCVZwD+DeCrvuddFB00iCIXwBsAnwL49l5qNjsXAOK+54XK9UBH+15xgygKARyqVqI+l33P65Yd0LDPc9L3PF+zAqoRUCLfIYB3APy+573XrE8RgyiKAbxAGtnKjutiLN9nZZFSk0EU7QAIARwOoui073mnWnXR7gN2pTyyWL4uUvmA9I9WxpGU72yVDwDkuzZ1Ve32aAsIALD5j4XxH+qk7D+JRBVfNksjpQ3Y8p1bIaDl+FKGNY7bBnDe97x4ddVpFxSwBOmjbiMdfMQVh5tIaX30swkKWI4vZdXgwwewh1TUcLVVahcUsIAZBx9+zeNIDgpYTCBl1eDDRSrqFdj8zgwFnIKMaA9ks0oqX8pTW1NJNkMBp3OA8Yh2WHRQLvEcrL5a7cOKa8EWUndE60u5cOI5SUYmj3iAcd/zEkAMIHCc3kKvbyuMgDkGUbSPdOLBFYDCS1TSTC8l9ZIko30AQwB/wVg+IB1ZHwL4LklGwSLvYSsUcBIjVVWfLttMx/O+WZKMukij3F7FocdtlJACZphx8BHUPK6KEKnIdTgWYVsDBbxL3cHHAdKIdbVI4lma3heVB94lmPf9bIQC3qVun25Zl93cezrHWiigMMPgIxu1FhVwZ45zqvqKjYICjqk7+Kg1PYvUgwLidvBRmVBeQeL5Yo5zzpbwvtZAAVN8Kc8qEspmhHy+pAmdp0ib/FnPaQ0UMMX0xfYlGhYRS/lM+oIL4Ti995itH3mJls24oYAA+p4XADhHmoIJS44bAjiRzaXMfHGcXpB5zTKuAByItK2BAo7xpXwpeb4ijpDK8KLiuNo4Ts8H8BrFzfEZgH3H6RXmJpsKBRQkur2WzbCoKZaRr4l+S5v/J5GwC+CV1OM1gD8DeO44PbetkxE4GyZD3/OCzATTEONBR543SCPm3iCKjvqet6zm+D1a1serghFwEh9pU/hSfusxgUTBQDaDioELKWEtBUyS0UGSjC6SZDRMktGdKCfplUA230jubwK5BmwGLkfTjiHVrJ2ASTLyAXyD9JLWMwDfyL5bpEk9Q8WoGGPxjotEJeWslYAi2tspT73NS4hxU/xiEEVTI5zMAzRXJoJl1HHdWBsBS+Qz3JEw1xQHJRHOnHMoAxgyA2shYIF855jMu+UlrGyKRdS/ymawaF3XjdYLWCKfK49SCVGjKUYq3lKT0+tCqwUsk89xeu/lyoKLEgnrNMWrSk6vA60VsEo+s6OmhHWa4gDpZIG9QRQFC1Z/bWilgHXlM9SREPWbYgA4YnK6Hq0TcFb5DFUSSlNsxCtqikOMI2Uwc+XXkFYJOK98hhoShkjXsy5LUAdS/onJ6WpaI+Ci8hlqNMc+xk1xkD9fktPvZJMDkgpaIeCy5DOUSfjF508PME4+HxfMjDZN9Usmp8tpvIDLls9QIeEOxlEuzJ/L5HR9Gi3gquQzlEnY++xXf5f9zwrSLgHGTbW/aF3aSmMFXLV8hiIJNzc3/7a7u/u1bE40xbPOGUySUZAko5vMw19G/W2nkQLel3yGIgl/+YuP/7i5ufkv2Qzz50kC+xLp1K/COYNJMgoBHOd2T5uh0zoaJ+B9y2coknBvr/u80+n8F8VNsRFvIjmdJKOdJBkNUXxvudZL2CgBteQzTJPwwcYDfPLJpz+XzWlN8SnGyenbtIysjBUjnRRbRqslbIyA2vIZpkn4aOsRtrYemc1gymlm3+Egirol8p0AeI7qGTqtoREC2iKfYZqEDx8+LDulK+XVF58/dZHKl1+U8pXj9Pya16Vbg/UC2iafIS/K9fW1eWra2i0BAGxtPfoH0s+Sle8KwO8cpxcWvXaG1klotYC2ymfIinJ9/ZPZHWePMaupdjqd/z158uS3uZe4QvpZJqRdFwmtFdB2+QyO0xv+8MP3v//w4QOQ3ivuInfIEQB8tPvR5oONB9n956hYbmMdJLRSwKbIZ/jxPz8+kX/G2f1mlYWNjQ083t3NPnWG9LNcVL122yW0UkA0SD7BlTLO7Q8AYPfxLjLR70TWelnmDJ3GYquAWWyXD5giYEH0ey0rYc1MWyW0VcAzebyD5fJJ4tnc1Poi81QAANvbOyb6vZIVsOamjRJauTqW4/Rc7TrMgCtlbHZkVtjC452dfwL4w7LW9nOc3jBJRi4mc4lvk2SEbDqnCdgaAZuE+R1wnNl3u5L+l18+/fWyF5ZsUySkgItj7hkSA7cr6b+UfcGq3rQtElLABchMt8/2/wIpT5a0kn4hbZCQAi6GK2UM6NzAuukSUsDFcKWMpQykXHn0y9JkCSngYpj+36lG9MvSVAkp4Jxk+n/nud9/VN1taWU0UUIKOD+ulLF29MtSJuH916YaCjg/rpQx7t5rLlaoyx1KJLQOCjg/pv83RGbRIp2qTJKR8FJ2WSkjBZyDbP8PafTbhiXRL4vj9IaO0+sC+A3GPwuwCiuvBTcAV0oro18ex+nF2nUoghFwPsz1XzMTxrro1xSsELBJ6+jJj8vNzylNGerUZn5s+c61BTSzRN40aElbN7d9KQtXNgb5rs2P5FVvAdu5ubnRfH8MoihE8dIUZLWc9D3P16yAuoAAIMuXubB0pJbDAWBmaH8M4FvFuszLEMDQhshthYBkfdHuA5I1hwISVSggUYUCElUoIFGFAhJVKCBRhQISVSggUYUCElUoIFGFAhJVKCBRhQISVSggUYUCElUoIFGFAhJVKCBRhQISVSggUYUCElUoIFGFAhJVKCBRhQISVSggUYUCElUoIFGFAhJVKCBRhQISVSggUYUCElUoIFGFAhJVKCBRhQISVSggUYUCElUoIFGFAhJV/g/Yl8vPXkcFPgAAAABJRU5ErkJggg==";
    }

}
