/*
 * Builds the links and encrypted access token that open Office files in an online Office (WOPI)
 * server, and answers that server's later calls for file content, hash and locks. GetOOSExtData
 * resolves the region and file, gets permissions from the inherited CalcFilePermInfo, and passes
 * them to CreateOOSPreviewData, which packs an OnlineOOSExtendInfo into the access_token of each
 * viewer or editor URL. On a callback, GetOOSExtendByEncryptData turns that token back into the
 * object, and GetFileStreamByOOSParams and GetFileSHA256 read content from it. ProcessLock keeps
 * one lock per id in a shared cache and serialises on that cache; a matching UNLOCK saves the
 * temporary file as a version and resets the file state.
 */
namespace MelvoZa.Website.Core.OnlineEditing
{
    using MelvoZa.Website.Core.OnlineEditing.Models;
    using MelvoZa.Website.Core.Model;
    using MelvoZa.FileAgent;
    using MelvoZa.FDFS;
    using System;
    using System.IO;
    using System.Text;
    using System.Security.Cryptography;
    using System.Runtime.Serialization;
    using Microsoft.AspNetCore.Http;
    using System.Linq;
    using System.Web;
    using System.Collections.Concurrent;
    using Newtonsoft.Json;
    using MelvoZa.Api.Region;
    using MelvoZa.Common.Cache;
    using MelvoZa.Common.Cache.CacheDependency;
    using MelvoZa.Document;
    using MelvoZa.Dto.Common;
    using MelvoZa.Dto.Org;
    using MelvoZa.Package.Log;
    using MelvoZa.Conversion;
    using MelvoZa.ICore;
    using MelvoZa.Region;
    using MelvoZa.RuleStorageService;

    /// <summary>
    /// OOS预览管理
    /// </summary>
    public class OOSManager : OnlineManager
    {
        #region 单例模式
        /// lock对象，静态的进程资源
        private static object lockObj = new object();
        private static OOSManager _instance;

