/*
 * Resolves what a preview request refers to and caches converted preview output on local disk.
 * FileHandle is the abstract base for preview handlers. It reads the file id, version id and user
 * token from the comma-separated ParaX value or from the query string, loads the file and version
 * objects through RegionApi on first use, passes a stream through the configured filters, and
 * wraps the result in a ResultStream. FileLocalCache is a single shared instance that writes
 * streams under the web root in a tree of hex-digit folders and records each file's state in a
 * cache manager. Its background thread empties the whole cache once it grows past the size limit.
 */
using MelvoZa.Api.Region;
using MelvoZa.Common.Cache;
using MelvoZa.Document;
using MelvoZa.Package.Log;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;


namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// Subclasses override ProcessFile, and may override Request, OutFileExtName, ToResult and
    /// ProcessFilter. ParaX or Request must be set before any property that parses them is read,
    /// because FileId, FileVerId, FileVer and EDoc2File keep the first value they resolve.
    /// </summary>
    public abstract class FileHandle
    {
        

        /// <summary>
        /// Holds the value set by the setter or the lazily read query value. It is re-read from the
        /// query only while it is still null or empty.
        /// </summary>
        private string _notWatermark;

        //读取图片的页码
        private int _pageIndex;
        /// <summary>
        /// Backing fields for FileId and FileVerId. Zero means "not yet resolved", so every read
        /// retries resolution until a non-zero id is found.
        /// </summary>
        private int fileId;
        private int fileVerId;
        /// <summary>
        /// Applied in list order by ProcessFilter. A null or empty list leaves the stream
        /// untouched.
        /// </summary>
        public List<IfilterStream> Filters;
        /// <summary>
        /// Only a positive value set through the setter overrides the query and cookie lookup in
        /// BrowserPlatform.
        /// </summary>
        private int _browserPlatform;
        /// <summary>
        /// 处理当前请求的HttpRequest对象
        /// </summary>
        public virtual HttpRequest Request { get; set; }
        /// <summary>
        /// 当前的HttpContext
        /// </summary>
        public HttpContext CurrentHttpContext { get; set; }
        /// <summary>
        /// 参数集
        /// </summary>
        public Dictionary<string, string> Queries { get; set; }


        /// <summary>
        /// The content type is looked up from the same extension as FileExtName. An empty extension
        /// is passed to the MIME map when FileVer is null.
        /// </summary>
        public virtual ResultStream ToResult(Stream stream)
        {
            return new ResultStream()
            {
                StreamData = stream,
                FileExtName = OutFileExtName,
                ContentType = Utils.MimeTypeMap.GetMimeType(OutFileExtName)
            };
        }

        public string ShareCode
        {
            get
            {
                // Request.Query returns StringValues, and converting it to string gives null when
                // the key is absent. Unlike notFile, this throws when Request is null.
                return Request.Query["shareCode"];
            }
        }

        public string PublishCode
        {
            get
            {
                return Request.Query["publishCode"];
            }
        }

        public string ConvStorKey
        {
            get
            {
                return Request.Query["convStorKey"];
            }
        }

        private string _notFile { get; set; }
        /// <summary>
        /// When a Request is present, the query value always wins and anything assigned through the
        /// setter is ignored. The stored value is used only when there is no request.
        /// </summary>
        public string notFile
        {
            get
            {
                if (Request != null)
                {
                    return Request.Query["notfile"];
                }
                return _notFile;
            }
            set
            {
                _notFile = value;
            }
        }

        public string notWatermark
        {
            get
            {
                // Reads through PageHelper rather than Request.Query. The result is cached in the
                // field, so a later setter call replaces it.
                if (string.IsNullOrEmpty(_notWatermark) && (Request != null))
                {
                    _notWatermark = PageHelper.GetQueryStringValue("notWatermark", "");
                }
                return _notWatermark;
            }
            set
            {
                _notWatermark = value;
            }
        }

        private string _convStorType { get; set; }

        public string ConvStorType
        {
            get
            {
                // Same precedence as notFile: the convStorFileType query value beats the stored
                // value whenever Request is non-null.
                if (Request != null) return Request.Query["convStorFileType"];
                return _convStorType;
            }
            set
            {
                _convStorType = value;
            }
        }

        public virtual string OutFileExtName
        {
            get
            {
                // The extension comes from the resolved file version, so reading this may trigger
                // the whole FileVer lookup chain.
                return FileVer != null ? FileVer.File_VerExtName : string.Empty;
            }
        }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex
        {
            get
            {
                try
                {
                    // A positive value from the setter takes priority. Zero or negative falls
                    // through to the query.
                    if (_pageIndex > 0)
                    {
                        return _pageIndex;
                    }
                    // Int32.Parse throws on a missing or non-numeric pageIndex. The exception is
                    // logged and the getter returns -1, so callers must treat -1 as "no page".
                    return Int32.Parse(Request.Query["pageIndex"]);
                }
                catch (Exception ex)
                {
                    LogManager.Error("", ex.Message);
                }
                return -1;
            }
            set
            {
                _pageIndex = value;
            }
        }

        /// <summary>
        /// 编码
        /// </summary>
        public string Encode
        {
            // A missing key yields null, not string.Empty. The catch path is reached only if
            // reading Request throws, for example when Request is null.
            get
            {
                try
                {
                    return Request.Query["encode"];
                }
                catch (Exception ex)
                {
                    LogManager.Error("", ex.Message);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 不转换
        /// </summary>
        public bool noTranscode { get; set; }


        /// <summary>
        /// 当前用户的Token值
        /// </summary>
        public string Token
        {
            get
            {
                // ParaX holds at least fileId,fileVerId,token. Token is taken from the third
                // element, and with fewer than three parts the current user's token is used.
                var paraX = ParaX;
                if (!string.IsNullOrEmpty(paraX))
                {
                    string[] paraX_Arr = paraX.Split(',');
                    if (paraX_Arr.Length >= 3)
                    {
                        string paraXToken = paraX_Arr[2];
                        // Everything from the first '.' onward is dropped. For example, "0.abc"
                        // becomes "0" and "XYZ.1" becomes "XYZ".
                        if (paraXToken.IndexOf(".", StringComparison.Ordinal) >= 0)
                        {
                            paraXToken = paraXToken.Remove(paraXToken.IndexOf(".", StringComparison.Ordinal));
                        }

                        // A literal "0" means "use the token of the signed-in user" instead of one
                        // carried in ParaX.
                        if (paraXToken == "0")
                        {
                            return WebsiteUtility.CurrentUserToken;
                        }
                        // A value of exactly 36 characters is returned as is, without decryption.
                        if (paraXToken.Length == 36)
                        {
                            if (paraXToken == "0")
                            {
                                paraXToken = WebsiteUtility.CurrentUserToken;
                            }
                            return paraXToken;
                        }
                        // Any other length is treated as DES-encrypted with the preview key. A
                        // decryption failure propagates to the caller, which EDoc2File catches.
                        return ConvertUtils.DecryptDES(paraXToken, EDoc2ApiConst.PreviewEncryptKey);
                    }
                }
                return WebsiteUtility.CurrentUserToken;
            }
        }

        /// <summary>
        /// 当前文件的ID
        /// </summary>
        public int FileId
        {
            get
            {
                // ParaX is tried first. The first element is used directly if it parses as an int,
                // otherwise it is decrypted and then parsed.
                if (fileId == 0)
                {
                    var paraX = ParaX;
                    if (!string.IsNullOrEmpty(paraX))
                    {
                        string[] paraX_Arr = paraX.Split(',');
                        if (paraX_Arr.Length >= 3)
                        {
                            // TryParse writes 0 into fileId on failure, which is what lets the
                            // decrypt attempt and the query fallback run next.
                            if (!int.TryParse(paraX_Arr[0], out fileId))
                            {
                                int.TryParse(ConvertUtils.DecryptDES(paraX_Arr[0], EDoc2ApiConst.PreviewEncryptKey), out fileId);
                            }
                        }
                    }
                }
                if (fileId == 0)
                {
                    string fid = Request.Query["fileId"];
                    if (!String.IsNullOrWhiteSpace(fid))
                    {
                        // Convert.ToInt32 throws FormatException on a non-numeric fileId query
                        // value. There is no catch here, unlike PageIndex.
                        fileId = Convert.ToInt32(fid);
                    }
                }
                return fileId;
            }
            set { fileId = value; }
        }
        /// <summary>
        /// 当前文件版本的ID
        /// </summary>
        public int FileVerId
        {
            // Resolved the same way as FileId, but from the second ParaX element and then the
            // fileVerId query value.
            get
            {
                if (fileVerId == 0)
                {
                    var paraX = ParaX;
                    if (!string.IsNullOrEmpty(paraX))
                    {
                        string[] paraX_Arr = paraX.Split(',');
                        if (paraX_Arr.Length >= 3)
                        {
                            if (!int.TryParse(paraX_Arr[1], out fileVerId))
                            {
                                int.TryParse(ConvertUtils.DecryptDES(paraX_Arr[1], EDoc2ApiConst.PreviewEncryptKey), out fileVerId);
                            }
                        }
                    }
                }
                if (fileVerId == 0)
                {
                    string fid = Request.Query["fileVerId"];
                    if (!String.IsNullOrWhiteSpace(fid))
                    {
                        fileVerId = Convert.ToInt32(fid);
                    }
                }
                return fileVerId;
            }
            set { fileVerId = value; }
        }

        /// <summary>
        /// Read from an optional fourth ParaX element, plain or encrypted. The result is not
        /// cached, so ParaX is re-split on every read, and 0 means absent or unparseable.
        /// </summary>
        public int AtFileVerId
        {
            get
            {
                int atFileVerId = 0;
                var paraX = ParaX;
                if (!string.IsNullOrEmpty(paraX))
                {
                    string[] paraX_Arr = paraX.Split(',');
                    if (paraX_Arr.Length >= 4)
                    {
                        if (!int.TryParse(paraX_Arr[3], out atFileVerId))
                        {
                            int.TryParse(ConvertUtils.DecryptDES(paraX_Arr[3], EDoc2ApiConst.PreviewEncryptKey), out atFileVerId);
                        }
                    }
                }
                return atFileVerId;
            }
        }
        /// <summary>
        /// 浏览器平台,PC,PC上用IE还是非IE，
        /// </summary>
        public int BrowserPlatform
        {
            get
            {
                try
                {
                    if (_browserPlatform > 0)
                    {
                        return _browserPlatform;
                    }
                    var platform = Request.Query["browserPlatform"];
                    if (string.IsNullOrEmpty(platform))
                    {
                        platform = Request.Cookies["browserPlatform"];
                    }
                    else
                    {
                        if (Request.Cookies["browserPlatform"] != null)
                        {
                            CurrentHttpContext.Response.Cookies.Delete("browserPlatform");
                        }
                        CurrentHttpContext.Response.Cookies.Append("browserPlatform", platform);
                    }
                    return Int32.Parse(platform);
                }
                catch (Exception ex)
                {
                    LogManager.Error("", ex.Message);
                }
                return -1;
            }
            set
            {
                _browserPlatform = value;
            }
        }
        /// <summary>
        /// 当前文件的版本信息
        /// </summary>
        public IEDoc2FileVer FileVer
        {
            get
            {
                // Once resolved, the version is cached for the lifetime of this handler, even if
                // FileId or ParaX change later.
                if (_fileVer != null) return _fileVer;
                // An explicit version id wins. Otherwise the version is chosen from all versions
                // of the file, which needs both a positive FileId and a loadable EDoc2File.
                if (FileVerId > 0)
                {
                    _fileVer = RegionApi.GetFileVerById(FileVerId);
                }
                else if (FileId > 0 && EDoc2File != null)
                {
                    IEDoc2FileVer tempFile = new IEDoc2FileVer();
                    bool hasBackUpAuth = false;
                    // The shift binds tighter than '&', so this tests bit 18 (value 262144) of the
                    // permission mask returned for this token and file.
                    hasBackUpAuth = (RegionApi.CalculatePermission(Token, FileId) & 1 << 18) > 0;
                    List<IEDoc2FileVer> fileVer = RegionApi.GetAllFileVersion(Token, FileId);
                    // With exactly one version there is nothing to choose, so it is used directly.
                    if (fileVer.Count == 1)
                    {
                        _fileVer = fileVer[0];
                    }
                    else
                    {
                        IEDoc2FileVer file1 = null;
                        IEDoc2FileVer file2 = RegionApi.GetFileVerById(EDoc2File.FileCurVerId);
                        for (int i = 0; i < fileVer.Count; i++)
                        {
                            var curVerIter = fileVer[i];
                            file1 = fileVer[0];
                            if ((curVerIter.File_SubVerNum > 0) && (curVerIter.File_VerNum > 0))
                            {
                                break;
                            }
                        }
                        // With a positive current version id: without the permission bit the
                        // current version (file2) is used. With it, file1 is used unless its
                        // sub-version number is 0.
                        if (EDoc2File.FileCurVerId > 0)
                        {
                            if (hasBackUpAuth)
                            {
                                if (file1.File_SubVerNum == 0)
                                {
                                    _fileVer = file2;
                                }
                                else
                                {
                                    _fileVer = file1;
                                }
                            }
                            else
                            {
                                _fileVer = file2;
                            }
                        }
                        else if (hasBackUpAuth)
                        {
                            // With no positive current version id, only holders of the permission
                            // bit get a version: file2 if it loaded, else file1. Otherwise
                            // _fileVer stays null.
                            if (file2 != null)
                            {
                                _fileVer = file2;
                            }
                            else
                            {
                                _fileVer = file1;
                            }
                        }
                    }
                }
                return _fileVer;
            }
        }

        private IEDoc2FileVer _fileVer;

        /// <summary>
        /// 当前文件的Core层文件对象
        /// </summary>
        public IEDoc2File EDoc2File
        {
            // Null is returned both when the token is null and when computing it throws, for
            // example a failed decryption. Callers therefore see a missing token and a bad token
            // the same way.
            get
            {
                try
                {
                    if (Token == null)
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                if (_edoc2File == null)
                {
                    // The version id is preferred over the file id, and the loaded object is
                    // cached. A null result is not cached, so later reads try the API again.
                    if (FileVerId > 0)
                    {
                        _edoc2File = RegionApi.GetDoc2File(Token, 0, FileVerId);
                    }
                    else if (FileId > 0)
                    {
                        _edoc2File = RegionApi.GetDoc2File(Token, FileId, 0);
                    }
                }
                return _edoc2File;
            }
            private set
            {
                _edoc2File = value;
            }
        }

        private IEDoc2File _edoc2File;
        /// <summary>
        /// 文件操作动态token加密信息包括:fileId,fileVerId,token,atFileVerId,[roleId,identityId](大机关共享消息附件权限)
        /// </summary>
        public string ParaX
        {
            // Expected layout: fileId,fileVerId,token[,atFileVerId][,roleId,identityId]. Each id
            // part may be plain or DES-encrypted.
            get; set;
        }

        public string Format { get; set; }

        /// <summary>
        /// 获取当前的请求，是否有需要判断的权限，如消息附件需要验证下载权限时
        /// </summary>
        /// <returns></returns>
        public int GetRequiredPermission()
        {
            // 需要验证附件有无下载权限,有则可以预览到最高密级的附件
            int binderId = 0, identityId = 0;
            var paraX = ParaX;
            if (!string.IsNullOrEmpty(paraX))
            {
                string[] paraX_Arr = paraX.Split(',');
                // The last two parts count as binder and identity ids only when there are at least
                // five parts. For "1,2,0,3,7,9", binderId is 7 and identityId is 9.
                if (paraX_Arr.Length >= 5)
                {
                    int.TryParse(paraX_Arr[paraX_Arr.Length - 2], out binderId);
                    int.TryParse(paraX_Arr[paraX_Arr.Length - 1], out identityId);
                }
            }
            // The 0 result is reached only when a positive binder id is present, the token
            // resolves to a user, and the API check passes for that user's identity, this file and
            // the identity id from ParaX. Every other path returns 8.
            if (binderId > 0)
            {
                // 消息附件的权限还要特殊修改
                // 获取身份信息
                var user = RegionApi.GetEDoc2UserInfoByToken(Token);
                if (user != null && RegionApi.CheckMsgAttachIsCanPreviewAndDownload(Token, binderId, user.IdentityId, FileId, identityId))
                {
                    return 0;
                }
            }
            return 8;
        }


        /// <summary>
        /// 对流进行过滤操作
        /// </summary>
        /// <param name="stream">要过滤的流对象</param>
        /// <returns>返回过滤后的流</returns>
        public virtual Stream ProcessFilter(Stream stream)
        {
            Stream filterStream = null;
            // A null stream or an empty filter list returns the input as is, without disposing it.
            if (Filters != null && Filters.Count > 0 && stream != null)
            {
                foreach (IfilterStream filter in Filters)
                {
                    // The query dictionary is built once from Request on the first filter and
                    // reused afterwards. A Queries value set beforehand is kept, so Request is not
                    // touched in that case.
                    Dictionary<string,string> paramDic = this.Queries ?? Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString());
                    this.Queries = paramDic;
                    
                    // Each filter sees this handler as its context, so it can read FileId, Token,
                    // Queries and the other resolved properties.
                    filter.FilterContext = this;
                    filterStream = filter.filterStream(stream);
                    // When a filter returns a new stream, the previous one is closed and disposed,
                    // and the new one becomes the input for the next filter. A close failure is
                    // only logged.
                    if (filterStream != null && (!stream.Equals(filterStream)))
                    {
                        try
                        {
                            stream.Close();
                            stream.Dispose();
                        }
                        catch (Exception ex)
                        {
                            WebsiteUtility.Log.Error(ex.Message);
                        }
                        stream = filterStream;
                        filterStream = null;
                    }
                }
            }

            // After a swap filterStream is reset to null. The method therefore returns the newest
            // stream, or the same instance when the last filter passed it through or returned
            // null.
            return filterStream ?? stream;
        }

        /// <summary>
        /// 文件预处理[office等预览pdf],供子类实现
        /// </summary>
        /// <param name="convKey"></param>
        /// <param name="convType"></param>
        /// <returns></returns>
        public virtual ResultStream ProcessFile(string convKey = "", string convType = "")
        {
            // The base implementation does nothing. Subclasses perform the conversion using the
            // optional key and type.
            return null;
        }
    }

    /// <summary>
    /// Metadata for one cached file, stored in the cache manager under the file's name. CacheState
    /// moves from None to Caching to Cached in SaveLocalFile.
    /// </summary>
    [Serializable]
    public class SingleFileInfo
    {
        public long fileSize { get; set; }
        /// <summary>
        /// 文件创建时间
        /// </summary>
        public DateTime createTime { get; set; }
        /// <summary>
        /// 文件最后访问时间
        /// </summary>
        public DateTime lastAccessTime { get; set; }
        //转换中,转换完成,默认下载
        public CacheStatus CacheState { get; set; }
        public string fileName { get; set; }
        public string filePath { get; set; }
    }

    /// <summary>
    /// Only the static PdfLocalCacheInstance can be created, because the constructor is private.
    /// Files live under LocalPath/external/localcache, and their state is tracked in
    /// fileCacheInfoCacheManager with a sliding 60-minute expiration.
    /// </summary>
    public class FileLocalCache
    {
        #region FileLocalCache

        private static bool isStart;

        /// <summary>
        /// 缓存空间大小，本地缓存文件夹磁盘限制在5G左右
        /// </summary>
        private readonly long MaxCacheSize = 5368709120L;

        private readonly EDoc2CacheManager fileCacheInfoCacheManager;

        /// <summary>
        /// On construction the cache folder is deleted wholesale, so files left from a previous
        /// process start are discarded. Then the size-watching thread is started. Any failure here
        /// is logged and leaves the instance usable.
        /// </summary>
        private FileLocalCache()
        {
            LocalPath = WebsiteUtility.WebRootPath;
            try
            {
                if (fileCacheInfoCacheManager == null)
                {
                    fileCacheInfoCacheManager = new EDoc2CacheManager("fileCacheInfoCacheManager");
                }
                //先清空
                if (Directory.Exists(subLocalPath))
                {
                    Directory.Delete(subLocalPath, true);
                }
                Thread th = new Thread(clearCache);
                th.Start();
            }
            catch (Exception ex)
            {
                WriteLog(ex);
            }
        }


        private string LocalPath { get; } 
        /// <summary>
        /// Created during static initialization, so the first access to any static member of
        /// FileLocalCache runs the constructor and starts the cleanup thread.
        /// </summary>
        public static FileLocalCache PdfLocalCacheInstance = new FileLocalCache();

        /// <summary>
        /// 线程是否启动
        /// </summary>
        public static bool IsStart
        {
            // Reads and writes go through the static lockobj.
            get
            {
                lock (lockobj)
                {
                    return isStart;
                }
            }
            set
            {
                lock (lockobj)
                {
                    isStart = value;
                }
            }
        }

        /// <summary>
        /// The folder size measured on the most recent cleanup pass.
        /// </summary>
        private long totalUseSpace;

        /// <summary>
        /// 每次清理间隔时间
        /// </summary>
        private readonly int clearCacheTime = 600000; // 10分钟，10*60*1000

        /// <summary>
        /// 缓存时间,默认缓存60分钟
        /// </summary>
        private readonly int earlyminutes = 60; 

        /// <summary>
        /// Public lock object exposed to callers. The methods of this class lock on lockobj or on a
        /// SingleFileInfo instead.
        /// </summary>
        public object lockFileObj = new object();
        /// <summary>
        /// Every cache path is built from this root, for example &lt;web
        /// root&gt;/external/localcache.
        /// </summary>
        private string subLocalPath
        {
            get
            {
                return Path.Combine(LocalPath, "external", "localcache");
            }
        }





        /// <summary>
        /// Runs on the thread started by the constructor. DeleteExpireFiles loops forever, so the
        /// catch is reached only if that loop throws outside its own handlers.
        /// </summary>
        private void clearCache()
        {
            try
            {
                //删除过期的文件
                DeleteExpireFiles(subLocalPath);
            }
            catch (Exception ex)
            {
                LogManager.Error("", ex.Message);
            }
        }

        /// <summary>
        /// Spreads files over nested folders named by the hex digits of the version id. For fileId
        /// 5, fileVerId 300 and extFileName "thumb", the path is localcache/1/2/c/5_300_thumb.pdf
        /// with extName ".pdf".
        /// </summary>
        public string LocalCacheFullPath(int fileId, int fileVerId, string extName, string extFileName = "")
        {
            var iArr = fileVerId.ToString("x").ToCharArray();
            var strArr = new string[iArr.Length];
            for (var i = 0; i < iArr.Length; i++)
            {
                strArr[i] = iArr[i].ToString();
            }
            var hashPath = string.Join(Path.DirectorySeparatorChar, strArr);
            // The file name part must match the cache key built in SaveLocalFile and
            // GetStreamLocalCache, or lookups will miss.
            return Path.Combine(subLocalPath, hashPath, string.Format("{0}_{1}{2}{3}", fileId, fileVerId, string.IsNullOrEmpty(extFileName) ? "" : "_" + extFileName, extName));
        }

        /// <summary>
        /// 计算文件夹容量大小
        /// </summary>
        /// <param name="srcPath"></param>
        /// <returns></returns>
        private static long CalFileSize(string srcPath)
        {
            long size = 0;
            // A missing or empty path counts as size 0. Otherwise the sizes of all files in the
            // subtree are summed recursively.
            if (string.IsNullOrEmpty(srcPath) || !Directory.Exists(srcPath))
            {
                return 0;
            }
            DirectoryInfo dir = new DirectoryInfo(srcPath);
            foreach (FileInfo f in dir.GetFiles())
            {
                size += f.Length;
            }
            foreach (DirectoryInfo f in dir.GetDirectories())
            {
                size += CalFileSize(f.FullName);
            }
            return size;
        }

        /// <summary>
        /// 获取文件夹容量大小
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static  long GetDirectoryLength(string dirPath)
        {
            //判断给定的路径是否存在,如果不存在则退出
            if (!Directory.Exists(dirPath))
                return 0;
            // Same recursive total as CalFileSize. A missing directory returns 0.
            long len = 0;
            //定义一个DirectoryInfo对象
            DirectoryInfo di = new DirectoryInfo(dirPath);
            //通过GetFiles方法,获取di目录中的所有文件的大小
            foreach (FileInfo fi in di.GetFiles())
            {
                len += fi.Length;
            }
            //获取di中所有的文件夹,并存到一个新的对象数组中,以进行递归
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {

                for (int i = 0; i < dis.Length; i++)
                {
                    len += GetDirectoryLength(dis[i].FullName);
                }

            }
            return len;
        }
        /// <summary>
        /// Walks the tree and deletes only files created more than earlyminutes (60) ago, oldest
        /// first. Folders are never removed, and a failed delete is logged and skipped.
        /// </summary>
        public static void DeleteAllFiles(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return;

            DirectoryInfo dir = new DirectoryInfo(dirPath);
            foreach (FileInfo f in dir.GetFiles().OrderBy(s => s.CreationTime))
            {
                if (f.Exists)
                {
                    //删除早于缓存时间的缓存文件
                    if (f.CreationTime < DateTime.Now.AddMinutes(-PdfLocalCacheInstance.earlyminutes))
                    {
                        try
                        {
                            f.Delete();
                        }
                        catch (Exception ex)
                        {
                            WriteLog(ex);
                        }
                    }
                }

            }
            DirectoryInfo[] dis = dir.GetDirectories();
            if (dis.Length > 0)
            {
                for (int i = 0; i < dis.Length; i++)
                {
                    DeleteAllFiles(dis[i].FullName);
                }
            }
        }

        /// <summary>
        /// Exceptions are logged at info level with their stack trace.
        /// </summary>
        private static void WriteLog(Exception ex)
        {
            WriteLog(ex.Message + Environment.NewLine + ex.StackTrace);
        }

        private static void WriteLog(string message)
        {
            LogManager.Info(message);
        }

        #endregion
        #region 文件转换

        /// <summary>
        /// 定期检查缓存大小，超过上限时清空缓存
        /// </summary>
        /// <param name="dirPath"></param>
        public  void DeleteExpireFiles(string dirPath)
        {
            // The root folder is created up front, so the size check always has a folder to
            // measure.
            if (!Directory.Exists(PdfLocalCacheInstance.subLocalPath))
            {
                Directory.CreateDirectory(PdfLocalCacheInstance.subLocalPath);
            }
            // This loop never exits. It is the body of the dedicated thread and keeps going after
            // any error inside it.
            while (true)
            {
                try
                {
                    // Waits 900,000 ms, which is 15 minutes, before each size check.
                    Thread.Sleep(900000);
                    totalUseSpace = CalFileSize(PdfLocalCacheInstance.subLocalPath);
                    // Above 5 × 1024³ bytes, all metadata is cleared first, so readers stop
                    // finding entries. Then every first-level hex folder is deleted, which removes
                    // all cached files, not only old ones.
                    if (totalUseSpace > MaxCacheSize)
                    {
                        //清空缓存信息
                        fileCacheInfoCacheManager.Clear();
                        DirectoryInfo dir = new DirectoryInfo(PdfLocalCacheInstance.subLocalPath);
                        foreach (DirectoryInfo diritem in dir.GetDirectories())
                        {
                            try
                            {
                                // A folder that cannot be deleted, for example one still open for
                                // reading, is logged and left for the next pass.
                                Directory.Delete(diritem.FullName, true);
                            }
                            catch (Exception ex)
                            {
                                LogManager.Error("删除缓存文件出错", ex?.ToString() ?? "");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("删除缓存文件出错", ex?.ToString() ?? "");
                }
            }
        }

        /// <summary>
        /// 规范化文件路径
        /// </summary>
        /// <param name="originalPath"></param>
        /// <returns></returns>
        public static string ParsePath(string originalPath)
        {
            if (string.IsNullOrEmpty(originalPath))
                return "";
            // Normalises to Windows separators and strips the characters ^*|?<>". For example,
            // "C:/a//b/" becomes "C:\a\\b\" at this point.
            originalPath = originalPath.Replace("/", "\\");
            originalPath = string.Join("", originalPath.Split(new[] { '^', '*', '|', '?', '<', '>', '"' }));
            //消除网络路径多余 slash
            originalPath = originalPath.Replace("\\\\\\", "\\\\");
            originalPath = originalPath.Replace("\\\\\\", "\\\\");
            string relPath = "";
            string labeledPath = "";
            // A drive prefix ("C:") or a UNC prefix ("\\") is split off so that the later ':'
            // removal and the backslash collapsing do not damage it.
            bool hasLabel = (originalPath.Length > 1 && originalPath[1] == ':') || originalPath.StartsWith("\\\\");
            if (hasLabel)
            {
                labeledPath = originalPath.Substring(0, 2);
                relPath = originalPath.Remove(0, 2);
            }
            else
            {
                relPath = originalPath;
            }

            // Remaining colons are removed, double backslashes are collapsed twice, and one
            // trailing backslash is dropped. Continuing the example, "\a\\b\" becomes "\a\b", and
            // the method returns "C:\a\b".
            relPath = relPath.Replace(":", "");
            relPath = relPath.Replace("\\\\", "\\");
            relPath = relPath.Replace("\\\\", "\\");
            if (relPath.EndsWith("\\"))
            {
                relPath = relPath.Remove(relPath.Length - 1, 1);
            }


            if (hasLabel)
            {
                return labeledPath + relPath;
            }
            return relPath;
        }

        /// <summary>
        /// 保存临时文件
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="fileVerId">文件版本Id</param>
        /// <param name="stream">要保存的文件流</param>
        /// <param name="extFileName">附加文件名</param>
        /// <param name="extName">扩展名</param>
        /// <returns>保存文件的路径</returns>
        public string SaveLocalFile(int fileId, int fileVerId, Stream stream, string extFileName = "", string extName = ".pdf")
        {
            // A null stream is logged and gives an empty path, so callers must check for
            // string.Empty.
            if (stream == null)
            {
                LogManager.Info("stream == null");
                return string.Empty;
            }
            string localPath = LocalCacheFullPath(fileId, fileVerId, extName, extFileName);
            // Cache key identical to the file name part of localPath, for example
            // "5_300_thumb.pdf".
            var fileName = string.Format("{0}_{1}{2}{3}", fileId, fileVerId, string.IsNullOrEmpty(extFileName) ? "" : "_" + extFileName, extName);
            var singleFileInfo = (SingleFileInfo)fileCacheInfoCacheManager[fileName];
            // The first request for a key creates a None entry with a 60-minute expiration. Later
            // requests reuse whatever the cache manager returns.
            if (singleFileInfo == null)
            {
                singleFileInfo = new SingleFileInfo()
                {
                    fileName = fileName,
                    filePath = localPath,
                    createTime = DateTime.Now,
                    lastAccessTime = DateTime.Now,
                    CacheState = CacheStatus.None
                };
                fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                   new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
            }
            // localPath is a file path, so the directory test is normally false and the parent
            // folder is created. CreateDirectory does nothing if the folder already exists.
            if (!Directory.Exists(localPath))
                {
                    var directoryPathName = Path.GetDirectoryName(localPath);
                    if (directoryPathName !=null)
                    { 
                        Directory.CreateDirectory(directoryPathName);
                    }
                }
            // Any state other than None means another call has already started or finished
            // caching. The path is returned without writing, and the file may still be incomplete.
            if (singleFileInfo.CacheState != CacheStatus.None)
            {
                return localPath;
            }
            lock (singleFileInfo)
            {
                // Marking Caching and re-adding the entry lets GetStreamLocalCache refuse to serve
                // a half-written file, and lets it detect a save that stalls for more than 5
                // minutes.
                singleFileInfo.CacheState = CacheStatus.Caching;
                singleFileInfo.lastAccessTime = DateTime.Now;
                fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
                #region 保存文件流
                int length = 0;
               

            // An existing file is kept as is. Only the metadata is updated to Cached.
            if (!File.Exists(localPath))
                {
                    // The copy starts from position 0 regardless of where the caller left the
                    // stream, and the stream is rewound afterwards so the caller can read it
                    // again.
                    stream.Position = 0;
                    // The buffer size depends on the stream length: 10 KB, 100 KB or 1,024,000
                    // bytes.
                    int bufferSize = GetbufferSizeLength(stream.Length);
                    using (var fs = new FileStream(localPath, FileMode.Create))
                    {
                        //创建下载文件
                        var buffer = new byte[bufferSize];
                        while ((length = stream.Read(buffer, 0, bufferSize)) > 0)
                        {
                            fs.Write(buffer, 0, length);
                        }
                    }
                    stream.Position = 0;
                }
                #endregion
                // Only after the file is fully written is the entry marked Cached, which makes it
                // readable through GetStreamLocalCache.
                singleFileInfo.CacheState = CacheStatus.Cached;
                singleFileInfo.lastAccessTime = DateTime.Now;
                fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
            }
                return localPath;
        }

        

        /// <summary>
        /// Thresholds are 5 × 1,024,000 = 5,120,000 bytes and 500 × 1024 = 512,000 bytes. For
        /// example, a 2,000,000-byte stream gets a 100 × 1024-byte buffer, and a 300,000-byte
        /// stream gets 10 × 1024.
        /// </summary>
        private int GetbufferSizeLength(long fileLength)
        {
            //大于5000K用1000K的buffer，大于500K用100K的buffer，否则用10K的buffer
            if (fileLength > 5*1024000)
            {
                return 1024000;
            }
            else if (fileLength > 500*1024)
            {
                return 100 * 1024;
            }
            else
            {
                return 10 * 1024;
            }
        }
        /// <summary>
        /// 保存临时文件
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="fileVerId">文件版本Id</param>
        /// <param name="stream">要保存的文件流</param>
        /// <param name="extName">扩展名</param>
        /// <returns>保存文件的路径</returns>
        public string SaveLocalFile(Stream stream, int fileId, int fileVerId, string extName = ".pdf", string convKey = "")
        {
            // Same flow as the other overload, but with no extFileName, so the key and the path
            // are "fileId_fileVerId" plus the extension. There is no null check, so a null stream
            // throws at stream.Length.
            string localPath = LocalCacheFullPath(fileId, fileVerId, extName);
            string fileName = $"{fileId}_{fileVerId}{extName}";
            if (!Directory.Exists(localPath))
            {
                var directoryPathName = Path.GetDirectoryName(localPath);
                if (directoryPathName != null)
                {
                    Directory.CreateDirectory(directoryPathName);
                }
            }
            var singleFileInfo = (SingleFileInfo)fileCacheInfoCacheManager[fileName];
            if (singleFileInfo == null)
            {
                singleFileInfo = new SingleFileInfo()
                {
                    fileName = fileName,
                    filePath = localPath,
                    createTime = DateTime.Now,
                    lastAccessTime = DateTime.Now,
                    CacheState = CacheStatus.None
                };
                fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                   new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
            }
            // As in the other overload, a non-None state returns the path immediately without
            // writing.
            if (singleFileInfo.CacheState != CacheStatus.None)
            {
                return localPath;
            }
            lock (singleFileInfo)
            {
                singleFileInfo.CacheState = CacheStatus.Caching;
                singleFileInfo.lastAccessTime = DateTime.Now;
                fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
                #region 保存文件流
                int length = GetbufferSizeLength(stream.Length);

                // The length assigned just above is overwritten by the copy loop. The file is
                // written only if it does not already exist.
                if (!File.Exists(localPath))
                {
                    stream.Position = 0;
                    int bufferSize = GetbufferSizeLength(stream.Length);
                    using (var fs = new FileStream(localPath, FileMode.Create))
                    {
                        //创建下载文件
                        var buffer = new byte[bufferSize];
                        while ((length = stream.Read(buffer, 0, bufferSize)) > 0)
                        {
                            fs.Write(buffer, 0, length);
                        }
                    }
                    stream.Position = 0;
                }
                #endregion
                singleFileInfo.CacheState = CacheStatus.Cached;
                singleFileInfo.lastAccessTime = DateTime.Now;
                fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
                return localPath;
            }
        }

        /// <summary>
        /// Copies the whole stream from the start into a new MemoryStream, rewound to 0, that the
        /// caller owns. The source stream must be seekable.
        /// </summary>
        public Stream WriteStream(Stream stream)
        {
            stream.Position = 0;
            int bufferSize = GetbufferSizeLength(stream.Length);

            var retainStream = new MemoryStream();
            // StreamToBytes seeks the source back to 0 when it finishes, so the copy loop below
            // still starts at the beginning.
            StreamToBytes(stream);
            int length = 0;
            //创建下载文件
            var buffer = new byte[bufferSize];
            while ((length = stream.Read(buffer, 0, bufferSize)) > 0)
            {
                retainStream.Write(buffer, 0, length);
            }

            retainStream.Position = 0;

            return retainStream;
        }

        /// <summary>
        /// Allocates the full stream length at once and returns the stream positioned at the start.
        /// </summary>
        public byte[] StreamToBytes(Stream stream)
        {
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);//设置当前流的位置到流的起始
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }
        /// <summary>
        /// Returns an open file stream only for entries marked Cached whose file exists. Every
        /// other case returns null, and stale or orphaned data is cleaned up along the way.
        /// </summary>
        public Stream GetStreamLocalCache(int fileId, int fileVerId, string extName = ".pdf", string extFileName = "")
        {
            var fileName = string.Format("{0}_{1}{2}{3}", fileId, fileVerId, string.IsNullOrEmpty(extFileName) ? "" : "_" + extFileName, extName);
            string filePath = LocalCacheFullPath(fileId, fileVerId, extName, extFileName);
            // A missing file invalidates its metadata, so the next SaveLocalFile starts again from
            // None.
            if (!File.Exists(filePath))
            {
                if (fileCacheInfoCacheManager.ContainsKey(fileName))
                {
                    fileCacheInfoCacheManager.Remove(fileName);
                }
                return null;
            }
            SingleFileInfo singleFileInfo = null;
            singleFileInfo = (SingleFileInfo)fileCacheInfoCacheManager[fileName];
            // A file with no metadata, for example after the cleanup thread cleared the cache
            // manager, is deleted instead of served.
            if (singleFileInfo == null)
            {
                DeleteCacheFile(filePath);
                return null;
            }
            // None means an entry was created but writing has not started.
            if (singleFileInfo.CacheState == CacheStatus.None)
            {
                return null;
            }
            //如果缓存的时间过长5分钟，则删除
            if (singleFileInfo.CacheState == CacheStatus.Caching)
            {
                // A save still marked Caching more than 5 minutes after its last touch is treated
                // as abandoned. Its entry and partial file are removed so a later save can retry.
                if (singleFileInfo.lastAccessTime.AddMinutes(5) < DateTime.Now)
                {
                    fileCacheInfoCacheManager.Remove(fileName);
                    DeleteCacheFile(filePath);
                }
                return null;
            }
            // Delegates to the overload that refreshes the 60-minute expiration and opens the
            // file.
            return GetStreamLocalCache(filePath, fileName);
        }


        /// <summary>
        /// The existence check is repeated under the static lock, so two callers deleting the same
        /// path do not both attempt the delete.
        /// </summary>
        private void DeleteCacheFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                lock (lockobj)
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
        }

        /// <summary>
        /// Static lock shared by IsStart and DeleteCacheFile across the whole process.
        /// </summary>
        private static readonly object lockobj = new object();
        /// <summary>
        /// 获取本地文件流
        /// </summary>
        /// <param name="filePath">缓存文件路径</param>
        /// <param name="fileName">缓存键</param>
        public Stream GetStreamLocalCache(string filePath, string fileName)
        {
            SingleFileInfo singleFileInfo = null;
            // This overload does not check CacheState. It serves any existing file, so callers
            // should go through the id-based overload when they need the state checks.
            if (File.Exists(filePath))
            {
                singleFileInfo = (SingleFileInfo)fileCacheInfoCacheManager[fileName];
                if (singleFileInfo != null)
                {
                    // Each read refreshes lastAccessTime and re-adds the entry, restarting its
                    // 60-minute expiration.
                    singleFileInfo.lastAccessTime = DateTime.Now;
                    fileCacheInfoCacheManager.Add(fileName, singleFileInfo,
                        new Common.Cache.CacheDependency.ExpirationCacheDependency(TimeSpan.FromMinutes(earlyminutes)));
                }
                // The caller owns the returned read-only FileStream and must dispose it. An open
                // handle can make the cleanup thread's folder delete fail for that pass.
                return System.IO.File.OpenRead(filePath);
            }
            else
            {
                // Reached only when the file is missing. The message mentions singleFileInfo, but
                // the condition is the file's absence.
                WriteLog("GetStreamLocalCache singleFileInfo is null cacheFilePath = " + filePath);
                return null;
            }
        }

        #endregion
    }

   
}
