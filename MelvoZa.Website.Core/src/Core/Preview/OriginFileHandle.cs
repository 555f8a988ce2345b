/*
 * Produces the stream used to preview a file version in its original format. ProcessFile checks
 * whether the version is encrypted, returns an empty stream when storage reports a size of zero or
 * less, and builds storage routing from the current region. PDFs come from a local cache when
 * present. Extensions handled by the text converter are cached the same way and cut down to one
 * page of 150 lines. Anything still unread is opened from storage, either as a decrypted converted
 * copy or as the original, and passed through ProcessFilter and ToResult.
 */
using MelvoZa.Api.Region;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 处理原始格式预览帮助类
    /// </summary>
    public class OriginFileHandle : FileHandle
    {
        #region Members

        private HttpRequest request;
        /// <summary>
        /// Byte offset used by the text path: after the StreamReader is created, the stream's
        /// Position is set to it before the first line is read.
        /// </summary>
        public long FilePositionIndex;
        public OriginFileHandle(HttpRequest httpRequest)
        {
            this.request = httpRequest;
        }
        /// <summary>
        /// Only this constructor also stores the HttpContext on the base class; the other keeps
        /// just the request.
        /// </summary>
        public OriginFileHandle(HttpContext httpContext)
        {
            this.CurrentHttpContext = httpContext;
            this.request = httpContext.Request;
        }
        #region Properties
        public override HttpRequest Request
        {
            get { return request; }
        }
        /// <summary>
        /// 拿到数据块的大小，数据块越大读取效率越高
        /// </summary>
        /// <param name="fileLength"></param>
        /// <returns></returns>
        public static int GetbufferSizeLength(long fileLength)
        {
            // Sizes are in bytes: above 5,120,000 gives 1,024,000, above 512,000 gives 102,400,
            // and anything smaller gives 10,240. A 600,000-byte file gets 102,400.
            if (fileLength > 5120000)
            {
                //大于5M
                return 1024000;
            }
            if (fileLength > 512000)//大于512K
            {
                return 102400;
            }
            return 10240;
        }
        #endregion

        public override ResultStream ProcessFile(string convKey = "", string convType = "")
        {
            Stream fileStream = null;
            bool verifyEncrypted = false;

            //获取源文件列表
            if (RegionApi.IsEnableDecryption())
                verifyEncrypted = RegionApi.VerifyFileEncrypted(this.FileVer.File_VerId, FileVer.File_Id, FileVer.File_VerName);//判断当前版本是否加密

            // A record with size 0 or less ends processing with an empty stream; a null record
            // falls back to FDFS with storage id 1 in the routing below.
            EDoc2FileStorageInfo fileStorageInfo = RegionApi.GetFileStorageInfo(FileVer.File_VerId, RegionConfig.CurrentRegion.RegionId);
            if (fileStorageInfo != null && fileStorageInfo.FileSize <= 0)
            {
                fileStream = new MemoryStream();
                return ToResult(fileStream);
            }
            RuleStorageResult ruleResult = new RuleStorageResult()
            {
                RegionId = RegionConfig.CurrentRegion.RegionId,
                RegionType = RegionConfig.CurrentRegion.RegionType,
                StoragePlatform = fileStorageInfo == null ? StoragePlatform.FDFS : fileStorageInfo.StoragePlatform,//取出来后直接存储
                StorageId = fileStorageInfo == null ? 1 : fileStorageInfo.StorageId,
                RegionUrl = RegionConfig.CurrentRegion.TSAP,
            };

            // The PDF test lower-cases the extension; on a cache miss fileStream stays null, and
            // the storage read near the end fills it.
            if (FileVer.File_VerExtName.ToLower() == ".pdf")
                fileStream = FileLocalCache.PdfLocalCacheInstance.GetStreamLocalCache(FileVer.File_Id, FileVer.File_VerId, ".pdf");
            else
            {
                // The text converter's config, fetched with the decrypted current-user token,
                // decides which extensions take the paged text path.
                if (RegionApi.GetConfigItem(ConvertUtils.DecryptDES(WebsiteUtility.CurrentUserToken, EDoc2ApiConst.PreviewEncryptKey), "TextConverter").SupportExts.IndexOf(FileVer.File_VerExtName) >= 0)
                {
                    fileStream = FileLocalCache.PdfLocalCacheInstance.GetStreamLocalCache(FileVer.File_Id, FileVer.File_VerId, FileVer.File_VerExtName);
                    if (fileStream == null)
                    {
                        IFileAgent handle = RegionApi.CreateFileAgent();
                        if (!verifyEncrypted)
                        {
                            FAInput input = new FAInput(FileVer.File_VerId, FileStorageType.Original, ruleResult);
                            // The async open is waited on by blocking on Result.
                            fileStream = handle.OpenReadAsync(input).Result;
                        }
                        else
                            fileStream = GetDecryptFile(FileVer.File_VerId, convKey);
                        if (fileStream != null)
                        {
                            // The result of WriteStream is handed to a background task that saves
                            // it to the local cache, so this request does not wait for the save.
                            var newStream = FileLocalCache.PdfLocalCacheInstance.WriteStream(fileStream);
                            Task.Factory.StartNew(() =>
                            {
                                FileLocalCache.PdfLocalCacheInstance.SaveLocalFile(newStream, FileVer.File_Id, FileVer.File_VerId, FileVer.File_VerExtName);
                            });
                        }
                    }
                    if (fileStream != null)
                    {
                    int pageIndex = this.PageIndex, pageNum = 150;
                    int skipRows = ((pageIndex - 1) * pageNum), isRows = 1;
                    StringBuilder data = new StringBuilder();

                    using (StreamReader sr = new StreamReader(fileStream, TxtFileEncoding.GetEncoding(fileStream)))
                    {
                        // The encoding is detected first, then Position is moved, so the first
                        // ReadLine starts at FilePositionIndex.
                        fileStream.Position = FilePositionIndex;
                        string line = null;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (isRows <= skipRows)
                            {
                                isRows++;
                                continue;
                            }
                            data.AppendLine(line.ToString());
                            if (isRows == skipRows + pageNum)
                                break;
                            isRows++;
                        }
                    }
                    // The page is turned into bytes with Encoding.Default, whatever encoding was
                    // detected above. If no stream was found, this step is skipped and the full
                    // original is read from storage below.
                    fileStream = new MemoryStream(Encoding.Default.GetBytes(data.ToString()));
                    }
                }
            }
            // Missing base-class ids are filled from the loaded version.
            if (FileVerId == 0)
            {
                FileVerId = FileVer.File_VerId;
            }
            if (FileId == 0)
            {
                FileId = FileVer.File_Id;
            }
            // Reached when neither cache nor text path produced a stream. Encrypted versions read
            // the decrypted converted copy, with convKey passed as GetDecryptFile's extension
            // argument.
            if (fileStream == null)
            {
                IFileAgent handle = RegionApi.CreateFileAgent();
                FAInput input = new FAInput(FileVer.File_VerId, FileStorageType.Original, ruleResult);
                if (verifyEncrypted)
                    fileStream = GetDecryptFile(FileVer.File_VerId, convKey);
                else
                    fileStream = handle.OpenReadAsync(input).Result;
                // Only PDFs read here are written to the cache that the PDF lookup above reads on
                // later requests.
                if (fileStream != null && FileVer.File_VerExtName.ToLower() == ".pdf")
                {
                    var newStream = FileLocalCache.PdfLocalCacheInstance.WriteStream(fileStream);
                    Task.Factory.StartNew(() =>
                    {
                        FileLocalCache.PdfLocalCacheInstance.SaveLocalFile(newStream, FileVer.File_Id, FileVer.File_VerId, ".pdf");
                    });
                }

            }
            return ToResult(ProcessFilter(fileStream));
        }
        /// <summary>
        /// Any failure, including a missing storage path, is logged and turned into a null return
        /// instead of an exception.
        /// </summary>
        public Stream GetDecryptFile(int fileVerId, string fileExtName)
        {
            try
            {
                var result = RegionApi.GetDecryptFile(fileVerId);
                if (result == null || string.IsNullOrEmpty(result.StoragePath))
                    throw new Exception("Failed to get plaintext");
                // The extension comes from the argument, then from the decrypted file's name, and
                // last from a service lookup.
                if (string.IsNullOrEmpty(fileExtName))
                    fileExtName = Path.GetExtension(result.FileName);
                if (string.IsNullOrEmpty(fileExtName)) //找不到这个key
                {
                    WebsiteUtility.Log.Info(string.Format("加解密：{0}通过接口查询扩展名", fileVerId));
                    fileExtName = RegionApi.QueryFileExtName(fileVerId);
                }
                // The key is the storage path plus the extension with exactly one leading dot:
                // path "p/x" with "docx" or ".docx" gives "p/x.docx".
                string convKey = result.StoragePath + (fileExtName.StartsWith('.') ? fileExtName : "." + fileExtName);//加解密转换文件key
                EDoc2FileStorageInfo fileStorageInfo = RegionApi.GetConvFileStorageInfo(fileVerId, RegionConfig.CurrentRegion.RegionId, convKey);

                IFileAgent handle = RegionApi.CreateFileAgent();
                // Here the region address comes from GetRegionById, not from the current region
                // config as in ProcessFile.
                IEDoc2Region region = RegionApi.GetRegionById(RegionConfig.CurrentRegion.RegionId);
                RuleStorageResult ruleResult = new RuleStorageResult()
                {
                    RegionId = RegionConfig.CurrentRegion.RegionId,
                    RegionType = RegionConfig.CurrentRegion.RegionType,
                    StoragePlatform = fileStorageInfo == null ? StoragePlatform.FDFS : fileStorageInfo.StoragePlatform,//取出来后直接存储
                    StorageId = fileStorageInfo == null ? 1 : fileStorageInfo.StorageId,
                    RegionUrl = region.TSAP,
                };
                FAInput input = new FAInput(fileVerId, FileStorageType.Conv, ruleResult, convKey);
                return handle.OpenReadAsync(input).Result;
            }
            catch (Exception e)
            {
                WebsiteUtility.Log.Error(string.Format("get GetDecryptFile file error; fileVerId={0},error={1}", fileVerId, e.Message));
            }
            return null;
        }
        /// <summary>
        /// 从流中读取行并累计行数和流中偏移的字节
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="rows"></param>
        /// <param name="len"></param>
        public string ReadLines(StreamReader sr, int rows, out int len)
        {
            // Reads until rows line breaks have been seen and joins lines with CRLF. len gets the
            // byte count as if the text were UTF-8: one byte per code unit up to 127, two up to
            // 0x7FF and three above.
            int lines = 0;
            len = 0;
            StringBuilder rt = new StringBuilder();
            while (true)
            {
                int c = sr.Read();
                // At end of stream it returns null only if nothing was gathered; otherwise it
                // returns the partial text.
                if (c == -1)
                    return rt.Length > 0 ? rt.ToString() : null;
                if (c > 0x7FF) // > 0x7FF 中文等字符在 UTF-8 中占 3 个字节
                    len += 3;
                else if (c > 127) // > 0x7F 包括了中文以及一些特殊字符范围的UFT-8编码处理
                    len += 2; // utf-8 中文通常由 2 - 3 个字节表示
                else
                    len += 1;

                if (c != '\n' && c != '\r')
                {
                    rt.Append((char)c);
                    continue;
                }
                else
                    lines++;


                // A CR followed by LF is one break, and both bytes count toward len: "ab\r\ncd"
                // with rows 1 returns "ab" with len 4.
                if (c == '\r' && sr.Peek() == '\n')
                {
                    sr.Read();
                    len += 1; // /r/n
                }
                // The CRLF separator is added only when more lines are wanted, so a result that
                // stops at rows has no trailing break.
                if (lines == rows) break;
                rt.Append((char)13);
                rt.Append((char)10);
            }
            return rt.ToString();
        }
        #endregion
    }
}