        public static OOSManager Instance
        {
            get {
                // The first null check skips locking once the instance exists; the second, taken
                // inside the lock, stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new OOSManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Cache of LockInfo values keyed by the id given to ProcessLock. The same object is the
        /// monitor ProcessLock locks on, so each lock check and update is serialised within this
        /// process.
        /// </summary>
        private EDoc2CacheManager LockStorageCache = new EDoc2CacheManager("LockStorage", false);
        /// <summary>
        /// The constructor is private, so instances come only through Instance. It sets the
        /// inherited PreviewType.
        /// </summary>
        private OOSManager()
        {
            PreviewType = "OWAConverter";
        }
        #endregion

        /// <summary>
        /// 获取预览API的扩展数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="strExtData"></param>
        /// <returns></returns>
        public int GetOOSExtData(string token, int regionId, string absoluteUrl, int storageId, int fileId,
            int previewFileVerId, string shareCode, string publishCode, ConverterItem currentPreviewConverter,
            bool isEncrypt, out bool canEdit, out string strExtData)
        {
            // Returns a ResultCode as an int. Both out values are set first so every early return
            // leaves them defined. An exception after the permission step can leave canEdit
            // already set.
            int nResult = (int)ResultCode.Unknown;
            strExtData = "";
            canEdit = false;
            try
            {
                // If no region is found, the method returns Unknown and strExtData stays empty.
                OnlineRegionInfo regionInfo = GetRegionInfo(regionId, absoluteUrl, storageId);
                if (regionInfo == null)
                {
                    LogManager.Info(string.Format("GetRegionInfo() 获取区域信息失败,RegionId:{0}", regionId));
                    return (int)ResultCode.Unknown;
                }

                IEDoc2File fileInfo;
                // A failed lookup or a null file both give Unknown, so later steps can rely on
                // fileInfo.
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out fileInfo);
                if (nResult != (int)ResultCode.Success || fileInfo == null)
                {
                    LogManager.Info(string.Format("GetFileById() 获取文件信息失败,fileId:{0}", fileId));
                    return (int)ResultCode.Unknown;
                }

                // verId holds a VerTypes flag, not a version id. It is CurVer when the requested
                // version is the file's last version and HistoryVer otherwise. For example,
                // previewFileVerId 42 with FileLastVerId 42 gives CurVer, while 41 gives
                // HistoryVer. The flag is passed on as isHistoryVer.
                int verId = (previewFileVerId == fileInfo.FileLastVerId) ? (int)VerTypes.CurVer : (int)VerTypes.HistoryVer;

                bool canPreview, canPrint, canDownload;
                string notEditMsg;
                // Both editing switches come from the chosen converter. The computed flags and
                // notEditMsg feed straight into the preview data, so canEdit here is the value
                // before the encryption rule in CreateOOSPreviewData is applied.
                CalcFilePermInfo(token, fileInfo, shareCode, publishCode, currentPreviewConverter.OnlineEditing, currentPreviewConverter.CollaborativeEditing, verId,
                    out canPreview, out canEdit, out canPrint, out canDownload, out notEditMsg);

                // The converter Id serves as the configId used to look up the online-editing
                // server address.
                strExtData = CreateOOSPreviewData(token, absoluteUrl, regionInfo, currentPreviewConverter.Id, fileInfo,
                    previewFileVerId, shareCode, publishCode, canPreview, canEdit, canPrint, canDownload, verId, notEditMsg, isEncrypt);

                nResult = (int)ResultCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception, including a null converter, maps to Unknown. If
                // CreateOOSPreviewData throws, strExtData keeps its empty value.
                nResult = (int)ResultCode.Unknown;
                LogManager.Error("GetOOSExtData", ex.Message + "\n" + ex.StackTrace);
            }

            return nResult;
        }

        /// <summary>
        /// 创建预览的扩展信息
        /// </summary>
        /// <param name="regionInfo"></param>
        /// <param name="fileInfo"></param>
        /// <param name="fileVerId"></param>
        /// <param name="isHistoryVer"></param>
        /// <param name="shareCode"></param>
        /// <param name="publishCode"></param>
        /// <param name="canPreview"></param>
        /// <param name="canEdit"></param>
        /// <param name="canPrint"></param>
        /// <returns></returns>
        protected OnlineOOSExtendInfo CreateOOSExtendInfo(string token, OnlineRegionInfo regionInfo, IEDoc2File fileInfo, int fileVerId, int isHistoryVer, string shareCode, string publishCode, bool canPreview, bool canEdit, bool canPrint)
        {
            // Returns null on a missing file instead of throwing.
            if (fileInfo == null)
            {
                LogManager.Info(string.Format("CreateOOSExtendInfo() 文件信息对象为空"));
                return null;
            }

            // With no publish code, the logged-in user is used. A publish-link visitor instead
            // gets a throwaway account built from a new GUID, with the client host address as the
            // name. IdentityId then keeps whatever a new UserInfo holds.
            UserInfo userInfo = null;
            if (string.IsNullOrEmpty(publishCode))
            {
                userInfo = WebsiteUtility.CurrentUserInfo;
            }
            else
            {
                userInfo = new UserInfo()
                {
                    Account = Guid.NewGuid().ToString("N"),
                    Name = WebsiteUtility.UserHostAddress
                };
            }
            // The region enums are stored as ints in the token; GetFileStreamByOOSParams casts
            // them back. IsHistoryVer is true for any isHistoryVer above zero.
            OnlineOOSExtendInfo permExtendInfo = new OnlineOOSExtendInfo()
            {
                //令牌
                Token = token,
                //区域Id
                RegionId = regionInfo.RegionId,
                //存储库Id
                StorageId = regionInfo.StorageId,
                //区域类型
                RegionType = (int)regionInfo.RegionType,
                //区域url
                RegionUrl = regionInfo.RegionUrl,
                //存储类型
                StoragePlatform = (int)regionInfo.StoragePlatform,
                //当前用户账号
                UserAccount = userInfo.Account,
                //当前用户姓名
                UserName = userInfo.Name,
                //当前用户标识Id
                UserId = userInfo.IdentityId,
                //文件标识Id
                FileId = fileInfo.FileId,
                //版本标识Id
                CurrentFileVerId = fileVerId,
                //文件状态
                FileState = fileInfo.FileState,
                //是否历史版本
                IsHistoryVer = isHistoryVer > 0 ? true : false,
                //分享链接的访问码
                ShareCode = shareCode,
                //发布链接的访问码
                PublishCode = publishCode,
                //是否可以预览
                CanPreview = canPreview,
                //是否可以编辑
                CanEdit = canEdit,
                //是否可以打印
                CanPrint = canPrint
            };
            return permExtendInfo;
        }

        /// <summary>
        /// 解析并且获取文件预览的扩展数据模型
        /// </summary>
        /// <param name="dataParams"></param>
        /// <returns></returns>
        public OnlineOOSExtendInfo GetOOSExtendByEncryptData(string dataParams)
        {
            // An empty or null token is rejected before any decoding, and the result is null.
            if (string.IsNullOrEmpty(dataParams))
            {
                LogManager.Error("GetPermExtendByEncryptData()", "参数为空");
                return null;
            }
            OnlineOOSExtendInfo oosExtendInfo = null;
            try
            {
                // Decoding runs in the reverse order of the encoding in CreateOOSPreviewData:
                // URL-decode, Base64-decode read as the default encoding, decrypt with the preview
                // key, then deserialize the JSON.
                dataParams = System.Web.HttpUtility.UrlDecode(dataParams);
                dataParams = System.Text.Encoding.Default.GetString(System.Convert.FromBase64String(dataParams));
                oosExtendInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<OnlineOOSExtendInfo>(
                    ConvertUtils.DecryptDES(dataParams, EDoc2ApiConst.PreviewEncryptKey));
                if (oosExtendInfo == null)
                {
                    LogManager.Error("GetOOSExtendByEncryptData()", "OnlineOOSExtendInfo is null");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A malformed token, such as bad Base64, a failed decryption or broken JSON, is
                // logged, and null is returned because oosExtendInfo was never assigned.
                LogManager.Error("GetOOSExtendByEncryptData()", ex.Message);
            }
            return oosExtendInfo;
        }

        /// <summary>
        /// 获取流
        /// </summary>
        /// <param name="oosExtendInfo"></param>
        /// <returns></returns>
        public Stream GetFileStreamByOOSParams(OnlineOOSExtendInfo oosExtendInfo)
        {
            if (oosExtendInfo == null)
            {
                return null;
            }

            Stream stream = null;
            try
            {
                // The content read is the version named in the token, not necessarily the file's
                // last version.
                int verId = oosExtendInfo.CurrentFileVerId;
                // When decryption is enabled and this version is stored encrypted, the inherited
                // GetDecryptFile supplies plain content instead of the raw stored bytes.
                if (RegionApi.IsEnableDecryption()
                    && RegionApi.VerifyFileEncrypted(verId, oosExtendInfo.FileId, ""))
                {
                    return this.GetDecryptFile(verId, "");
                }
                else
                {
                    IFileAgent fileAgent = RegionApi.CreateFileAgent();
                    // Rebuilds the storage routing from the ints flattened into the token, so the
                    // read goes to the region and storage recorded when the token was made.
                    RuleStorageResult ruleResult = new RuleStorageResult()
                    {
                        RegionId = oosExtendInfo.RegionId,
                        RegionType = (RegionTypes)(ushort)oosExtendInfo.RegionType,
                        RegionUrl = oosExtendInfo.RegionUrl,
                        StorageId = oosExtendInfo.StorageId,
                        StoragePlatform = (StoragePlatform)oosExtendInfo.StoragePlatform
                    };
                    // The read goes through the local storage type. .Result blocks until the async
                    // open finishes, and a fault inside it surfaces as an exception caught below.
                    FAInput input = new FAInput(verId, FileStorageType.Local, ruleResult, "");
                    stream = fileAgent.OpenReadAsync(input).Result;
                }
            }
            catch (Exception ex)
            {
                // On any failure the method returns null, which GetFileSHA256 turns into an empty
                // hash.
                LogManager.Error("", ex.Message);
            }
            return stream;
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="oosExtendInfo"></param>
        /// <returns></returns>
        public string GetFileSHA256(OnlineOOSExtendInfo oosExtendInfo)
        {
            string hash = "";
            Stream stream = null;
            MemoryStream ms = null;
            try
            {
                // A missing token or unreadable content gives an empty string, not an exception.
                stream = GetFileStreamByOOSParams(oosExtendInfo);
                if (stream == null)
                {
                    return "";
                }

                // Seek and Length need a seekable stream. If the stream cannot seek, the resulting
                // exception is logged and the hash stays empty.
                stream.Seek(0, SeekOrigin.Begin);
                long count = stream.Length;//读取流数据的计数
                ms = new MemoryStream();

                //10Mb 10485760
                while (stream.Position < count)
                {
                    // Copies in chunks of at most 10 MiB, and the last chunk takes the remainder.
                    // For example, a 25 MiB file reads 10, 10 and then 5 MiB.
                    int bufferLenght = (int)Math.Min((count - stream.Position), 10 * 1024 * 1024);
                    var buffer = new byte[bufferLenght];
                    var length = stream.Read(buffer, 0, bufferLenght);
                    // A read of zero bytes ends the loop, so a stream shorter than its reported
                    // Length cannot loop forever.
                    if (length <= 0)
                    {
                        break;
                    }
                    ms.Write(buffer, 0, length);
                }

                // Rewinds the copy so the hash covers all of it from the start. The SHA-256 digest
                // is returned Base64-encoded.
                ms.Seek(0, SeekOrigin.Begin);
                hash = Convert.ToBase64String(System.Security.Cryptography.SHA256.Create().ComputeHash(ms));
            }
            catch (Exception ex)
            {
                LogManager.Error("", ex.Message);
            }
            finally
            {
                // The finally block closes both streams whether hashing succeeded or failed.
                if (stream != null)
                {
                    stream.Flush();
                    stream.Close();
                    stream = null;
                }
                if (ms != null)
                {
                    ms.Flush();
                    ms.Close();
                    ms = null;
                }
            }
            return hash;
        }

        /// <summary>
        /// Returns Success when the file may be edited online. Otherwise it returns a denial code
        /// and fills notEditMsg.
        /// </summary>
        public override int CheckModifyPermBySub(string fileExtName, long fileSize, out string notEditMsg)
        {
            int nResult = (int)ResultCode.Success;
            notEditMsg = "";

            // The license check runs before any size parsing. Without the OOS module, editing is
            // refused regardless of extension or size.
            if (!WebsiteUtility.Instance.License.IsModuleEnable("OOS"))
            {
                notEditMsg = "未启用License授权不能在线编辑";
                return (int)ResultCode.NotSupportPreview;
            }

            // Default limits are 20 MiB for Word and Excel and 30 MiB for PowerPoint.
            int wordMaxSize = 20 * 1024 * 1024;
            int excelMaxSize = 20 * 1024 * 1024;
            int pptMaxSize = 30 * 1024 * 1024;

            // ONLINEEDITING_SIZE overrides the limits in MiB. Three or more comma parts set Word,
            // Excel and PowerPoint in that order, so "10,15,40" gives 10, 15 and 40 MiB. A single
            // value, or a list of two, applies its first entry to all three, so "25" and "25,5"
            // both give 25 MiB.
            string oesize = Environment.GetEnvironmentVariable("ONLINEEDITING_SIZE");
            if (!string.IsNullOrEmpty(oesize))
            {
                try
                {
                    if (oesize.IndexOf(',') >= 0)
                    {
                        string[] oesizeArr = oesize.Split(',');
                        // The test is more than two parts; entries after the third are ignored.
                        if (oesizeArr.Length > 2)
                        {
                            wordMaxSize = Convert.ToInt32(oesizeArr[0]) * 1024 * 1024;
                            excelMaxSize = Convert.ToInt32(oesizeArr[1]) * 1024 * 1024;
                            pptMaxSize = Convert.ToInt32(oesizeArr[2]) * 1024 * 1024;
                        }
                        else
                        {
                            int oeSize = Convert.ToInt32(oesizeArr[0]) * 1024 * 1024;
                            pptMaxSize = oeSize;
                            excelMaxSize = oeSize;
                            wordMaxSize = oeSize;
                        }
                    }
                    else
                    {
                        int oeSize = Convert.ToInt32(oesize) * 1024 * 1024;
                        pptMaxSize = oeSize;
                        excelMaxSize = oeSize;
                        wordMaxSize = oeSize;
                    }
                }
                catch
                {
                    // Any entry that does not parse as an integer, including an empty one, resets
                    // all three limits to the defaults and logs the raw value.
                    LogManager.Error("在线编辑大小环境变量格式不正确", "ONLINEEDITING_SIZE:" + oesize);
                    wordMaxSize = 20 * 1024 * 1024;
                    excelMaxSize = 20 * 1024 * 1024;
                    pptMaxSize = 30 * 1024 * 1024;
                }
            }

            // Only .docx, .xlsx and .pptx pass. The match is exact and case-sensitive, so ".DOCX"
            // or ".doc" falls to the default branch.
            switch (fileExtName)
            {
                case ".docx":
                    // A size exactly at the limit is allowed; only a larger size is refused.
                    if (fileSize > wordMaxSize)
                    {
                        nResult = (int)ResultCode.FileToobigDenyEdit;
                    }
                    break;
                case ".xlsx":
                    if (fileSize > excelMaxSize)
                    {
                        nResult = (int)ResultCode.FileToobigDenyEdit;
                    }
                    break;
                case ".pptx":
                    if (fileSize > pptMaxSize)
                    {
                        nResult = (int)ResultCode.FileToobigDenyEdit;
                    }
                    break;
                default:
                    // An unsupported extension gets its own message, and the size message below
                    // leaves it untouched.
                    notEditMsg = "文件后缀不支持在线编辑=" + fileExtName;
                    nResult = (int)ResultCode.FileExtNameDenyEdit;
                    break;
            }
            if (nResult == (int)ResultCode.FileToobigDenyEdit)
            {
                // Reports the size in bytes and in MiB rounded to two places; for example,
                // 22020096 bytes is shown as 22020096B and 21Mb.
                notEditMsg = string.Format("文件大小超出限制不支持在线编辑={0}B，{1}Mb", fileSize, Math.Round(1.0 * fileSize / 1024 / 1024, 2));
            }
            return nResult;
        }

        /// <summary>
        /// 创建打开预览(编辑)的数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="absoluteUrl"></param>
        /// <param name="regionInfo"></param>
        /// <param name="configId"></param>
        /// <param name="fileInfo"></param>
        /// <param name="fileVerId"></param>
        /// <param name="shareCode"></param>
        /// <param name="publishCode"></param>
        /// <param name="canPreview"></param>
        /// <param name="canEdit"></param>
        /// <param name="canPrint"></param>
        /// <param name="canDownload"></param>
        /// <param name="isHistoryVer"></param>
        /// <param name="notEditMsg"></param>
        /// <returns></returns>
        public string CreateOOSPreviewData(string token, string absoluteUrl, OnlineRegionInfo regionInfo, int configId, IEDoc2File fileInfo,
            int fileVerId, string shareCode, string publishCode,
            bool canPreview, bool canEdit, bool canPrint, bool canDownload, int isHistoryVer, string notEditMsg, bool isEncrypt)
        {
            // Both URLs stay empty for extensions not handled below. editUrl also stays empty
            // unless canEdit is true.
            string viewUrl = "";
            string editUrl = "";

            //在线编辑/OOS 预览服务地址
            string onlineEditingUrl = WebsiteUtility.Instance.ConversionManagement.GetCalcOnlineEditingUrl(fileInfo.FileId, configId, regionInfo.RegionId);
            // A missing server address only adds to notEditMsg. The URLs are still built, with an
            // empty base.
            if (string.IsNullOrEmpty(onlineEditingUrl))
            {
                notEditMsg += "\t" + "未找到OOS预览地址";
            }
            //地区
            string lang = (WebsiteUtility.CurUserLanguage ?? "").ToLower();
            // Maps the user language to an Office UI culture: "en" becomes en-us and "ja" becomes
            // ja-jp. Anything else, including "zh", null or empty, becomes zh-cn.
            switch (lang)
            {
                //office预览语言参数:https://docs.microsoft.com/zh-cn/openspecs/office_protocols/ms-wopi/536f480b-f4af-4028-8eef-c3b367d96de2
                case "en": lang = "en-us"; break;//英语（美国）
                case "ja": lang = "ja-jp"; break;//日语（日本）
                case "zh": default: lang = "zh-cn"; break;
            }

            // Encrypted documents are never editable. This must happen before the token is built
            // so the token's CanEdit matches.
            canEdit = isEncrypt ? false : canEdit;//加密的文档禁止编辑
            //使用加密数据处理api验证令牌的有效性并且授权下载文件内容
            string dataParams = ConvertUtils.Encrypt(
                Newtonsoft.Json.JsonConvert.SerializeObject(CreateOOSExtendInfo(token, regionInfo, fileInfo, fileVerId, isHistoryVer, shareCode, publishCode, canPreview, canEdit, canPrint)),
                EDoc2ApiConst.PreviewEncryptKey);
            // The token is built as JSON, encrypted with the preview key, and turned into Base64
            // over the default encoding's bytes. The URL encoding that follows lets it travel as a
            // query value.
            dataParams = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(dataParams));
            dataParams = System.Web.HttpUtility.UrlEncode(dataParams);//会处理特殊字符如=、+、/、&、空格、中文

            // Trims the trailing slash from the caller's base URL, then URL-encodes it because it
            // is passed as the primaryUrl query value.
            var absoluteUrlEncode = HttpUtility.UrlEncode((absoluteUrl ?? "").TrimEnd('/'));
            // WOPISrc points the Office server back at this region's wopi/files endpoint for this
            // file id. The region URL is trimmed so the path never gets a double slash, and the
            // whole value is encoded for the query string.
            var downloadFileData = HttpUtility.UrlEncode($"{regionInfo.RegionUrl.TrimEnd('/')}/wopi/files/{fileInfo.FileId}");
            // Lower-cases the extension, so this check is case-insensitive, unlike
            // CheckModifyPermBySub, and also accepts .doc, .xls and .ppt.
            var extName = fileInfo.FileExtName.ToLower();
            if (extName == ".doc" || extName == ".docx")
            { //Word
                // Word opens in the viewer frame; the editor frame is added only when editing is
                // allowed.
                viewUrl = $"{onlineEditingUrl}/wv/wordviewerframe.aspx?ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
                if (canEdit)
                {
                    //编辑模式
                    editUrl = $"{onlineEditingUrl}/we/wordeditorframe.aspx?new=1&ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
                }
            }
            else if (extName == ".xls" || extName == ".xlsx")
            {//Excel
                // Excel uses the same page for viewing and editing; edit=1 switches it to edit
                // mode.
                viewUrl = $"{onlineEditingUrl}/x/_layouts/xlviewerinternal.aspx?ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
                if (canEdit)
                {
                    //编辑模式
                    editUrl = $"{onlineEditingUrl}/x/_layouts/xlviewerinternal.aspx?edit=1&new=1&ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
                }
            }
            else if (extName == ".ppt" || extName == ".pptx")
            {//PPT
                // PowerPoint uses one frame page in both modes, and the PowerPointView value
                // chooses reading or editing.
                viewUrl = $"{onlineEditingUrl}/p/PowerPointFrame.aspx?PowerPointView=ReadingView&ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
                if (canEdit)
                {
                    //编辑模式
                    editUrl = $"{onlineEditingUrl}/p/PowerPointFrame.aspx?PowerPointView=EditView&New=1&ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
                }
            }
            else if (extName == ".pdf")
            {//PDF
                // PDF opens in the Word viewer in PDF mode and never gets an edit URL.
                viewUrl = $"{onlineEditingUrl}/wv/wordviewerframe.aspx?PdfMode=1&ui={lang}&WOPISrc={downloadFileData}&access_token={dataParams}&primaryUrl={absoluteUrlEncode}";
            }
            // The returned CanEdit follows the same encrypted-document rule as the token, so
            // client and token agree.
            canEdit = isEncrypt ? false : canEdit;//加密的文档禁止编辑
            // The client gets both URLs, the token on its own and the permission flags. For PDF or
            // unhandled types, CanEdit can be true while EditUrl is empty.
            return Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                ViewUrl = viewUrl,
                EditUrl = editUrl,
                AccessToken = dataParams,
                CanPreview = canPreview,
                CanEdit = canEdit,
                CanPrint = canPrint,
                CanDownload = canDownload,
                NotEditMsg = notEditMsg,
                IsEncrypt = isEncrypt
            });
        }

