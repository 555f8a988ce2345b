/*
 * Builds the launch data a browser needs to open a file in an external document editing service,
 * and handles that service's callbacks to store edited content as new file versions.
 * GetWebOfficeExtData resolves the region, file and version and computes permissions.
 * CreateWebOfficeData then packs an encrypted, Base64 parameter string and three HMAC-signed JWTs
 * into a JSON string. The same parameter string is embedded in the GetFile and SaveFile URLs, so
 * on a callback GetPermExtendByEncryptData can recover the permission info that
 * ProcessCallbackHandler uses. Saves go through SaveFile, which downloads the edited file, and
 * SaveFileByStream, which creates, writes and completes a version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelvoZa.Api.Region;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.Core.OnlineEditing.Models;
using Newtonsoft.Json;
using JWT.Algorithms;
using JWT;
using JWT.Serializers;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.IO;
using MelvoZa.Storage;

namespace MelvoZa.Website.Core.OnlineEditing
{
    /// <summary>
    /// OnlyOffice转换器
    /// </summary>
    public partial class OnlyOfficeManager : OnlineManager
    {
        /// <summary>
        /// Version creation types written to or compared against a version's File_CreateType. 4 is
        /// a normal callback save, and 5 and 6 are chosen from the callback's userdata for timed
        /// and exit saves. 7 is assigned by UpdateLastFileVerCreateType to a last version that was
        /// 5 or 6.
        /// </summary>
        private const int CreateTypeOnlineEditing = 4;
        private const int CreateTypeOnlineEditingTimedTask = 5;
        private const int CreateTypeOnlineEditingExit = 6;
        private const int CreateTypeOnlineEditingAuto = 7;

        #region #0单例模式构造函数============================
        /// <summary>
        /// Private, so the only way to get an object is Instance; PreviewType is set once here for
        /// the shared instance.
        /// </summary>
        private OnlyOfficeManager() 
        { 
            PreviewType = "WebOfficeConverter";
        }

        private static object lockObj = new object();
        private static OnlyOfficeManager _instance;
        public static OnlyOfficeManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on lockObj from creating a second
                // instance.
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new OnlyOfficeManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Returns 0 and fills strExtData with the JSON from CreateWebOfficeData on success, and 1
        /// on any lookup failure or exception. On the early-return paths canEdit stays false and
        /// strExtData stays empty.
        /// </summary>
        public int GetWebOfficeExtData(string token, int regionId, string absoluteUrl, int storageId, int fileId, int queryFileVerId, int previewFileVerId, string shareCode, string publishCode, MelvoZa.Conversion.ConverterItem currentPreviewConverter, bool isEncrypt, out bool canEdit, out string strExtData)
        {
            int nResult = 1;
            canEdit = false;
            strExtData = "";
            try
            {
                // The three lookups run in order and each one ends the method on failure, because
                // the later steps need the region, the file and its online editing version.
                OnlineRegionInfo regionInfo = GetRegionInfo(regionId, absoluteUrl, storageId);
                if (regionInfo == null)
                {
                    LogManager.Info(string.Format("GetRegionInfo() 获取区域信息失败,regionId:{0}", regionId), null);
                    return 1;
                }
                //获取文件信息
                IEDoc2File fileInfo = null;
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out fileInfo);
                if (nResult != 0 || fileInfo == null)
                {
                    LogManager.Info(String.Format("GetFileById() 获取文件信息失败,fileId:{0}", fileId), null);
                    return 1;
                }
                //获取在线编辑版
                IEDoc2FileVer fileVerInfo = null;
                // The editing version is looked up for the file's last modifier,
                // FileModifyOperator, not for the caller.
                nResult = WebsiteUtility.Instance.ConversionManagement.GetOnlineEditingFileVer(fileInfo.FileModifyOperator, fileInfo, out fileVerInfo);
                if (nResult != 0 || fileVerInfo == null)
                {
                    LogManager.Info(String.Format("GetOnlineEditingFileVer() 获取当前正在编辑的版本信息失败,fileId:{0}", fileId), null);
                    return 1;
                }

                //确定正确的编辑版本号
                int newFileVerId = queryFileVerId > 0 ? previewFileVerId : (previewFileVerId <= fileVerInfo.File_VerId ? previewFileVerId : fileVerInfo.File_VerId);
                int isHistoryVer = (newFileVerId == fileVerInfo.File_VerId ? 0 : 1);

                bool canPreview, canPrint, canDownload;
                string notEditMsg;
                // Permissions depend on whether the version is historical and on the converter's
                // online and collaborative editing switches; canEdit is written straight into the
                // caller's out parameter here.
                CalcFilePermInfo(token, fileInfo, shareCode, publishCode, currentPreviewConverter.OnlineEditing, currentPreviewConverter.CollaborativeEditing, isHistoryVer, out canPreview, out canEdit, out canPrint, out canDownload, out notEditMsg);

                // CreateWebOfficeData turns editing off for encrypted files only inside its own
                // result, because canEdit is passed by value; the caller's canEdit keeps the value
                // from CalcFilePermInfo.
                strExtData = CreateWebOfficeData(token, absoluteUrl, regionInfo, currentPreviewConverter.Id, fileInfo, newFileVerId, shareCode, publishCode, canPreview, canEdit, canPrint, canDownload, isHistoryVer, notEditMsg, isEncrypt);

                nResult = 0;
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("GetWebOfficeExtData", ex.Message + "\n" + ex.StackTrace, null);
            }

            return nResult;
        }

        /// <summary>
        /// 解析参数
        /// </summary>
        public OnlinePermExtendInfo GetPermExtendByEncryptData(string dataParams)
        {
            // Reverses the packing done in CreateWebOfficeData. The Base64 layer is decoded with
            // Encoding.Default, the encoding used to build it, then the text is decrypted with
            // PreviewEncryptKey and deserialized. Returns null for empty input or a null result; a
            // malformed Base64 string throws to the caller, since nothing here catches it.
            if (string.IsNullOrEmpty(dataParams))
            {
                LogManager.Error("GetPermExtendByEncryptData()", "参数为空", null);
                return null;
            }

            dataParams = Encoding.Default.GetString(Convert.FromBase64String(dataParams));
            OnlinePermExtendInfo permExtendInfo = JsonConvert.DeserializeObject<OnlinePermExtendInfo>(ConvertUtils.DecryptDES(dataParams, EDoc2ApiConst.PreviewEncryptKey));
            if (permExtendInfo == null)
            {
                LogManager.Error("GetPermExtendByEncryptData()", "OnlinePermExtendInfo is null\r\ndataParams:" + dataParams, null);
                return null;
            }

            return permExtendInfo;
        }

        /// <summary>
        /// 保存时检查权限等
        /// </summary>
        public override int CheckModifyPermBySub(string fileExtName, long fileSize, out string notEditMsg)
        {
            // Returns 0 when editing is allowed, 7001 when the WebOffice module is not licensed,
            // 7002 for an unsupported extension and 7003 when the file is too large. notEditMsg is
            // set for each non-zero result.
            int nResult = 0;
            notEditMsg = "";

            if (!WebsiteUtility.Instance.License.IsModuleEnable("WebOffice"))
            {
                notEditMsg = "未启用License授权不能在线编辑";
                return 7001;
            }

            // Default limits are 20 MB (20971520 bytes) for the first two groups and 30 MB for
            // presentations; ONLINEEDITING_SIZE, given in megabytes, can override them.
            int docsSize = 20971520;
            int docxSize = 20971520;
            int pptxSize = 31457280;
            string onlineEditingSize = Environment.GetEnvironmentVariable("ONLINEEDITING_SIZE");
            if (!string.IsNullOrEmpty(onlineEditingSize))
            {
                try
                {
                    // With three or more comma-separated values, the first three set documents,
                    // spreadsheets and presentations in that order, so "10,20,30" gives 10, 20 and
                    // 30 MB. With fewer values only the first is used for all three, so "10,20"
                    // means 10 MB everywhere. A single value such as "50" also applies to all
                    // three.
                    if (onlineEditingSize.IndexOf(',') >= 0)
                    {
                        string[] array = onlineEditingSize.Split(',');
                        if (array.Length > 2)
                        {
                            docsSize = Convert.ToInt32(array[0]) * 1024 * 1024;
                            docxSize = Convert.ToInt32(array[1]) * 1024 * 1024;
                            pptxSize = Convert.ToInt32(array[2]) * 1024 * 1024;
                        }
                        else
                        {
                            int val = Convert.ToInt32(array[0]) * 1024 * 1024;
                            pptxSize = val;
                            docxSize = val;
                            docsSize = val;
                        }
                    }
                    else
                    {
                        int val = Convert.ToInt32(onlineEditingSize) * 1024 * 1024;
                        pptxSize = val;
                        docxSize = val;
                        docsSize = val;
                    }
                }
                catch
                {
                    // Defaults are restored because a bad later value can throw after earlier
                    // limits were already overwritten.
                    LogManager.Error("在线编辑大小环境变量格式不正确", "ONLINEEDITING_SIZE:" + onlineEditingSize, null);
                    docsSize = 20971520;
                    docxSize = 20971520;
                    pptxSize = 31457280;
                }
            }

            // The extension is compared case-sensitively and must include its leading dot;
            // docxSize limits the spreadsheet group, not the word group.
            switch (fileExtName)
            {
                case ".docx":
                case ".doc":
                case ".wps":
                    if (fileSize > docsSize)
                    {
                        nResult = 7003;
                    }
                    break;
                case ".xlsx":
                case ".xls":
                case ".et":
                case ".csv":
                    if (fileSize > docxSize)
                    {
                        nResult = 7003;
                    }
                    break;
                case ".pptx":
                case ".ppt":
                case ".dps":
                    if (fileSize > pptxSize)
                    {
                        nResult = 7003;
                    }
                    break;
                // Plain text passes with no size check.
                case ".txt":
                    nResult = 0;
                    break;
                default:
                    notEditMsg = "文件后缀不支持在线编辑=" + fileExtName;
                    nResult = 7002;
                    break;
            }

            if (nResult == 7003)
            {
                // Example: 26214400 bytes is reported as 26214400B and 25Mb, rounded to two
                // decimals.
                notEditMsg = string.Format("文件大小超出限制不支持在线编辑={0}B，{1}Mb", fileSize, Math.Round(fileSize / (double)(1024 * 1024), 2));
            }

            return nResult;
        }

        /// <summary>
        /// 这个方法返回的是Json字符串
        /// </summary>
        public string CreateWebOfficeData(string token, string absoluteUrl, OnlineRegionInfo regionInfo, int configId, IEDoc2File fileInfo, 
            int fileVerId, string shareCode, string publishCode, bool canPreview, bool canEdit, bool canPrint, bool canDownload,
            int isHistoryVer, string notEditMsg, bool isEncrypt)
        {
            // When this returns an empty value, previewSaasServerUrl below falls back to the
            // region URL.
            var previewSaaSUrl = WebsiteUtility.Instance.ConversionManagement.GetCalcOnlineEditingUrl(fileInfo.FileId, configId, regionInfo.RegionId);
            //创建用户,未提供发布码就用当前用户否则用假用户
            UserInfo userInfo;
            // With a publish code there is no signed-in user. A one-off user is made instead, with
            // a random 32-character hex account and the client host address as its display name.
            if (string.IsNullOrEmpty(publishCode))
            {
                userInfo = WebsiteUtility.CurrentUserInfo;
            }
            else
            {
                userInfo = new UserInfo()
                {
                    Account = Guid.NewGuid().ToString("N"),
                    Name = WebsiteUtility.UserHostAddress,
                };
            }
            //加密文档不能提供编辑功能
            canEdit = isEncrypt ? false : canEdit;
            //创建加密扩展参数
            string dataParams = ConvertUtils.Encrypt(JsonConvert.SerializeObject(CreatePermExtendInfo(token, regionInfo, fileInfo, fileVerId, isHistoryVer, shareCode, publishCode, canPreview, canEdit, canPrint)), EDoc2ApiConst.PreviewEncryptKey);
            // Base64-encodes the encrypted permission JSON. canEdit was already forced off for
            // encrypted files, so neither this string nor the JWTs grant editing. The result is
            // returned as dataParams and embedded in the GetFile and SaveFile URLs, and
            // GetPermExtendByEncryptData reverses it.
            dataParams = Convert.ToBase64String(Encoding.Default.GetBytes(dataParams));

            //生成Jwt token
            var jwt = GenerateJwtToken(fileInfo, fileVerId, userInfo, regionInfo.RegionUrl.TrimEnd('/'), dataParams, canEdit, canPrint);

            //加密文档不能提供编辑功能
            canEdit = isEncrypt ? false : canEdit;
            // JSON for the browser holds the server URLs with trailing slashes removed, the
            // version id, user identity and permission flags. It also carries the three JWTs in
            // preview, download and callback order and the reason editing is off.
            return JsonConvert.SerializeObject(new
            {
                edoc2ServerUrl = regionInfo.RegionUrl.TrimEnd('/'),//MelvoZa.sas地址
                clientServerUrl = (absoluteUrl ?? "").TrimEnd('/'),//前端服务器的地址
                previewSaasServerUrl = string.IsNullOrEmpty(previewSaaSUrl) ? regionInfo.RegionUrl.TrimEnd('/') : previewSaaSUrl,
                nowVerId = fileVerId,
                dataParams,
                userId = userInfo.IdentityId,
                userName = userInfo.Account,
                nickname = userInfo.Name,
                canPreview = canPreview,
                canEdit = canEdit,
                canPrint = canPrint,
                canDownload = canDownload,
                PreviewJwtToken = jwt.Item1,
                DownloadJwtToken = jwt.Item2,
                CallbackJwtToken = jwt.Item3,
                notEditMsg = notEditMsg,
                isEncrypt = isEncrypt,
            });
        }

        /// <summary>
        /// 生成Jwt token
        /// </summary>
        private (String, String, String) GenerateJwtToken(IEDoc2File fileInfo, int fileVerId, UserInfo userInfo, string edoc2ServerUrl, string dataParams, bool canEdit, bool canPrint)
        {
            // All three tokens stay empty if ONLINEEDITING_JWTKEY is unset, an argument is missing
            // or encoding throws; the caller then sends empty token strings.
            string jwtPreview = "";
            string jwtDownload = "";
            string jwtCallback = "";
            try
            {
                var ONLINEEDITING_JWTKEY = Environment.GetEnvironmentVariable("ONLINEEDITING_JWTKEY");
                if (string.IsNullOrEmpty(ONLINEEDITING_JWTKEY) || fileInfo == null || userInfo == null || string.IsNullOrEmpty(fileInfo.FileExtName))
                {
                    return ("", "", "");
                }

                // Drops the leading dot of the extension and maps wps, et and dps to docx, xlsx
                // and pptx. Other extensions pass through, so ".xlsx" becomes "xlsx".
                string fileType = fileInfo.FileExtName.Substring(1);
                if (fileType == "wps")
                {
                    fileType = "docx";
                }
                else if (fileType == "et")
                {
                    fileType = "xlsx";
                }
                else if (fileType == "dps")
                {
                    fileType = "pptx";
                }
                // All three payloads share the document key FileId_VerId (file 88, version 3 gives
                // "88_3") and the same GetFile URL carrying dataParams. The preview payload opens
                // in view mode with the caller's edit and print flags.
                var previewPayload = new
                {
                    document = new
                    {
                        fileType = fileType,
                        key = $"{fileInfo.FileId}_{fileVerId}",
                        permissions = new
                        {
                            comment = true,
                            chat = false,
                            edit = canEdit,
                            print = canPrint,
                            copy = true,
                            download = true,
                            review = true,
                            fillForms = false,
                        },
                        title = fileInfo.FileName,
                        url = $"{edoc2ServerUrl.TrimEnd('/')}/WebOffice/GetFile?dataParams={dataParams}",
                    },
                    editorConfig = new
                    {
                        mode = "view",
                    },
                };

                // The download payload opens in view mode with editing, printing, comments and
                // review off and only download allowed.
                var downloadPayload = new
                {
                    document = new
                    {
                        fileType = fileType,
                        key = $"{fileInfo.FileId}_{fileVerId}",
                        permissions = new
                        {
                            comment = false,
                            chat = false,
                            edit = false,
                            print = false,
                            download = true,
                            review = false,
                        },
                        title = fileInfo.FileName,
                        url = $"{edoc2ServerUrl.TrimEnd('/')}/WebOffice/GetFile?dataParams={dataParams}",
                    },
                    editorConfig = new
                    {
                        mode = "view",
                    },
                };

                // The callback payload opens in edit mode and identifies the user by account and
                // name. Its callbackUrl points at SaveFile with the same dataParams, which is how
                // ProcessCallbackHandler later receives its permission info.
                var callbackPayload = new
                {
                    document = new
                    {
                        fileType = fileType,
                        key = $"{fileInfo.FileId}_{fileVerId}",
                        permissions = new
                        {
                            comment = true,
                            chat = false,
                            edit = canEdit,
                            print = canPrint,
                            copy = true,
                            download = true,
                            review = true,
                            fillForms = false,
                        },
                        title = fileInfo.FileName,
                        url = $"{edoc2ServerUrl.TrimEnd('/')}/WebOffice/GetFile?dataParams={dataParams}",
                    },
                    editorConfig = new
                    {
                        callbackUrl = $"{edoc2ServerUrl.TrimEnd('/')}/WebOffice/SaveFile?dataParams={dataParams}",//文档服务向此URL发送回调请求并接收传输在请求正文中的信息，该URL用于响应文档保存、用户开始编辑、断开连接等事件
                        mode = "edit",
                        user = new
                        {
                            id = userInfo.Account,
                            name = userInfo.Name,
                        },
                    },
                };

                //生成Jwt token
                // 让我们使用您应用程序的机密钥初始化编码、解码和签署JWT的方法。
                IJwtAlgorithm algorithm = new HMACSHA256Algorithm(); // symmetric 对称
                // All three payloads are signed with HMAC-SHA256 using the same secret from the
                // environment.
                IJsonSerializer serializer = new JsonNetSerializer();
                IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
                IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);

                jwtPreview = encoder.Encode(previewPayload, ONLINEEDITING_JWTKEY);
                jwtDownload = encoder.Encode(downloadPayload, ONLINEEDITING_JWTKEY);
                jwtCallback = encoder.Encode(callbackPayload, ONLINEEDITING_JWTKEY);
            }
            catch (Exception ex)
            {
                LogManager.Error("GetJwtToken()", ex.Message + "\n" + ex.StackTrace, null);
            }
            return (jwtPreview, jwtDownload, jwtCallback);
        }

        /// <summary>
        /// Returns true when the callback status was handled. Returns false for missing input, an
        /// unknown status, a failed save, a failed token replacement or any exception, such as a
        /// missing "status" key.
        /// </summary>
        public bool ProcessCallbackHandler(Dictionary<string, object> fileData, OnlinePermExtendInfo permExtendInfo)
        {
            bool result = false;
            try
            {
                if (fileData == null || fileData.Count < 1 || permExtendInfo == null)
                {
                    return result;
                }

                //非公开链接分享的在线编辑文档再验证token是否有效，如果过期则创建一个模拟token
                int nStatus = Convert.ToInt32(fileData["status"]);
                // Applies to every status except 1. If a file not opened through a publish code
                // has a stored token that is no longer logged in, it gets an impersonation token
                // for the same user, file and version; if that fails, nothing is saved.
                if (nStatus != 1 && string.IsNullOrEmpty(permExtendInfo.FileInfo.PublishCode) && !RegionApi.IsLogin_Online(permExtendInfo.Token))
                {
                    //尝试用假冒token保存
                    string newToken;
                    if (!GetImpersonateTokenByInvalidToken(permExtendInfo.UserInfo.Account, permExtendInfo.FileInfo.FileId, permExtendInfo.FileInfo.CurrentFileVerId, out newToken))
                    {
                        return result;
                    }
                    permExtendInfo.Token = newToken;
                }

                switch (nStatus)
                {
                    case 1:///用户已在文档中进行了操作。

                        // Sets state 512 only when the first action has type 1 and the users list
                        // holds exactly one id equal to that action's userid. Other status 1
                        // callbacks just return true.
                        if (fileData.ContainsKey("actions"))
                        {
                            var actions = fileData["actions"] as JArray;
                            var first = actions.First;
                            var nType = first.Value<int>("type");
                            if (nType == 1 && fileData.ContainsKey("users"))
                            {
                                var users = fileData["users"] as JArray;
                                if (users != null && users.Count == 1)
                                {
                                    var active = first.Value<string>("userid");
                                    var currentUser = users.First;
                                    if (active == currentUser.ToString())//第一次编辑 设置状态为正在编辑中
                                    {
                                        SetFileState(permExtendInfo.Token, permExtendInfo.UserInfo.UserId, permExtendInfo.FileInfo.FileId, 512);
                                    }
                                }
                            }
                        }

                        result = true;
                        break;
                    case 2://当前文档与保存的文档一致的时候未检测到任何更改。
                        // Statuses 2 and 6 both download the file at "url"; status 2 always saves
                        // with create type 4.
                        if (fileData.ContainsKey("url"))
                        {
                            var fileUrl = Convert.ToString(fileData["url"]);
                            if (SaveFile(fileUrl, permExtendInfo, CreateTypeOnlineEditing) == 0)
                            {
                                result = true;
                            }
                        }
                        break;
                    case 3://保存失败。
                        // Statuses 3 and 4 do the same cleanup. A file still in state 512 is reset
                        // to 0, and if its last version was a timed or exit save, that version's
                        // create type becomes 7. Both report success even when the file lookup
                        // returns null.
                        var curFileInfo = RegionApi.GetFileById(permExtendInfo.FileInfo.FileId);
                        if (curFileInfo != null)
                        {
                            if (curFileInfo.FileState == 512)
                            {
                                SetFileState(permExtendInfo.Token, permExtendInfo.UserInfo.UserId, permExtendInfo.FileInfo.FileId, 0);
                            }
                            UpdateLastFileVerCreateType(permExtendInfo.Token, curFileInfo.FileLastVerId);
                        }

                        LogManager.Info(String.Format("ProcessCallbackHandler()  WebOffice保存文档时发生错误\nfileData[\"status\"]:{0},FileId:{1},CurrentFileVerId:{2}", nStatus, permExtendInfo.FileInfo.FileId, permExtendInfo.FileInfo.CurrentFileVerId), null);
                        result = true;
                        break;
                    case 4://以出版物形式离开已编辑的文档。没有获取到已编辑的内容。
                        var curFileInfo2 = RegionApi.GetFileById(permExtendInfo.FileInfo.FileId);
                        if (curFileInfo2 != null)
                        {
                            if (curFileInfo2.FileState == 512)
                            {
                                SetFileState(permExtendInfo.Token, permExtendInfo.UserInfo.UserId, permExtendInfo.FileInfo.FileId, 0);
                            }
                            UpdateLastFileVerCreateType(permExtendInfo.Token, curFileInfo2.FileLastVerId);
                        }
                        result = true;
                        break;
                    case 6://编辑时正在保存文档，文档已经准备好保存。
                        if (fileData.ContainsKey("url"))
                        {
                            var fileUrl = Convert.ToString(fileData["url"]);
                            // userdata "timedtask_update" selects create type 5 and
                            // "exitedit_update" selects 6; any other or missing value keeps 4.
                            int createType = CreateTypeOnlineEditing;
                            if (fileData.ContainsKey("userdata"))
                            {
                                if (Convert.ToString(fileData["userdata"]) == "timedtask_update")
                                {
                                    createType = CreateTypeOnlineEditingTimedTask;
                                }
                                else if (Convert.ToString(fileData["userdata"]) == "exitedit_update")
                                {
                                    createType = CreateTypeOnlineEditingExit;
                                }
                            }

                            //保存文件
                            if (SaveFile(fileUrl, permExtendInfo, createType) == 0)
                            {
                                result = true;
                            }
                        }
                        break;
                    case 7://强制保存请求出现错误。
                        // Status 7 is acknowledged without any action.
                        result = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogManager.Error("", ex.Message + "\n" + ex.StackTrace, null);
            }
            return result;
        }

        /// <summary>
        /// 根据文件url地址保存文件为新版本以及升级文件主文件
        /// </summary>
        private int SaveFile(string fileUrl, OnlinePermExtendInfo permExtendInfo, int createType)
        {
            // Returns 1 for an empty URL and otherwise the result of SaveFileByStream. The
            // download blocks until the whole file is in memory.
            if (string.IsNullOrEmpty(fileUrl))
            {
                return 1;
            }

            HttpClient httpClient = new HttpClient();
            var task = httpClient.GetByteArrayAsync(fileUrl);
            task.Wait();
            //获取文件数据
            Stream fileStream = new MemoryStream(task.Result);

            //判断是定时任务/退出保存 超出策略中设置的间隔时间后依然在编辑中，需要强行覆盖文档，系统管理配置的覆盖间隔时间，例如：系统管理配置3分钟
            bool isForceOverlay = false;
            // Overlay is forced only for timed and exit saves, and only when the same user made
            // the last change, that change falls within the interval, and the last version was
            // itself a timed or exit save.
            if (createType == CreateTypeOnlineEditingTimedTask
                || createType == CreateTypeOnlineEditingExit)
            {
                var fileInfo = RegionApi.GetFileById(permExtendInfo.FileInfo.FileId);
                if (fileInfo != null)
                {
                    //最后修改者是当前在线编辑版本的非自动升级版本
                    if (permExtendInfo.UserInfo.UserId == fileInfo.FileModifyOperator)
                    {
                        // The interval is in minutes: 30 by default, replaced by the converter's
                        // OverlayVersionInterval attribute when it parses to a positive number. A
                        // non-numeric value leaves 30.
                        int interval = 30;
                        MelvoZa.Conversion.ConverterItem previewConfig;
                        if (RegionApi.GetConfigItem_Preview("WebOfficeConverter", out previewConfig) == 0 && previewConfig != null)
                        {
                            var curInterval = previewConfig.ExtraAttributes.FirstOrDefault(a => a.Name.Equals("OverlayVersionInterval", StringComparison.OrdinalIgnoreCase));
                            if (curInterval != null && (!string.IsNullOrEmpty(curInterval.Value)))
                            {
                                int rValue;
                                int.TryParse(curInterval.Value, out rValue);
                                if (rValue > 0)
                                {
                                    interval = rValue;
                                }
                            }
                        }
                        if (interval > 0)
                        {
                            // True when the last modification time plus the interval is not
                            // earlier than now. Example: with a modification at 10:00 and interval
                            // 30, a save at 10:20 is inside the window and one at 10:31 is not.
                            if (DateTime.Compare(fileInfo.FileModifyTime.AddMinutes(interval), DateTime.Now) >= 0)
                            {
                                var fileVerInfo = RegionApi.GetFileVerById(fileInfo.FileLastVerId);
                                if (fileVerInfo != null)
                                {
                                    //最后第一次保存方式是自动升级的新版本
                                    if (fileVerInfo.File_CreateType == CreateTypeOnlineEditingTimedTask
                                        || fileVerInfo.File_CreateType == CreateTypeOnlineEditingExit)
                                    {
                                        isForceOverlay = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return SaveFileByStream(permExtendInfo, fileStream, createType, isForceOverlay);
        }

        /// <summary>
        /// 根据文件流保存到服务器生成新版本以及升级文件主文件
        /// </summary>
        private int SaveFileByStream(OnlinePermExtendInfo permExtendInfo, Stream fileStream, int createType, bool isForceOverlay)
        {
            // Returns 0 on success. Returns 1 for null input, an exception or a created version id
            // not above 0, and otherwise the non-zero code from the region API.
            int ret = 1;
            if (permExtendInfo == null || fileStream == null)
            {
                return ret;
            }

            string token = permExtendInfo.Token;
            int fileId = permExtendInfo.FileInfo.FileId;
            string fileName = permExtendInfo.FileInfo.FileName;
            string fileExtName = permExtendInfo.FileInfo.FileExtName;
            int regionId = permExtendInfo.RegionInfo.RegionId;
            long fileSize = fileStream.Length;
            string fileRemark = permExtendInfo.FileInfo.FileRemark;
            try
            {
                //创建文件新版本
                int fileVerId;
                string overlayOperate;
                // isForceOverlay is passed on, and the returned overlayOperate decides the version
                // remark below.
                ret = RegionApi.CreateFileVersion_Online(token, permExtendInfo.UserInfo.UserId, regionId, fileId, fileSize, fileName, fileExtName, isForceOverlay, out fileVerId, out overlayOperate);
                if (ret != 0 || fileVerId <= 0)
                {
                    LogManager.Error("SaveFileByStream()    222222", string.Format("保存升级文件方法中，在创建文件版本时异常CreateFileVersion_Online()  nResult：{0}", ret), null);
                    // A zero code without a valid version id becomes 1, so callers never see
                    // success here.
                    return ret == 0 ? 1 : ret;
                }

                RuleStorageResult rsr = new RuleStorageResult()
                {
                    RegionId = regionId,
                    RegionType = permExtendInfo.RegionInfo.RegionType,
                    RegionUrl = permExtendInfo.RegionInfo.RegionUrl,
                    StoragePlatform = permExtendInfo.RegionInfo.StoragePlatform,
                    StorageId = permExtendInfo.RegionInfo.StorageId,
                };
                //写入文件数据
                FAWriteFileInput faWif = new FAWriteFileInput(fileVerId, MelvoZa.FDFS.FileStorageType.AttachMent, rsr, fileName, "", "", 0);
                IFileAgent fa = null;
                // Local regions use the shared agent instance; other regions get an agent built
                // from a region object that carries the region URL.
                if (permExtendInfo.RegionInfo.RegionType == RegionTypes.Local)
                {
                    fa = FileAgentBase.Create(MelvoZa.FileAgent.FA.FAInstance, WebsiteUtility.Instance);
                }
                else
                {
                    IEDoc2Region region = new IEDoc2Region()
                    {
                        RegionId = regionId,
                        TSAP = permExtendInfo.RegionInfo.RegionUrl,
                        RegionType = permExtendInfo.RegionInfo.RegionType,
                        StoragePlatform = permExtendInfo.RegionInfo.StoragePlatform,
                    };
                    fa = MelvoZa.FileAgent.FA.FAInstance.Create(region, permExtendInfo.RegionInfo.RegionUrl);
                }
                using (var writeFileInfo = fa.OpenWriteAsync(faWif).Result)
                {
                    // Rewinding makes the copy start at byte 0 whatever the stream's position. The
                    // data is then written in blocks of at most 5 MB, so a 12 MB file goes out as
                    // 5, 5 and 2 MB.
                    fileStream.Position = 0;//重置文件指针位置

                    while (fileStream.Position < fileSize)
                    {
                        int offset = (int)Math.Min(fileSize - fileStream.Position, 5 * 1024 * 1024L);
                        var curBuf = new byte[offset];
                        fileStream.Read(curBuf, 0, offset);
                        writeFileInfo.Write(curBuf, 0, offset);
                    }
                }

                // The remark says overlay when overlayOperate is "overlayLatestVersion" and
                // upgrade otherwise, with separate wording for timed and exit saves.
                // CompleteFileVer_Online receives both the old and the new remark.
                string newFileRemark = overlayOperate == "overlayLatestVersion" ? @"{""ClientType"":""WebOffice覆盖""}" : @"{""ClientType"":""WebOffice升级""}";
                if (createType == CreateTypeOnlineEditingTimedTask)
                {
                    newFileRemark = overlayOperate == "overlayLatestVersion" ? @"{""ClientType"":""WebOffice后台覆盖""}" : @"{""ClientType"":""WebOffice后台自动升级""}";
                }
                else if (createType == CreateTypeOnlineEditingExit)
                {
                    newFileRemark = overlayOperate == "overlayLatestVersion" ? @"{""ClientType"":""WebOffice退出覆盖""}" : @"{""ClientType"":""WebOffice退出自动升级""}";
                }
                ret = RegionApi.CompleteFileVer_Online(token, fileId, fileVerId, fileSize, overlayOperate, fileRemark, newFileRemark);
                if (ret == 0)
                {
                    //通知服务器端文件已创建
                    if (createType == CreateTypeOnlineEditingTimedTask
                        || createType == CreateTypeOnlineEditingExit)
                    {
                        RegionApi.UpdateFileVerFileCreateType(token, fileVerId, createType);
                    }
                    else
                    {
                        //经过WebOffice在线编辑保存后的状态为正常可用
                        RegionApi.SetFileStateByFileId(permExtendInfo.Token, fileId, 0);
                    }
                }
                else
                {
                    LogManager.Error("SaveFileByStream()    33333", string.Format("保存升级文件方法中，在CompleteFileVer_Online()时异常  nResult：{0}", ret), null);
                }
            }
            catch (Exception ex)
            {
                ret = 1;
                LogManager.Error("SaveFileByStream()", ex.Message + "\n" + ex.StackTrace, null);
            }
            return ret;
        }

        /// <summary>
        /// 更新最后版本的创建方式
        /// </summary>
        private int UpdateLastFileVerCreateType(string token, int fileVerId)
        {
            // Returns 0 when the version is not a timed or exit save, the update's code when it
            // is, and 1 when the version is not found or an exception occurs. Changing 5 or 6 to 7
            // means SaveFile no longer treats that version as an automatic save when deciding
            // whether to force an overlay.
            int ret = 1;
            try
            {
                //更新版本的创建方式
                var fileVerInfo = RegionApi.GetFileVerById(fileVerId);
                if (fileVerInfo != null)
                {
                    //最后第一次保存方式是自动升级的新版本
                    if (fileVerInfo.File_CreateType == CreateTypeOnlineEditingTimedTask
                        || fileVerInfo.File_CreateType == CreateTypeOnlineEditingExit)
                    {
                        ret = RegionApi.UpdateFileVerFileCreateType(token, fileVerId, CreateTypeOnlineEditingAuto);
                    }
                    else
                    {
                        ret = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ret = 1;
                LogManager.Error("UpdateLastFileVerRemark()", ex.Message + "\n" + ex.StackTrace, null);
            }
            return ret;
        }
    }
}
