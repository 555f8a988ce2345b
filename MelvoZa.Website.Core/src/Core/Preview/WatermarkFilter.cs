/*
 * Applies region watermark policies to file streams, for preview through filterStream and for
 * download through DownLoadStream. Both paths settle on a token, look up the viewer and, if the
 * token differs, a publishing user, and then fetch a RegionWatermark policy. They return the input
 * stream when the policy has no watermarks or when anything throws. Otherwise a WatermarkCore
 * either returns a finished stream directly or hands back watermark infos. For those infos,
 * RepalceText fills text placeholders and ReplaceImage resolves image watermarks to cached local
 * files before AddWatermark renders them. The user and file fields set by the entry methods are
 * what RepalceText and savePic read afterwards.
 */
using MelvoZa.Api.Region;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Document;
using MelvoZa.Document.Core.Api.Model;
using MelvoZa.Downloader.Model;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.Watermark;
using MelvoZa.Watermark.WaterLocalCache;
using MelvoZa.Website.Core.Preview.WaterMarker;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Text.RegularExpressions;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 预览水印过滤器
    /// </summary>
    public class WatermarkFilter : IfilterStream
    {
        /// <summary>
        /// 传入的token，解密后的token
        /// </summary>
        public string MsgToken { get; set; } = "";
        private bool isCache = false;//是否从集群获取msgtoken
        /// <summary>
        /// 当前登录用户的token，解密后的token
        /// </summary>
        private string _token = "";
        /// <summary>
        /// 注入的token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 预览过滤器对象
        /// </summary>
        public FileHandle FilterContext
        {
            get;
            set;
        }

        public Dictionary<string, string> Queries
        {
            get;
            set;
        }

        public bool IsCache
        {
            get { return isCache; }

        }

        /// <summary>
        /// 文件对象
        /// </summary>
        private IEDoc2File _fileInfo { get; set; }

        /// <summary>
        /// 文件对象
        /// </summary>
        public IEDoc2File _eDoc2File
        {
            get
            {
                // The file already attached to FilterContext takes precedence. The private backing
                // value, which DownLoadStream sets, is used only when the context carries no file.
                if (this.FilterContext.EDoc2File != null)
                {
                    return this.FilterContext.EDoc2File;
                }
                return _fileInfo;

            }
            set
            {
                _fileInfo = value;
            }
        }
        /// <summary>
        /// 文件版本对象
        /// </summary>
        public IEDoc2FileVer EDoc2FileVer
        {
            get
            {
                // This property has no setter and always reads FilterContext.FileVer, so both
                // entry paths need FilterContext to be set.
                return FilterContext.FileVer;
            }
        }

        /// <summary>
        /// 预览code
        /// </summary>
        public string _codemd5 { get; set; }

        /// <summary>
        /// 上下文对象
        /// </summary>
        public UserInfo _eDoc2UserInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 策略结果
        /// </summary>
        public RegionWatermarkJson RegionWatermark { get; set; }

        /// <summary>
        /// 外发
        /// </summary>
        public UserInfo _publishUser { get; set; }

        /// <summary>
        /// This static cache is shared by every filter instance and keeps, for a day, the token
        /// each viewer first opened a file with.
        /// </summary>
        private static readonly EDoc2CacheManager Edoc2WaterMarkCache = new EDoc2CacheManager("edoc2AddWaterMarkCache", false);
        private static readonly EDoc2CacheManager Edoc2WaterDataTimeMarkCache = new EDoc2CacheManager("edoc2WaterDataTimeMarkCache", false);
        private readonly string downloadBasePath = $"{AppDomain.CurrentDomain.BaseDirectory}{Path.Combine("wwwroot", "external", "download")}{Path.DirectorySeparatorChar}";
        private object waterLock = new object();

        public WatermarkFilter()
        {
        }

        /// <summary>
        /// Preview entry point. The token from FilterContext, or else the current user token, is
        /// decrypted into MsgToken. The cookie token is decrypted into _token. MsgToken drives the
        /// policy and conversion lookups, while _token identifies the viewer. When the two differ,
        /// the MsgToken user is treated as the publishing user in the watermark text.
        /// </summary>
        public Stream filterStream(Stream stream)
        {
            MsgToken = !string.IsNullOrEmpty(FilterContext.Token) ? FilterContext.Token : WebsiteUtility.CurrentUserToken;
            MsgToken = MsgToken.DecryptDES(EDoc2ApiConst.PreviewEncryptKey);
            _token = WebsiteUtility.CurrentUserCookieToken;
            _token = _token.DecryptDES(EDoc2ApiConst.PreviewEncryptKey);

            try
            {
                // 对于预览css的请求就不获取水印策略了
                if (FilterContext != null && !string.IsNullOrWhiteSpace(FilterContext.ConvStorType) && FilterContext.ConvStorType.ToLower() == ".css")
                {
                    // Reached for stylesheet requests. ConvStorType is lower-cased before the
                    // comparison, so ".CSS" also bypasses the policy lookup.
                    stream.Position = 0;
                    return stream;
                }

                // The preview policy is keyed by the File object type, the version id from the
                // context and the browser platform, so the result can differ between platforms.
                RegionWatermark = RegionApi.GetRegionWatermark(
                   MsgToken,
                   (int)WatermarkObjectTypes.File,
                   _eDoc2File.FileId,
                   FilterContext.FileVerId,
                   _eDoc2File.ParentFolderId,
                   FilterContext.BrowserPlatform);

                // Referer becomes an empty string when the header is missing or null. It is passed
                // on to WatermarkCore.
                var referer = FilterContext.Request.Headers.ContainsKey("Referer") ? (string)FilterContext.Request.Headers["Referer"] ?? "" : "";

                // 正常策略数据，没有水印，直接返回
                var _watermarks = RegionWatermark.Watermarks;
                // The stream is rewound before every early return here, so callers can read it
                // from the start.
                if (_watermarks == null || _watermarks.Count <= 0)
                {
                    stream.Position = 0;
                    return stream;
                }
                else
                {
                    //不处理视频文件
                    if (_eDoc2File?.FileLastVerId != EDoc2FileVer?.File_VerId)
                    {
                        // Applies only when the previewed version is not the file's latest one. If
                        // the lower-cased extension contains the requested format, the stream is
                        // returned without a watermark. Example: FileExtName ".mp4" with Format
                        // "mp4" matches.
                        if (FilterContext.Format.ToLower() != null && _eDoc2File.FileExtName.ToLower().Contains(FilterContext.Format.ToLower()))
                        {
                            stream.Position = 0;
                            return stream;
                        }
                    }

                }

                // The viewer always comes from the cookie token. _publishUser starts as the viewer
                // and is replaced only when the tokens differ.
                var current_eDoc2UserInfo = RegionApi.GetEDoc2UserInfoByToken(_token);
                _publishUser = current_eDoc2UserInfo;//注意：缓存外发的信息里可能存了错误的数据，无法自动恢复！只能自动清除或手动清除
                var cacheKey = $"publish_token_{_token}_fileid_{_eDoc2File?.FileId}";
                // The first request from a cookie token that differs from MsgToken stores MsgToken
                // under that cookie token and file id. Every later request for the same pair then
                // uses the stored token. Example: cookie A first arrives with token B, and a later
                // request with token C still proceeds as B until the entry expires.
                if (_token != MsgToken && !Edoc2WaterMarkCache.ContainsKey(cacheKey))
                {
                    Edoc2WaterMarkCache.Add(cacheKey, MsgToken, new ExpirationCacheDependency(TimeSpan.FromDays(1)));
                }
                if (Edoc2WaterMarkCache.ContainsKey(cacheKey))
                {
                    MsgToken = Edoc2WaterMarkCache[cacheKey]?.ToString() ?? "";
                }

                // The publishing user is looked up again only when the token settled above differs
                // from the viewer's token.
                if (_token != MsgToken)
                {
                    _publishUser = RegionApi.GetEDoc2UserInfoByToken(MsgToken);
                }

                Console.WriteLine($"添加水印的文件:{_eDoc2File.FileName}");

                // RepalceText reads the current user from this field, so it must be set before any
                // watermark info is resolved.
                this._eDoc2UserInfo = current_eDoc2UserInfo;

                //添加水印任然传递MsgToken操作
                var fileConversion = RegionApi.GetFileConversion(MsgToken, _eDoc2File.FileId, FilterContext.FileVer != null ? FilterContext.FileVer.File_VerId : FilterContext.FileVerId, (int)MelvoZa.Document.Core.Api.Model.DocConversionStorageTypeEnum.PreviewStream, FilterContext.BrowserPlatform);

                //第三方调用，word转文本提供正文信息

                if (!string.IsNullOrEmpty(FilterContext.notFile))
                {
                    // When notFile is set, the stream is returned without rewinding, after the
                    // policy and conversion lookups have run.
                    return stream;
                }



                // WatermarkCore receives both users, the share and publish codes, the file and
                // version from the context, the conversion data and the policy together with its
                // watermark list.
                var waterConfig = new WatermarkCore(_token, referer, FilterContext.ShareCode, FilterContext.PublishCode,
                    current_eDoc2UserInfo, _publishUser, FilterContext.EDoc2File, FilterContext.FileVer, fileConversion, RegionWatermark, _watermarks);
                //返回正常的水印数据
                WaterMarkType waterMarkType = WaterMarkType.Normal;

                // GetWaterMarkStream can change waterMarkType through ref. It starts as Normal,
                // and the branches below act on whatever value comes back.
                var cacheStream = waterConfig.GetWaterMarkStream(stream, ref waterMarkType);
                //直接输出流，不需要输出前端完成
                if (waterMarkType == WaterMarkType.Stream || waterMarkType == WaterMarkType.None)
                {
                    // For Stream and None, the core has already produced the output, so it is
                    // returned rewound.
                    cacheStream.Position = 0;
                    return cacheStream;
                }

                // For Normal, each info is resolved before rendering. Text infos get their
                // placeholders filled, and image infos get a local file path.
                if (waterMarkType == WaterMarkType.Normal)
                {

                    var textWatermark = new List<WaterMarkInfo>();
                    foreach (var item in waterConfig.GetWaterMarkInfos())
                    {
                        var info = item;
                        if (item.WatermarkType == WatermarkTypeEnum.Text)
                        {
                            info.Text = RepalceText(item.Text, _eDoc2File, EDoc2FileVer);
                        }
                        else
                        {
                            info.Picture = ReplaceImage(item.Picture, item.PictureUrl, _eDoc2File, EDoc2FileVer);
                        }
                        textWatermark.Add(info);
                    }
                    return waterConfig.AddWatermark(textWatermark, "", "");
                }

            }
            catch (Exception ex)
            {
                LogManager.Error("获取水印策略出错:" + ex, string.Empty);
                return stream;
            }


            // Reached when waterMarkType comes back as a value other than Stream, None or Normal.
            // The stream is returned without rewinding.
            return stream;
        }
        /// <summary>
        /// 下载获取水印
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="token"></param>
        /// <param name="downloadDocInfo"></param>
        /// <returns></returns>
        public Stream DownLoadStream(Stream stream, string token, DownloadDocInfo downloadDocInfo)
        {
            // Download entry point. An empty token falls back to MsgToken, which is empty unless a
            // caller or filterStream has set it. With neither, the stream is returned rewound. The
            // viewer comes from the token, and the file is fetched by the id and version in
            // downloadDocInfo.
            try
            {
                if (string.IsNullOrWhiteSpace(token))
                {
                    token = MsgToken;
                    if (string.IsNullOrWhiteSpace(token))
                    {
                        LogManager.Info("下载水印token is null!");
                        stream.Position = 0;
                        return stream;
                    }
                }
                _token = token;
                var current_eDoc2UserInfo = RegionApi.GetEDoc2UserInfoByToken(_token);

                var _wm_eDoc2UserInfo = current_eDoc2UserInfo;
                // When the download token differs from MsgToken, the user shown in the watermark
                // comes from MsgToken. After the fallback above, the two tokens are equal and the
                // viewer is used.
                if (_token != MsgToken)
                {
                    _wm_eDoc2UserInfo = RegionApi.GetEDoc2UserInfoByToken(MsgToken);
                }

                _eDoc2UserInfo = current_eDoc2UserInfo;

                // The file is fetched with the download's version id. The policy that follows uses
                // the Download object type and always the PC platform.
                _eDoc2File = RegionApi.GetDoc2File(token, downloadDocInfo.FileId, downloadDocInfo.FileVerId);

                // 得到策略
                RegionWatermark = RegionApi.GetRegionWatermark(
                    _token,
                    (int)WatermarkObjectTypes.Download,
                    downloadDocInfo.FileId,
                    downloadDocInfo.FileVerId,
                    _eDoc2File.ParentFolderId,
                    (int)platform.PC);

                // If the token resolved no user, the user carried in the policy result is used
                // instead, so user placeholders can still be filled.
                if (_eDoc2UserInfo == null)
                {
                    _eDoc2UserInfo = RegionWatermark.GetEDoc2UserInfoByToken;
                }

                // The extension comes from the download file name, then the file's FileExtName,
                // then the stored file name. Without any of them, no watermark is applied.
                var extensionOk = Path.GetExtension(downloadDocInfo.FileName);
                if (string.IsNullOrEmpty(extensionOk))
                {
                    extensionOk = _eDoc2File.FileExtName;
                }
                if (string.IsNullOrEmpty(extensionOk))
                    extensionOk = Path.GetExtension(_eDoc2File.FileName);
                if (string.IsNullOrWhiteSpace(extensionOk))
                {
                    LogManager.Info("没有获取到文件名扩展，不进行水印操作！");
                    stream.Position = 0;
                    return stream;
                }

                var _watermarks = RegionWatermark.Watermarks;
                if (_watermarks == null || _watermarks.Count <= 0)
                {
                    stream.Position = 0;
                    return stream;
                }

                // This WatermarkCore overload gets no referer, share or publish codes or
                // conversion data. It takes the version from FilterContext through EDoc2FileVer.
                var waterConfig = new WatermarkCore(token, current_eDoc2UserInfo, _wm_eDoc2UserInfo, _eDoc2File, EDoc2FileVer, RegionWatermark, _watermarks);

                //返回正常的水印数据
                WaterMarkType waterMarkType = WaterMarkType.Normal;

                var downloadStream = waterConfig.GetWaterMarkStream(stream, ref waterMarkType);
                //直接输出流，不需要输出前端完成
                if (waterMarkType == WaterMarkType.Stream || waterMarkType == WaterMarkType.None)
                {
                    downloadStream.Position = 0;
                    return downloadStream;
                }

                if (waterMarkType == WaterMarkType.Normal)
                {

                    var textWatermark = new List<WaterMarkInfo>();
                    foreach (var item in waterConfig.GetWaterMarkInfos())
                    {
                        var info = item;
                        if (item.WatermarkType == WatermarkTypeEnum.Text)
                        {
                            info.Text = RepalceText(item.Text, _eDoc2File, EDoc2FileVer);
                        }
                        else
                        {
                            info.Picture = ReplaceImage(item.Picture, item.PictureUrl, _eDoc2File, EDoc2FileVer);
                        }
                        textWatermark.Add(info);
                    }
                    return waterConfig.AddWatermark(textWatermark, "", "");
                }

                // Reached when waterMarkType comes back as a value other than Stream, None or
                // Normal.
                stream.Position = 0;
                return stream;
            }
            catch (Exception ex)
            {
                LogManager.Error("下载水印出错:" + ex, string.Empty);
                stream.Position = 0;
                return stream;
            }
        }

        /// <summary>
        /// 图片请求
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <returns></returns>
        public Stream RequestImg(string url)
        {
            // Fetches an image synchronously with a client from
            // WaterHttpClientExtensions.HttpClientFactory, blocking on .Result. It returns null on
            // any failure, including a non-success status code.
            var httpClient = WaterHttpClientExtensions.HttpClientFactory.CreateClient();

            try
            {

                //add random value to avoid server 304
                var random = new Random();
                var v = random.Next(0, 9999);
                // The random value ranges from 0 to 9998. It is joined with & when the URL already
                // has a query, so "a.png?x=1" becomes "a.png?x=1&v=42", and "a.png" becomes
                // "a.png?v=42".
                if (url.Contains("?"))
                {
                    url = url + "&v=" + v.ToString();
                }
                else
                {
                    url = url + "?v=" + v.ToString();
                }

                var resultMessage = httpClient.GetAsync(url).Result;
                resultMessage.EnsureSuccessStatusCode();
                var streamResult = resultMessage.Content.ReadAsStreamAsync().Result;
                // An empty or missing body is only logged, and the stream is still returned to the
                // caller.
                if (streamResult == null || streamResult.Length == 0)
                {
                    LogManager.Info("接口水印未获取到,当前地址:" + url);
                }
                return streamResult;
            }
            catch (Exception ex)
            {
                LogManager.Error("water水印图片接口获取出错", $"msg:{ex}|获取地址:{url}");
            }

            return null;
        }


        /// <summary>
        ///  替换文本
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="file">文件</param>
        /// <param name="fileVer">文件版本</param>
        /// <returns>替换后文本</returns>
        public string RepalceText(string text, IEDoc2File file, IEDoc2FileVer fileVer)
        {
            // Fills watermark placeholders in a fixed order: time and current-user tokens, the
            // publishing user, metadata attributes, basic file fields, and finally MarkManager's
            // custom parameters. _token is used for the metadata, user and security level lookups.
            // When it is empty, it falls back to the injected Token.
            if (string.IsNullOrWhiteSpace(_token) && !string.IsNullOrWhiteSpace(Token))
            {
                _token = Token;
            }

            string userName = "", userAccount = "", userDepartment = "";
            var user = this._eDoc2UserInfo;
            if (user != null)
            {
                // Reading the user fields is guarded. If a getter throws, userName becomes "error
                // user", and any field read before the failure keeps its value.
                try
                {
                    userAccount = user.Account;
                    userDepartment = user.MainDepartmentName;
                    userName = user.Name;
                }
                catch
                {
                    userName = "error user";
                }
            }
            else
            {
                LogManager.Info("没有获取到用户信息");
            }

            //替换操作时间
            text = text.Replace("/{d}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // /{D} becomes the date only, while /{d} becomes the date and time to the second. Both
            // use local time.
            text = text.Replace("/{D}", DateTime.Now.ToString("yyyy-MM-dd"));
            //替换操作人的账号、账号、部门
            text = text.Replace("/{CA}", userAccount);
            text = text.Replace("/{CD}", userDepartment);

            // /{SP} becomes the publishing user's name when one is known. Otherwise it is left for
            // the blanket removal further down.
            if (text.IndexOf("/{SP}") != -1)
            {
                if (_publishUser == null)
                {
                    LogManager.Info("没有获取外发用户信息");
                }
                else
                    text = text.Replace("/{SP}", _publishUser.Name);
            }

            // /{CP} becomes the current user's name, or an empty string when no user was found.
            text = text.Replace("/{CP}", userName);

            // Any /{SP} still present, because no publishing user was available, is removed.
            text = text.Replace("/{SP}", "");

            //替换元数据
            if (text.IndexOf("/meta{") > -1)
            {
                // All /meta{id} placeholders are resolved in one call that receives the whole
                // text. Each returned attribute id gets its value, and then every id in allAttrIds
                // that is still present is blanked.
                var check_text = text;
                List<string> allAttrIds;
                var metaTypes = RegionApi.GetMetaTypesAndValues(_token, file.FileId, check_text, out allAttrIds);
                foreach (var mta in metaTypes)
                {
                    foreach (var mt in mta.MetaAttrList)
                    {
                        var original = "/meta{" + mt.AttrId.Trim() + "}";
                        text = text.Replace(original, mt.AttrValue);
                    }
                }

                foreach (var att in allAttrIds)
                {
                    var original = "/meta{" + att + "}";
                    text = text.Replace(original, "");
                }
            }

            // isFileVer is true when a version other than the latest is being watermarked. In that
            // case the name, remark, version number, creator and times come from that version.
            // Example: FileLastVerId 12 with File_VerId 10 selects the version's fields.
            bool isFileVer = fileVer != null && file.FileLastVerId != fileVer.File_VerId;
            text = text.Replace("/basic{FileName}", isFileVer ? fileVer.File_VerName : file.FileName);
            //替换文件编号
            text = text.Replace("/basic{FileVerCode}", file.FileCurCode);

            //替换:文件备注
            text = text.Replace("/basic{FileRemark}", isFileVer ? fileVer.File_Remark : file.FileRemark);

            // For an older version the text is built with a leading space. File_VerNum 2 and
            // File_SubVerNum 1 give " V2.1", while the latest version gives "V" plus
            // FileLastVerNumStr.
            text = text.Replace("/basic{FileVerNumStr}", isFileVer ? string.Format(" V{0}.{1}", fileVer.File_VerNum, fileVer.File_SubVerNum) : ("V" + file.FileLastVerNumStr));

            //替换文件Id
            text = text.Replace("/basic{FileId}", string.Format(" {0} ", file.FileId));
            //替换编辑者人, {"/basic{FileCreateOperator}"
            if (text.IndexOf("/basic{FileCreateOperator}") != -1)
            {
                // The creator lookup is a remote call, made only when the placeholder is present.
                // For an older version it uses that version's creator.
                var det = isFileVer ?
                    RegionApi.GetUserInfo(fileVer.File_CreateOperator, _token) :
                    RegionApi.GetUserInfo(file.FileCreateOperator, _token);
                text = text.Replace("/basic{FileCreateOperator}", det != null ? det.Name : "");
            }
            //替换编辑时间{"/basic{FileCreateTime}"
            text = text.Replace("/basic{FileCreateTime}", isFileVer ? fileVer.File_CreateTime.ToString("yyyy-MM-dd HH:mm:ss") : file.FileCreateTime.ToString("yyyy-MM-dd HH:mm:ss"));

            //替换密级{"/basic{FileSecurityLevel}"
            if (text.IndexOf("/basic{FileSecurityLevel}") > -1)
            {
                // The level name is used only when SecurityLevelId is positive and the lookup
                // returned a name; otherwise the placeholder is blanked. The lookup runs even when
                // the id is 0.
                var secLevel = RegionApi.GetSecLevel(_token, file.SecurityLevelId);
                if (file.SecurityLevelId > 0 && secLevel != null && !string.IsNullOrEmpty(secLevel.SecLevelName))
                {
                    text = text.Replace("/basic{FileSecurityLevel}", secLevel.SecLevelName);
                }
                else
                {
                    text = text.Replace("/basic{FileSecurityLevel}", "");
                }

            }

            //替换修改人{ "/basic{FileModifyOperator}"
            if (text.IndexOf("/basic{FileModifyOperator}") != -1)
            {
                // For an older version, the modifier is that version's creator, looked up by id,
                // and the modify time below is its creation time. For the latest version,
                // FileModifyOperatorName is used.
                if (isFileVer)
                {
                    var det = RegionApi.GetUserInfo(fileVer.File_CreateOperator, _token);
                    text = text.Replace("/basic{FileModifyOperator}", det != null ? det.Name : "");
                }
                else
                {
                    text = text.Replace("/basic{FileModifyOperator}", !string.IsNullOrEmpty(file.FileModifyOperatorName) ? file.FileModifyOperatorName : "");
                }
            }

            //替换修改时间{"/basic{FileModifyTime}"
            text = text.Replace("/basic{FileModifyTime}", isFileVer ? fileVer.File_CreateTime.ToString("yyyy-MM-dd HH:mm:ss") : file.FileModifyTime.ToString("yyyy-MM-dd HH:mm:ss"));
            // Strips leftover /meta placeholders whose ids consist only of the digits 1 to 9.
            // Example: /meta{25} is removed, but /meta{10} is not matched because 0 is outside the
            // class.
            Regex reg = new Regex("/meta{[1-9]+}", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            text = reg.Replace(text, "");

            #region 替换新自定义水印参数信息
            try
            {
                if (FilterContext != null)
                {
                    // Custom parameters are resolved only when FilterContext is set, with its
                    // query parameters passed as ExtraParams. The version id is the given
                    // version's or, without one, the file's latest. An error is logged and the
                    // text built so far is kept.
                    var result = MarkManager.Instance.Process(new ProcessArgs()
                    {
                        OrginText = text,
                        FileId = file.FileId,
                        FileVerId = fileVer != null ? fileVer.File_VerId : file.FileLastVerId,
                        ExtraParams = FilterContext.Queries
                    });

                    text = result;

                }
            }
            catch (Exception e)
            {
                LogManager.Error("waterMarkRepalceApiError:", $"msg:{e}");
            }


            #endregion

            return text;
        }

        /// <summary>
        /// Runs a WatermarkStart over the given config and returns the stream it produces.
        /// </summary>
        private Stream ProcessStart(WatermarkConfig config)
        {
            var waterMarkStart = new WatermarkStart(config);
            var waterMarkStream = waterMarkStart.AddWatermark();
            return waterMarkStream;
        }

        /// <summary>
        /// 替换图片
        /// </summary>
        /// <param name="picture"></param>
        /// <param name="pictureUrl"></param>
        /// <returns></returns>
        public string ReplaceImage(string picture, string pictureUrl, IEDoc2File file, IEDoc2FileVer fileVer)
        {
            // Resolves an image watermark to a local file path. A numeric picture value is treated
            // as a document file id and downloaded through savePic. Otherwise pictureUrl is
            // URL-decoded, filled by ParamReplacer, fetched with RequestImg and cached as a PNG.
            // The result is an empty string on error or when neither value is given, and savePic's
            // null is passed through.
            try
            {
                if (!string.IsNullOrEmpty(picture) && int.TryParse(picture, out var fileid))
                {
                    return savePic(fileid);
                }

                if (!string.IsNullOrEmpty(pictureUrl))
                {
                    pictureUrl = WebUtility.UrlDecode(pictureUrl);
                    pictureUrl = ParamReplacer.Replace(file, fileVer, pictureUrl);
                    //由文本改为图片
                    var stream = RequestImg(pictureUrl);
                    var fileOnlyPath = SavePicturePath(stream, pictureUrl);
                    stream.Dispose();
                    return fileOnlyPath;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("ReplaceImageError:", $"msg:{ex}");
            }

            return "";
        }

        /// <summary>
        /// 通过fileid存储图片
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        private string savePic(int fileid)
        {
            // Downloads the latest version of the document with this id into watercache/images
            // under the app base directory and returns the path. It uses _token, so the entry
            // method must have set it. The result is null when the file is missing, no file agent
            // is available, or anything throws.
            try
            {
                var _eDoc2File = RegionApi.GetDoc2File(_token, fileid, 0);
                if (_eDoc2File == null)
                {
                    WebsiteUtility.Log.Error("file not found");
                    return null;
                }

                var rule = RegionApi.GetDownloadRuleResult(_token, _eDoc2File.FileLastVerId);
                var sp = $"{AppDomain.CurrentDomain.BaseDirectory}wwwroot{Path.DirectorySeparatorChar}external{Path.DirectorySeparatorChar}watercache{Path.DirectorySeparatorChar}images{Path.DirectorySeparatorChar}";
                if (!Directory.Exists(sp))
                {
                    Directory.CreateDirectory(sp);
                }

                // The cache name is the MD5 of the file's size and latest version id combined with
                // its name, followed by the extension. A new version yields a new name, and an
                // existing file is reused without downloading.
                var fileName = Cryptography.MD5Encoding((_eDoc2File.FileCurSize + _eDoc2File.FileLastVerId).ToString() + _eDoc2File.FileName) + _eDoc2File.FileExtName;
                sp += fileName;
                if (File.Exists(sp))
                {
                    return sp;
                }
                // When faDownload is null, it is logged and null is returned before any file is created.
                FAInput input = new FAInput(_eDoc2File.FileLastVerId, FileStorageType.Download, rule, _eDoc2File.FileName);
                IFileAgent faDownload = RegionApi.CreateFileAgent();
                if (faDownload == null)
                {
                    LogManager.Error("waterMarkFA为空", "PrimaryUrl:" + RegionConfig.PrimaryUrl);
                    return null;
                }

                // FileMode.Create happens before the download. A failed download removes the
                // partial file so that a later request downloads it again.
                try
                {
                    using (FileStream fileToSend = new FileStream(sp, FileMode.Create))
                    {
                        // The download blocks on .Result and writes straight into the cache file.
                        // Its region id comes from RegionConfig.CurrentRegion.
                        var result = faDownload.DownloadFileAsync(_token, RegionConfig.CurrentRegion.RegionId, input, fileToSend).Result;
                        if (!result.IsSuccess)
                        {
                            var msg = $"Reason={result.Reason},nResult={result.EDoc2ErrorCode}";
                            LogManager.Error("watermarkSavePicError:", $"msg:{msg}");
                            throw new Exception(msg);
                        }
                    }
                }
                catch
                {
                    if (File.Exists(sp))
                    {
                        File.Delete(sp);
                    }
                    throw;
                }

                return sp;
            }
            catch (Exception ex)
            {
                LogManager.Error("存储水印图出错", "错误内容:" + ex);
                return null;
            }
        }

        /// <summary>
        /// 计算图片存储绝对路径
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileVer"></param>
        /// <returns></returns>
        private string CalculateLocalPicturePath(IEDoc2File file, IEDoc2FileVer fileVer)
        {
            // Builds a cache path under WaterMarkLocalCache.subLocalPath and creates the folder if
            // it is missing. The name is joined by plain concatenation, so subLocalPath has to end
            // with a separator.
            var localPath = WaterMarkLocalCache.subLocalPath;
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            // The name is the MD5 of the version's size and id combined with the file name,
            // followed by the file's extension.
            var fileName = Cryptography.MD5Encoding((fileVer.File_Size + fileVer.File_VerId).ToString() + file.FileName) + file.FileExtName;
            localPath += fileName;
            return localPath;
        }

        /// <summary>
        /// Caches a fetched image as a PNG named by the MD5 of its URL. When that file already
        /// exists it is returned without reading the stream, so each URL is converted only once.
        /// </summary>
        private string SavePicturePath(Stream stream, string name)
        {
            var localPath = WaterMarkLocalCache.subLocalPath;
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            // The name is derived from the URL without the random v parameter, because RequestImg
            // changes only its own copy of the string.
            var fileOnlyName = Cryptography.MD5Encoding(name) + ".png";
            localPath = Path.Combine(localPath, fileOnlyName);
            if (File.Exists(localPath))
                return localPath;
            WatermarkSkia.StreamToPngImage(stream, localPath);
            return localPath;
        }

        /// <summary>
        /// 存储水印图片
        /// </summary>
        /// <param name="file">文件对象</param>
        /// <param name="fileVer">文件版本对象</param>
        /// <param name="stream">水印图流</param>
        /// <returns>水印图存储绝对路径</returns>
        private string SavePictureToLocal(IEDoc2File file, IEDoc2FileVer fileVer, Stream stream)
        {
            // Copies an image stream to the path from CalculateLocalPicturePath unless that file
            // already exists, rewinding first when the stream can seek. The buffer size follows
            // the version's size. The result is null for a null stream or any error.
            try
            {
                if (stream == null) throw new ArgumentNullException(nameof(stream), "requested img stream is null");
                if (stream.CanSeek)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
                var filePath = CalculateLocalPicturePath(file, fileVer);
                if (File.Exists(filePath))
                    return filePath;
                using var fileStream = new FileStream(filePath, FileMode.Create);
                byte[] buffer = new byte[GetbufferSizeLength(fileVer.File_Size)];
                int length = 0;
                while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fileStream.Write(buffer, 0, length);
                }

                return filePath;
            }
            catch (Exception ex)
            {
                LogManager.Error("存储水印图出错", "错误内容:" + ex);
                return null;
            }
        }

        /// <summary>
        /// 输出缓存字节
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public Stream WriteMemory(string filepath)
        {
            // 设置当前流的位置为流的开始
            byte[] bytes = null;
            // Loads the whole file into a new MemoryStream rewound to position 0, or returns null
            // when the file does not exist. The source file is closed when the using block ends.
            if (!File.Exists(filepath))
            {
                return null;
            }

            Stream sourceStream = File.OpenRead(filepath);
            sourceStream.Position = 0;
            int n = 0;
            int bufferSizeLength = GetbufferSizeLength(sourceStream.Length);
            using (sourceStream)
            {
                bytes = new byte[bufferSizeLength];
                MemoryStream outStream = new MemoryStream();
                while ((n = sourceStream.Read(bytes, 0, bufferSizeLength)) > 0)
                {
                    outStream.Write(bytes, 0, n);
                }

                //// 发送流之前设置流的位置为开始位置
                outStream.Position = 0;
                return outStream;
            }
        }

        /// <summary>
        /// Picks a copy buffer size from a length. Above 5,120,000 bytes gives 1,024,000, above
        /// 512,000 gives 102,400, and anything else, including 0, gives 10,240. Example: a
        /// 600,000-byte file uses 102,400.
        /// </summary>
        private int GetbufferSizeLength(Int64 fileLength)
        {
            if (fileLength > 5120000)
            {
                return 1024 * 1000;
            }
            if (fileLength > 512000)
            {
                return 1024 * 100;
            }
            else
            {
                return 10240;
            }
        }
    }
}