        #region 锁相关

        /// <summary>
        /// 处理锁相关
        /// https://wopi.readthedocs.io/en/latest/concepts.html#lock-mechanism
        /// </summary>
        public void ProcessLock(string id, OnlineOOSExtendInfo oosExtendInfo, HttpRequest request, HttpResponse response, bool isBranchRegion = false)
        {
            // A missing header leaves the value null. A null old lock is what separates a plain
            // LOCK or PUT from an unlock-and-relock.
            string oldLockHeader = null;
            string lockHeader = null;
            if (request.Headers.ContainsKey("X-WOPI-OldLock"))
            {
                oldLockHeader = request.Headers["X-WOPI-OldLock"].FirstOrDefault();
            }
            if (request.Headers.ContainsKey("X-WOPI-Lock"))
            {
                lockHeader = request.Headers["X-WOPI-Lock"].FirstOrDefault();
            }

            // Every check and update below runs inside one monitor, so two requests cannot both
            // find no lock and both add one. This holds within this process only.
            lock (LockStorageCache)
            {
                string lockStorageID = id;
                LockInfo lockInfo;
                // lockExists decides each branch below. A cached value of another type counts as
                // present with a null lockInfo.
                bool lockExists = TryGetLock(lockStorageID, out lockInfo);
                // Dispatches on X-WOPI-Override. An unknown or missing value matches no case, and
                // no response is written.
                switch (request.Headers["X-WOPI-Override"].FirstOrDefault())
                {
                    //把HTML文件发给浏览器时，如果调用过CheckFileInfo把UserCanWrite设成true但其实用户只有只读权限，就会调用这个方法
                    //验证文档是否被锁定，返回X-WOPI-Lock状态为空，status code是200就确定了当前文档没被锁定。所以这个请求就不会有oldLock和newLock
                    case "GET_LOCK":
                        // Always answers 200. The current lock value is added only when a lock
                        // exists, so an unlocked file gets no X-WOPI-Lock header.
                        SetOkResponse(response);
                        if (lockExists)
                        {
                            response.Headers.Add("X-WOPI-Lock", lockInfo.LockValue);
                        }
                        break;

                    case "PUT":
                    // PUT and LOCK share one path; the old-lock header decides between a plain
                    // lock and a relock.
                    case "LOCK":
                        //已释放锁定，此时可能进行多个用户编辑
                        if (oldLockHeader == null)
                        {
                            // Re-sending the held lock value renews only DateCreated on the cached
                            // object in place. Any other value is a conflict.
                            if (lockExists)//文档已被其他用户锁定
                            {
                                if (lockInfo.LockValue == lockHeader)
                                {
                                    //此用户可以继续编辑
                                    //重新设定失效时间24小时，此时每隔3~4个小时会触发一次刷新
                                    lockInfo.DateCreated = DateTime.UtcNow;
                                    SetOkResponse(response);
                                }
                                else
                                {
                                    // Returns 409 with the value currently held, so the client can
                                    // tell its lock from another's.
                                    SetLockMismatch(response, lockInfo.LockValue);
                                }
                            }
                            else
                            {
                                //更新进入编辑锁定状态
                                SetFileState(oosExtendInfo.Token, oosExtendInfo.UserId, oosExtendInfo.FileId, (int)FileStatus.OosView);
                                //清除之前所有已编辑过的人的信息
                                LockStorageCache.Remove(lockStorageID);
                                //文档没有被锁定，添加锁
                                LockInfo newLock = new LockInfo()
                                {
                                    DateCreated = DateTime.UtcNow,
                                    LockValue = lockHeader,
                                };
                                //时间缓存24小时失效
                                LockStorageCache.Add(lockStorageID, newLock, new ExpirationCacheDependency(DateTime.Now.AddHours(24)));
                                // A new lock marks the file as in OOS view, removes any entry
                                // under the key, and stores the new value with a 24-hour absolute
                                // expiry before answering 200.
                                SetOkResponse(response);
                            }
                        }
                        else//普通锁被释放，两个用户同时访问了此文件同时编辑了
                        {
                            // An unlock-and-relock succeeds only when the stored value equals
                            // X-WOPI-OldLock. The entry is then replaced by the new value with a
                            // new 24-hour expiry, and the file state is left unchanged.
                            if (lockExists)
                            {
                                if (lockInfo.LockValue == oldLockHeader)
                                {
                                    //清除之前所有已编辑过的人的信息
                                    LockStorageCache.Remove(lockStorageID);
                                    //时间缓存24小时失效
                                    LockInfo newLock = new LockInfo()
                                    {
                                        DateCreated = DateTime.UtcNow,
                                        LockValue = lockHeader,
                                    };
                                    LockStorageCache.Add(lockStorageID, newLock, new ExpirationCacheDependency(DateTime.Now.AddHours(24)));
                                    SetOkResponse(response);
                                }
                                else
                                {
                                    SetLockMismatch(response, lockInfo.LockValue);
                                }
                            }
                            else
                            {
                                // An unlock-and-relock on an unlocked file is a conflict with an
                                // empty lock header and a reason.
                                SetLockMismatch(response, null, "File not locked");
                            }
                        }
                        break;

                    //调用方法，删除锁
                    case "UNLOCK":
                        // Only the holder of the matching lock may unlock. On success it first
                        // saves the temporary file as the version and resets the file state, then
                        // drops the lock and answers 200.
                        if (lockExists)
                        {
                            if (lockInfo.LockValue == lockHeader)
                            {
                                //更新退出编辑锁定状态，将临时文件写入版本，退出锁
                                //异步去更新文件的新的版本号，可能会加写失败。这个时候，下一次的写会出错，会先写去生成历史版本，然后进入写入逻辑。这个逻辑执行被占用
                                //将文件的保存版本进行统一维护
                                this.UpdateFileVersion(oosExtendInfo.Token, oosExtendInfo.UserId, oosExtendInfo.FileId, oosExtendInfo.CurrentFileVerId);
                                LockStorageCache.Remove(lockStorageID);
                                SetOkResponse(response);
                            }
                            else
                            {
                                SetLockMismatch(response, lockInfo.LockValue);
                            }
                        }
                        else
                        {
                            // When nothing usable was found, the key is still cleared before the
                            // file is reported as not locked.
                            LockStorageCache.Remove(lockStorageID);
                            SetLockMismatch(response, null, "File not locked");
                        }
                        break;

                    //刷新锁，一般一次编辑过程是30分钟刷新一次
                    case "REFRESH_LOCK":
                        // Refresh renews only the timestamp of a matching lock. A mismatch or a
                        // missing lock gives 409.
                        if (lockExists)
                        {
                            if (lockInfo.LockValue == lockHeader)
                            {
                                //更新进入编辑锁定状态，重新设定失效时间24小时
                                lockInfo.DateCreated = DateTime.UtcNow;
                                SetOkResponse(response);
                            }
                            else
                            {
                                SetLockMismatch(response, lockInfo.LockValue);
                            }
                        }
                        else
                        {
                            SetLockMismatch(response, null, "File not locked");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true for any non-null cached value. The as-cast gives a null lockInfo when the
        /// value is some other type.
        /// </summary>
        private bool TryGetLock(string lockKey, out LockInfo lockInfo)
        {
            lockInfo = null;

            object v = LockStorageCache.Get(lockKey);
            if (v == null)
            {
                return false;
            }

            lockInfo = v as LockInfo;

            return true;
        }

        public void SetOkResponse(HttpResponse response)
        {
            // Sends an empty 200 body typed text/html.
            SetResponseInfo((int)System.Net.HttpStatusCode.OK, "", "text/html", response);
        }

        /// <summary>
        /// Encodes with the default encoding and sets ContentLength to the byte count, not the
        /// character count, so multi-byte text is sized correctly. It blocks until the async copy
        /// to the body completes.
        /// </summary>
        public void SetResponseInfo(int statusCode, string content, string contentType, HttpResponse response)
        {
            MemoryStream memoryStream = new MemoryStream(Encoding.Default.GetBytes(content));
            response.StatusCode = statusCode;
            response.ContentType = contentType;
            response.ContentLength = memoryStream.Length;
            memoryStream.CopyToAsync(response.Body).GetAwaiter().GetResult();
        }

        public void SetResponseInfo(string content, HttpResponse response)
        {
            // Writes only the body and its length, leaving status and content type as already set.
            MemoryStream memoryStream = new MemoryStream(Encoding.Default.GetBytes(content));
            response.ContentLength = memoryStream.Length;
            memoryStream.CopyToAsync(response.Body).GetAwaiter().GetResult();
        }

        public void SetLockMismatch(HttpResponse response, string existingLock = null, string reason = null)
        {
            // Answers 409 Conflict. X-WOPI-Lock is always added, empty when no lock is known, and
            // the failure reason is added only when given.
            SetResponseInfo((int)System.Net.HttpStatusCode.Conflict, "", "text/html", response);
            response.Headers.Add("X-WOPI-Lock", (string.IsNullOrEmpty(existingLock) ? string.Empty : existingLock));
            if (!string.IsNullOrEmpty(reason))
            {
                response.Headers.Add("X-WOPI-LockFailureReason", reason);
            }
        }

        /// <summary>
        /// 退出锁定，生成临时文件,临时文件版本覆盖总是是最新保存的版本
        /// </summary>
        private void UpdateFileVersion(string token, int operatorId, int fileId, int fileVerId)
        {
            // The inner try means a failed version save still resets the file state to Normal. The
            // outer try keeps a state-update failure from reaching ProcessLock.
            try
            {
                //直接调用所在区域的保存版本的方法，将内容写入当前版本
                try
                {
                    IEDoc2File fileInfo = RegionApi.GetFileById(fileId);
                    // Writes the temporary file into version fileVerId and keeps the file's
                    // current remark. A non-success code is only logged.
                    int nResult = TempFileUtils.UpdateFileVersionByTempFile(token, fileVerId, "", fileInfo.FileRemark, "");
                    if (nResult != (int)ResultCode.Success)
                    {
                        LogManager.Info(string.Format("CheckCloseConnectionSaveFile() nResult:{0},fileVerId:{1}", nResult, fileVerId));
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("", ex.Message + "\n" + ex.StackTrace);
                }
                //因为刷新服务器文件锁的时候会导致多次执行退出编辑文件，多次退出编辑文件会将文件目录中留下很多临时文件
                SetFileState(token, operatorId, fileId, (int)FileStatus.Normal);

            }
            catch (Exception ex)
            {
                LogManager.Error("", ex.Message + "\n" + ex.StackTrace);
            }
        }
        #endregion
    }

    /// <summary>
    /// Reply model for the WOPI CheckFileInfo call. Each DataMember names its serialized property
    /// explicitly, so renaming a C# property does not change the name on the wire.
    /// </summary>
    [DataContract(Name = "WopiCheckFileInfo")]
    public class WopiCheckFileInfo
    {
        [DataMember(Name = "BaseFileName")]
        public string BaseFileName { get; set; }
        [DataMember(Name = "FileExtension")]
        public string FileExtension { get; set; }
        [DataMember(Name = "OwnerId")]
        public string OwnerId { get; set; }
        [DataMember(Name = "UserId")]
        public string UserId { get; set; }
        [DataMember(Name = "UserFriendlyName")]
        public string UserFriendlyName { get; set; }
        [DataMember(Name = "Size")]
        public long Size { get; set; }
        /// <summary>
        /// Expected to carry a Base64 SHA-256 digest in the same form GetFileSHA256 returns.
        /// </summary>
        [DataMember(Name = "SHA256")]
        public string SHA256 { get; set; }
        [DataMember(Name = "Version")]
        public string Version { get; set; }
        [DataMember(Name = "SupportsUpdate")]
        public bool SupportsUpdate { get; set; }
        /// <summary>
        /// Tells the Office server whether to offer editing, alongside WebEditingDisabled and
        /// ReadOnly below.
        /// </summary>
        [DataMember(Name = "UserCanWrite")]
        public bool UserCanWrite { get; set; }
        [DataMember(Name = "SupportsLocks")]
        public bool SupportsLocks { get; set; }
        [DataMember(Name = "DisablePrint")]
        public bool DisablePrint { get; set; }
        [DataMember(Name = "WebEditingDisabled")]
        public bool WebEditingDisabled { get; set; }
        [DataMember(Name = "ReadOnly")]
        public bool ReadOnly { get; set; }
        [DataMember(Name = "ProtectInClient")]
        public bool ProtectInClient { get; set; }
    }
}
