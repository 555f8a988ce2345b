/*
 * Serves the converted form of a stored file for preview. ProcessFile loads the conversion record
 * through RegionApi when the caller passes neither a key nor an extension. PDF output comes from a
 * local cache when present; otherwise it is fetched through a file agent from conversion storage,
 * and the result then goes through the base class's ProcessFilter and ToResult. For EmailConverter
 * and ExcelConverter HTML output the markup is then rewritten, and for RegionTypes.三方互联域 extra
 * scripts are added and the bytes re-encoded as gb2312 via a temporary file. The conversion field
 * is shared: ProcessFile assigns it, the Conversion property loads it lazily, and
 * GetConversionFile falls back to whatever it already holds.
 */
using MelvoZa.Api.Region;
using MelvoZa.Core;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.Core.Preview.WaterMarker;
using System;
using System.Linq;
using System.IO;
using System.Transactions;
using System.Text;
using System.Threading.Tasks;
using CsQuery;
using Enumerable = System.Linq.Enumerable;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using MelvoZa.Region;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 带转换前的文件 处理类
    /// </summary>
    public class ConversionFileHandle : FileHandle
    {
       
        /// <summary>
        /// 转换节点最新的信息
        /// </summary>
        private IEDoc2FileConversion conversion;
        /// <summary>
        /// 带转换前的文件处理类
        /// </summary>
        /// <param name="httpRequest">Http请求</param>
        public ConversionFileHandle(HttpRequest httpRequest)
        {
            // Only the request is kept here, and it backs the Request override; unlike the other
            // constructor, CurrentHttpContext is not assigned.
            this.request = httpRequest;
        }

        /// <summary>
        /// Set by both constructors and returned by the Request override.
        /// </summary>
        private HttpRequest request;
        public ConversionFileHandle(HttpContext httpContext)
        {
            // Keeps the whole context for the base class as well as its request.
            this.CurrentHttpContext = httpContext;
            this.request = httpContext.Request;
        }
        
        public override HttpRequest Request
        {
            get { return request; }
        } 

        /// <summary>
        /// 获取转换节点最新的信息
        /// </summary>
        public IEDoc2FileConversion Conversion
        {
            get
            {
                // Loaded once per instance, but a null result is not remembered, so every read
                // after a null retries the remote call.
                if (conversion == null)
                {
                    // Both branches use the overload that takes AtFileVerId, whereas ProcessFile
                    // uses the overload without it when AtFileVerId is not positive.
                    if (this.AtFileVerId > 0)
                    {
                        conversion = RegionApi.GetFileConversion(this.Token, this.FileId, this.FileVerId, this.AtFileVerId, GetRequiredPermission(), this.BrowserPlatform);
                    }
                    else
                    {
                        conversion = RegionApi.GetFileConversion(this.Token, this.FileId, this.FileVerId, this.AtFileVerId, GetRequiredPermission(), this.BrowserPlatform);
                    }
                }
                return conversion;
            }
        }
         

        /// <summary>
        /// 最终返回的文件扩展名
        /// </summary>
        public override string OutFileExtName
        {
            get
            {
                // A ".css" request keeps its own extension whatever the conversion record says.
                if (ConvStorType == ".css")
                    return ConvStorType;
                // Otherwise the extension of the converted file name is used, e.g. "sheet.htm"
                // gives ".htm"; reading Conversion here may trigger the remote lookup.
                return this.Conversion!=null ? Path.GetExtension(Conversion.ConversionFileName) : ConvStorType;
            }
        }

        /// <summary>
        /// 根据生成因子获取已经转换好的文件流
        /// </summary>
        /// <param name="convKey">生成因子</param>
        /// <param name="convType">转换文件扩展名</param>
        /// <returns>转换好的文件流</returns>
        private Stream GetConversionFile(string convKey, string convType)
        {
            try
            {
                // The fallback applies only if the conversion field is already loaded and its
                // ConversionType has a configuration entry; otherwise the passed values are used
                // as they are.
                if (string.IsNullOrEmpty(convKey) || string.IsNullOrEmpty(convType))
                {
                    if (conversion != null && WebsiteUtility.Instance.ConversionManagement.GetConfigurations().LookupItem(conversion.ConversionType) != null)
                    {
                        convKey = conversion.ConversionFileKey;
                        convType = Path.GetExtension(conversion.ConversionFileName);
                    }
                }

                // The key gets exactly one dot before the extension: key "abc" with "pdf" or
                // ".pdf" both give "abc.pdf"; an empty extension gives "abc.".
                var objectKey = $"{convKey}{(convType.StartsWith('.') ? convType : "." + convType)}";
                var storageInfo = RegionApi.GetConvFileStorageInfo(FileVerId, RegionConfig.CurrentRegion.RegionId, objectKey);
                var fAgent = RegionApi.CreateFileAgent();
                var region = RegionApi.GetRegionById(RegionConfig.CurrentRegion.RegionId);
                // Without storage info the file is read from local storage with storage id 1; the
                // region URL comes from the region's TSAP.
                RuleStorageResult ruleStorageResult = new RuleStorageResult
                {
                    RegionId = RegionConfig.CurrentRegion.RegionId,
                    RegionType = RegionConfig.CurrentRegion.RegionType,
                    StoragePlatform = storageInfo?.StoragePlatform ?? FDFS.StoragePlatform.LocalStorage,
                    StorageId = storageInfo?.StorageId ?? 1,
                    RegionUrl = region.TSAP
                };
                FAInput input = new FAInput(FileVerId, FDFS.FileStorageType.ConvStor, ruleStorageResult, objectKey);

                // Blocks on the async read; any failure, including one wrapped by .Result, is
                // logged below and null is returned.
                return fAgent.OpenReadAsync(input).Result;
            }
            catch (Exception ex)
            {
                WebsiteUtility.Log.Error(string.Format("get conversion file error; convKey={0},error={1}", convKey, ex.Message));
            }
            return null;
        }

        /// <summary>
        /// 根据生成因子获取已经转换好的文件流
        /// </summary>
        /// <param name="convKey">生成因子</param>
        /// <param name="convType">转换文件扩展名</param>
        /// <returns>转换好的文件</returns>
        public override ResultStream ProcessFile(string convKey="", string convType="")
        {
            // The record is looked up only when an id is known and the caller gave neither key nor
            // extension; if one of them is passed, the other is used as given.
            if (FileVerId>0 || FileId > 0)
            {
                if (string.IsNullOrEmpty(convKey) && string.IsNullOrEmpty(convType))
                {
                    if (this.AtFileVerId > 0)
                    {
                        conversion = RegionApi.GetFileConversion(this.Token, this.FileId, this.FileVerId, this.AtFileVerId, GetRequiredPermission(), this.BrowserPlatform);
                    }
                    else
                    {
                        conversion = RegionApi.GetFileConversion(this.Token, this.FileId, this.FileVerId,  GetRequiredPermission(), this.BrowserPlatform);
                    }
                   
                   
                    if (conversion != null)
                    {
                        convKey = conversion.ConversionFileKey;
                        convType = Path.GetExtension(conversion.ConversionFileName);
                        // Missing ids are filled from the record so that the cache and storage
                        // lookups below address the version that was actually converted.
                        if (FileVerId == 0)
                            FileVerId = conversion.FileVerId;
                        if (FileId == 0)
                            FileId = conversion.FileId;
                    }
                }
            }
            Stream fileStream = null;
            // PDF output is tried first from the local cache, keyed by file id, version and
            // ".pdf".
            if (convType.ToLower() == ".pdf")
            {
                fileStream = FileLocalCache.PdfLocalCacheInstance.GetStreamLocalCache(this.FileId, this.FileVerId, ".pdf", "");
            }
            if (fileStream == null)
            {
                // A cache miss, or any non-PDF type, reads from conversion storage and may still
                // yield null.
                fileStream = GetConversionFile(convKey, convType);
                if (fileStream != null && convType.ToLower() == ".pdf")
                {
                    // The stream returned by WriteStream is saved to the cache by a background
                    // task that this request does not wait for; fileStream itself continues to
                    // ProcessFilter.
                    var newStream = FileLocalCache.PdfLocalCacheInstance.WriteStream(fileStream);
                    Task.Factory.StartNew(() =>
                    {
                        FileLocalCache.PdfLocalCacheInstance.SaveLocalFile(newStream, FileId, FileVerId, convType, convKey);
                    });
                }
            }
            // The rest of this method edits resultStream in place, depending on the converter type
            // and the extension.
            var resultStream = ToResult(ProcessFilter(fileStream));
            // For example, "text/html" becomes "text/html;charset=utf-8".
            if (this.conversion?.ConversionType == "EmailConverter" && resultStream.ContentType.Contains("html"))
            {
                resultStream.ContentType += ";charset=utf-8";
            }
            if (this.conversion?.ConversionType == "EmailConverter" && convType == ".htm")
            {
                // CurrentEncoding is read before any Read call, so it reports the reader's default
                // encoding, not one detected from the data.
                var encoding = new StreamReader(resultStream.StreamData).CurrentEncoding;
                var dom = CQ.CreateDocument(resultStream.StreamData, encoding);
                // Only images with class fileexticon have their {serverurl} placeholder in src and
                // onerror replaced by the primary URL.
                foreach (var img in dom.Document.GetElementsByTagName("img"))
                {
                    if (img.HasClass("fileexticon"))
                    {
                        img.Cq().Attr("src", img.Cq().Attr("src").Replace("{serverurl}", RegionConfig.PrimaryUrl));
                        img.Cq().Attr("onerror", img.Cq().Attr("onerror").Replace("{serverurl}", RegionConfig.PrimaryUrl));
                    }
                }
                // The DOM is rendered without comments, encoded back, and replaces StreamData as a
                // new stream at position 0.
                System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                byte[] data = encoding.GetBytes(dom.Render(CsQuery.DomRenderingOptions.RemoveComments));
                resultStream.StreamData = new MemoryStream(data);

            }
            // This works on the stream rewritten just above and fills hidden values from the
            // request query, the primary URL and the token.
            if (this.conversion?.ConversionType == "EmailConverter" && convType == ".htm" && RegionConfig.CurrentRegion.RegionType == RegionTypes.三方互联域)
            {
                var encoding = new StreamReader(resultStream.StreamData).CurrentEncoding;
                var dom = CQ.CreateDocument(resultStream.StreamData, encoding);
                dom.Document.GetElementById("curcode").Value = (string)request.Query["code"];
                dom.Document.GetElementById("cursharecode").Value = (string)request.Query["sharecode"];
                dom.Document.GetElementById("serverurl").Value = RegionConfig.PrimaryUrl;
                dom.Document.GetElementById("curtoken").Value = Token;
                var headdom = dom.Document.GetElementsByTagName("head")[0];
                var sb = new StringBuilder();
                // The added script prints the page one second after load when the URL contains
                // "print".
                sb.Append("<script>if(window.location.href.indexOf('print')>-1){setTimeout(function(){window.print();},1000);}</script>");
                headdom.Cq().Append(sb.ToString());
                System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                byte[] data = encoding.GetBytes(dom.Render(CsQuery.DomRenderingOptions.RemoveComments));
                resultStream.StreamData = new MemoryStream(data);

            }
            // Excel HTML is decoded as gb2312 and rewritten only if it contains "frameset" or
            // "<small>".
            if (this.conversion != null && this.conversion.ConversionType == "ExcelConverter" && convType == ".htm")
            {
                System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); //需要引用 System.Text.Encoding.CodePages 才使用该编码
                Encoding gb2312 = Encoding.GetEncoding("gb2312");
                string txt = new StreamReader(resultStream.StreamData, gb2312).ReadToEnd();
                if (txt.Contains("frameset")||txt.Contains("<small>"))
                {
                    // Captures every src or href value that points at /Preview/GetConversionFile.
                    MatchCollection matchs = Regex.Matches(txt,@"(?:src|href)=""(/Preview/GetConversionFile[^""]+)""");
                    // Every query value of the current request is URL-encoded once here; keys are
                    // encoded when they are appended.
                    var tconvney = Request.Query.ToDictionary(q => q.Key,q=>System.Web.HttpUtility.UrlEncode(q.Value.ToString()));
                    if (matchs.Count > 0)
                    {
                        for (int i = 0; i < matchs.Count; i++)
                        {
                            string match = matchs[i].Groups[1].Value;
                            string tmatch = "";
                            string[] str = match.Split("?");
                            if (str.Length>1)
                            {
                                // Request parameters already present in the link, or listed in
                                // ExtraParamsReslover.Exclude, are skipped; e.g. link "?k=1" with
                                // request k=2&t=x becomes "?k=1&t=x" if t is not excluded.
                                var exceptQueries = str[1].Split("&").Select(q => q.Split("=").FirstOrDefault());
                                tmatch = match + "&" + string.Join("&", tconvney.Where(q => !ExtraParamsReslover.Exclude.Contains(q.Key)).Where(q => !exceptQueries.Contains(q.Key)).Select(q => System.Web.HttpUtility.UrlEncode(q.Key) + "=" + q.Value));
                            }
                            else
                            {
                                // A link without a query string gets "?" followed by the request
                                // parameters.
                                tmatch = match + "?" + string.Join("&", tconvney.Where(q => !ExtraParamsReslover.Exclude.Contains(q.Key)).Select(q => System.Web.HttpUtility.UrlEncode(q.Key) + "=" + q.Value));
                            }
                            
                            // Every quoted occurrence is replaced at once, so a link that appears
                            // twice is rewritten on its first match and its repeat finds nothing
                            // left to replace.
                            txt = txt.Replace("\"" + match + "\"","\""+tmatch+"\"");
                        }
                    }
                    var data= gb2312.GetBytes(txt);
                    resultStream.StreamData = new MemoryStream(data);
                }
                // Rewinds the stream in both cases, since reading the text consumed the original
                // stream.
                resultStream.StreamData.Seek(0,SeekOrigin.Begin);
                
            }
            if (this.conversion?.ConversionType == "ExcelConverter" && convType==".htm" && RegionConfig.CurrentRegion.RegionType == RegionTypes.三方互联域)
            {
                // The temporary folder is created on first use.
                if (!Directory.Exists(subLocalPath))
                {
                    Directory.CreateDirectory(subLocalPath);
                }
                // Seconds and hundredths plus a GUID give each request its own file name.
                var tempFileName = Path.Combine(subLocalPath, DateTime.Now.ToString("ssff") + Guid.NewGuid().ToString("N") + convType);
                // StreamToFile closes the stream it is given, so both branches below assign a new
                // StreamData.
                StreamToFile(resultStream.StreamData, tempFileName);
                var htmlText = System.IO.File.ReadAllText(tempFileName);
                // This reader is used only by the else branch, but it is closed in both cases
                // before the file is deleted.
                StreamReader sr = new StreamReader(tempFileName);
                System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); //需要引用 System.Text.Encoding.CodePages 才使用该编码
                Encoding gb2312 = Encoding.GetEncoding("gb2312");
                if (!htmlText.Contains("<small>"))
                {
                    // CsQuery.Config is static, so these settings stay in force for every later
                    // CsQuery use in the process.
                    CsQuery.Config.HtmlEncoder = CsQuery.HtmlEncoders.None;
                    CsQuery.Config.OutputFormatter = CsQuery.OutputFormatters.HtmlEncodingNone;
                    CQ dom = CQ.CreateFromFile(tempFileName);
                    var headdom = dom.Document.GetElementsByTagName("head")[0];
                    var sb = new StringBuilder();
                    // The first cookie carries an expiry date 100 days in the past with path "/",
                    // the second an expiry one day ahead with no path.
                    sb.AppendFormat("<script>document.cookie=\"token={0};expires={1};path=/\"</script>", this.Token, DateTime.Now.AddDays(-100).ToString("yyyy-MM-dd"));
                    sb.AppendFormat("<script>document.cookie=\"token={0}; expires = {1}\"</script>", this.Token, DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
                    sb.Append("<script>if(window.location.href.indexOf('print')>-1){setTimeout(function(){window.print();},1000);}</script>");
                    headdom.Cq().Append(sb.ToString());

                    string html = dom.Render(CsQuery.DomRenderingOptions.RemoveComments);
                    // Charset declarations are changed to gb2312 to match the encoding used below;
                    // the first replacement also drops the space before content.
                    html = html.Replace(" content=\"text/html; charset=UTF-8\"", "content=\"text/html; charset=gb2312\"");
                    html = html.Replace("content=\"text/html;charset=utf-8\"", "content=\"text/html;charset=gb2312\"");
                    // The string these two bytes decode to as UTF-8 is replaced by "&nbsp;" before
                    // the gb2312 encoding.
                    byte[] b = { 0xC2, 0xA0 };
                    string C2A0 = Encoding.GetEncoding("UTF-8").GetString(b);
                    html = html.Replace(C2A0, "&nbsp;");
                    byte[] crc32Result = gb2312.GetBytes(html);
                    resultStream.StreamData = new MemoryStream(crc32Result);
                }
                else
                {
                    // Markup containing "<small>" is passed through byte for byte from the
                    // temporary file.
                    byte[] data = stream2byte(sr.BaseStream);
                    resultStream.StreamData = new MemoryStream(data);
                }
                sr.Close();
                File.Delete(tempFileName);
            }
            return resultStream;
        }
        /// <summary>
        /// A single Read fills a buffer the size of Length from the current position, then the
        /// stream is rewound; this needs a seekable stream.
        /// </summary>
        public byte[] stream2byte(Stream stream)
        {
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Seek(0, SeekOrigin.Begin);//重置流
            return buffer;
        }

        /// <summary>
        /// Copies the stream from position 0 into a new file, skips writing when the file already
        /// exists, logs errors instead of throwing, and always closes and disposes the input
        /// stream.
        /// </summary>
        public void StreamToFile(Stream fileStream, string picturnPath)
        {
            MemoryStream bitmapData = new MemoryStream();
            try
            {
                fileStream.Position = 0;
                string dir = Path.GetDirectoryName(picturnPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!File.Exists(picturnPath))
                {
                    using (FileStream fs = new FileStream(picturnPath, FileMode.Create))
                    {
                        // Data is gathered in 10000-byte chunks in memory and written to the file
                        // in one call.
                        byte[] buffer = new byte[10000];
                        int read;
                        int count = 1;
                        do
                        {
                            read = fileStream.Read(buffer, 0, buffer.Length);
                            count++;
                            if (read != 0)
                            {
                                bitmapData.Write(buffer, 0, read);
                            }
                        }
                        while (read > 0);

                        byte[] bitmap1 = new byte[bitmapData.Length];
                        bitmapData.Position = 0;
                        bitmapData.Read(bitmap1, 0, (int)bitmapData.Length);
                        fs.Write(bitmap1, 0, bitmap1.Length);

                    }
                }


            }
            catch (Exception ex)
            {

                MelvoZa.Package.Log.LogManager.Error("存储临时文件报错:", ex?.ToString() + "|" + picturnPath, null);
            }
            finally
            {
                bitmapData.Close();
                bitmapData.Dispose();

                fileStream.Close();
                fileStream.Dispose();
            }
        }
        /// <summary>
        /// Temporary Excel HTML files go under the web root in external/ConversionFileTemp.
        /// </summary>
        private string subLocalPath
        {
            get
            {
                return Path.Combine(WebsiteUtility.WebRootPath, "external", "ConversionFileTemp");
            }
        }
    }
}
