/*
 * Decides how one file version is previewed and fills a PreviewResult for the front end.
 * PreviewLogical first loads the file, its version, two converter lists, any existing conversion
 * record and some flags into this instance's fields through FillEDoc2ConverterList. It then picks
 * a converter for the caller's browser platform and hands over to FindConversion and
 * NewRenderToPage. NewRenderToPage turns the record's state, the file's encryption and deletion
 * state and any decryption need into a controller path, file URLs and extra data. Every helper
 * reads the fields filled by that first call, so PreviewLogical must run before them. For image
 * results it can also set NextLogicalor to an image handler.
 */
using MelvoZa.Api.Document;
using MelvoZa.Common;
using MelvoZa.Conversion;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.Website.Core.OnlineEditing;
using MelvoZa.Website.Core.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 根据不同格式返回对应的viewer处理类
    /// </summary>
    public class ConversionLogicalor : BasePreviewLogicalor
    {
        /// <summary>
        /// ConverterList is the list searched for the current choice (the isCurrent lookups and the
        /// platform pick). AllConverterList is the wider list used as a fallback when the current
        /// list has no match for a record's type. Both are filled by reference in PreviewLogical.
        /// </summary>
        private List<ConverterItem> _converterList;
        private List<ConverterItem> _allConverterList;

        public List<ConverterItem> ConverterList
        {
            // An unset list reads as a fresh empty list, so callers can use Count and Find without
            // null checks.
            get { return _converterList == null ? new List<ConverterItem>() : _converterList; }
        }

        public List<ConverterItem> AllConverterList
        {
            get { return _allConverterList == null ? new List<ConverterItem>() : _allConverterList; }
        }
        /// <summary>
        /// Filled with the other state by FillEDoc2ConverterList in PreviewLogical.
        /// </summary>
        private bool previewByFileId = false;
        private bool isViewDraft = false;
        public override PreviewHandle PreviewContext { get; set; }
        /// <summary>
        /// 文件Id
        /// </summary>
        private IEDoc2File _edoc2File = null;
        /// <summary>
        /// Prefers the file loaded by FillEDoc2ConverterList, then the context's file. It yields 0
        /// when neither is set, and that 0 is passed on to later lookups as is.
        /// </summary>
        public int FileId
        {
            get
            {
                if (this._edoc2File != null)
                {
                    return this._edoc2File.FileId;
                }

                if (this.PreviewContext.EDoc2File != null)
                {
                    return this.PreviewContext.EDoc2File.FileId;
                }

                return 0;
            }
        }

        /// <summary>
        /// Prefers the version loaded by FillEDoc2ConverterList. Otherwise, when the context holds
        /// a file, it reads the context version's id; in any other case it returns 0.
        /// </summary>
        public int FileVerId
        {
            get
            {
                if (this._edoc2FileVer != null)
                {
                    return this._edoc2FileVer.File_VerId;
                }

                if (this.PreviewContext.EDoc2File != null)
                {
                    return this.PreviewContext.EDoc2FileVer.File_VerId;
                }

                return 0;
            }
        }
        /// <summary>
        ///文件版本
        /// </summary>
        private IEDoc2FileVer _edoc2FileVer = null;
        /// <summary>
        /// Filled only through the ref parameters of FillEDoc2ConverterList.
        /// </summary>
        private IEDoc2FileVer _atEDoc2FileVer;
        /// <summary>
        /// The converter the rest of the flow renders with. It is chosen by platform in
        /// PreviewLogical, and NewRenderToPage may replace it with the converter named in the
        /// conversion record.
        /// </summary>
        private ConverterItem currentPreviewConverter;
        public string FilePreviewExt;
        /// <summary>
        /// The existing conversion record for this file version, if any. It comes from
        /// FillEDoc2ConverterList or is fetched later by GetFileConversion for the current
        /// platform.
        /// </summary>
        private IEDoc2FileConversion conversion = null;
        /// <summary>
        /// Request parameters read once at the start of PreviewLogical and used by every later
        /// step, so it is null until that call.
        /// </summary>
        private PreviewParamInfo paramInfo;

        /// <summary>
        /// Returns the first entry in ConverterList whose flag matches the platform: Enabled for
        /// PC, APPEnabled for the phone app, H5Enabled for H5. List order sets precedence, and any
        /// other platform value returns null.
        /// </summary>
        private ConverterItem GetCurrentConverterByPlatform(int browserPlatform)
        {
            ConverterItem c = null;
            if (browserPlatform == WebsiteUtility.PlatformPC)
            {
                c = this.ConverterList.Find(o => o.Enabled);
            }
            else if (browserPlatform == WebsiteUtility.PlatformPnone)
            {
                c = this.ConverterList.Find(o => o.APPEnabled);
            }
            else if (browserPlatform == WebsiteUtility.PlatformH5)
            {
                c = this.ConverterList.Find(o => o.H5Enabled);
            }
            return c;
        }

        /// <summary>
        /// 根据平台及名称获取预览器配置项
        /// </summary>
        /// <param name="browserPlatform"></param>
        /// <param name="conversionType"></param>
        /// <param name="isCurrent"></param>
        /// <returns></returns>
        private ConverterItem GetConverterByConversionType(int browserPlatform, string conversionType, bool isCurrent)
        {
            ConverterItem c = null;
            if (browserPlatform == WebsiteUtility.PlatformPC)
            {
                // With isCurrent, the match also needs the platform's enable flag. Without it, any
                // converter of that type in AllConverterList is accepted whatever its flags, and
                // NewRenderToPage uses this as its fallback. An unknown platform returns null in
                // both cases.
                c = isCurrent ? this.ConverterList.Find(o => o.Enabled && o.Type == conversionType) : this.AllConverterList.Find(o => o.Type == conversionType);
            }
            else if (browserPlatform == WebsiteUtility.PlatformPnone)
            {
                c = isCurrent ? this.ConverterList.Find(o => o.APPEnabled && o.Type == conversionType) : this.AllConverterList.Find(o => o.Type == conversionType);
            }
            else if (browserPlatform == WebsiteUtility.PlatformH5)
            {
                c = isCurrent ? this.ConverterList.Find(o => o.H5Enabled && o.Type == conversionType) : this.AllConverterList.Find(o => o.Type == conversionType);
            }
            return c;
        }

        /// <summary>
        /// 根据平台及插件后缀名称获取预览器配置项
        /// </summary>
        /// <param name="browserPlatform"></param>
        /// <param name="extName"></param>
        /// <param name="isCurrent"></param>
        /// <returns></returns>
        private ConverterItem GetPluginConverterByExtName(int browserPlatform, string extName, bool isCurrent)
        {
            ConverterItem c = null;
            if (browserPlatform == WebsiteUtility.PlatformPC)
            {
                // SupportExts is a comma-separated list, and wrapping both it and the extension in
                // commas makes the match whole-item and case-insensitive. For example, SupportExts
                // "doc,docx" becomes ",doc,docx,", which contains ",docx," but not ",do,". Unlike
                // the type lookup, the fallback over AllConverterList still requires the platform
                // flag and IsPlugin.
                c = isCurrent ? this.ConverterList.Find(o => o.Enabled && o.IsPlugin && ("," + o.SupportExts + ",").Contains("," + extName + ",", StringComparison.OrdinalIgnoreCase)) : this.AllConverterList.Find(o => o.Enabled && o.IsPlugin && ("," + o.SupportExts + ",").Contains("," + extName + ",", StringComparison.OrdinalIgnoreCase));
            }
            else if (browserPlatform == WebsiteUtility.PlatformPnone)
            {
                c = isCurrent ? this.ConverterList.Find(o => o.APPEnabled && o.IsPlugin && ("," + o.SupportExts + ",").Contains("," + extName + ",", StringComparison.OrdinalIgnoreCase)) : this.AllConverterList.Find(o => o.APPEnabled && o.IsPlugin && ("," + o.SupportExts + ",").Contains("," + extName + ",", StringComparison.OrdinalIgnoreCase));
            }
            else if (browserPlatform == WebsiteUtility.PlatformH5)
            {
                c = isCurrent ? this.ConverterList.Find(o => o.H5Enabled && o.IsPlugin && ("," + o.SupportExts + ",").Contains("," + extName + ",", StringComparison.OrdinalIgnoreCase)) : this.AllConverterList.Find(o => o.H5Enabled && o.IsPlugin && ("," + o.SupportExts + ",").Contains("," + extName + ",", StringComparison.OrdinalIgnoreCase));
            }

            return c;
        }

        /// <summary>
        /// 获取当前预览器应该的转化状态
        /// </summary>
        /// <param name="edoc2FileConversionList">当前已有的预览转化记录</param>
        /// <param name="conversionType"></param>
        /// <returns></returns>
        private int GetCurrentSystemType(List<IEDoc2FileConversion> edoc2FileConversionList, string conversionType)
        {
            // With no converter chosen there is nothing to record, so None is returned and
            // AddConversionInfo skips the write.
            if (this.currentPreviewConverter == null)
            {
                return (int)ClientDevice.None;
            }

            // Builds a ClientDevice bit mask of platforms where the converter is enabled but no
            // record of the same type (compared case-insensitively) already has that platform's
            // bit. Example: a converter enabled for PC and H5 plus an existing record of that type
            // with SystemType PC gives only the H5 bit. A null list counts as no records, so every
            // enabled platform's bit is set.
            int i = 0;
            if (this.currentPreviewConverter.Enabled)
            {
                if (edoc2FileConversionList == null ||
                    !edoc2FileConversionList.Exists(o => o.ConversionType.Equals(conversionType, StringComparison.OrdinalIgnoreCase) && (o.SystemType & (int)ClientDevice.PC) == (int)ClientDevice.PC))
                {
                    i |= (int)ClientDevice.PC;
                }
            }
            if (this.currentPreviewConverter.APPEnabled)
            {
                if (edoc2FileConversionList == null ||
                    !edoc2FileConversionList.Exists(o => o.ConversionType.Equals(conversionType, StringComparison.OrdinalIgnoreCase) && (o.SystemType & (int)ClientDevice.Phone) == (int)ClientDevice.Phone))
                {
                    i |= (int)ClientDevice.Phone;
                }
            }
            if (this.currentPreviewConverter.H5Enabled)
            {
                if (edoc2FileConversionList == null ||
                    !edoc2FileConversionList.Exists(o => o.ConversionType.Equals(conversionType, StringComparison.OrdinalIgnoreCase) && (o.SystemType & (int)ClientDevice.H5) == (int)ClientDevice.H5))
                {
                    i |= (int)ClientDevice.H5;
                }
            }
            return i;
        }

        /// <summary>
        /// Writes a conversion record for the current version, covering only the platforms
        /// GetCurrentSystemType still reports as missing. It needs currentPreviewConverter and
        /// PreviewContext.EDoc2FileVer to be set. It returns UpdateFileConversion's result, and
        /// NewRenderToPage shows the waiting page only when that result is 0.
        /// </summary>
        private int AddConversionInfo(int conversionState, bool isPreview)
        {
            // Stays 1 when no platform needs a record, so the caller does not switch to the
            // waiting page.
            int completedFlag = 1;
            int fileId = this.FileId;
            // The version id and extension come from the context's version, while FileId may come
            // from the file loaded by FillEDoc2ConverterList.
            int fileVerId = this.PreviewContext.EDoc2FileVer.File_VerId;
            string fileVerExtName = this.PreviewContext.EDoc2FileVer.File_VerExtName;
            string conversionType = this.currentPreviewConverter.Type;
            // Fetches the records for every platform, so platforms already covered by another
            // record are left out of the new one.
            List<IEDoc2FileConversion> edoc2FileConversionList = WebsiteUtility.Instance.ConversionManagement.GetAllPlatformFileConversions(fileId, fileVerId);

            int currentSystemType = this.GetCurrentSystemType(edoc2FileConversionList, conversionType);
            // Writes only when at least one platform bit is left; the new record starts with empty
            // paths, an empty error, zero length, and no child or paging flags.
            if (currentSystemType > (int)ClientDevice.None)
            {
                EDoc2FileConversionInfo newEdoc2FileConversionInfo = new EDoc2FileConversionInfo();
                newEdoc2FileConversionInfo.FileVerId = fileVerId;
                newEdoc2FileConversionInfo.FileExtName = fileVerExtName;
                newEdoc2FileConversionInfo.ConversionDirId = this.PreviewContext.EDoc2FileVer.Dir_Id;
                newEdoc2FileConversionInfo.ConversionState = conversionState;
                newEdoc2FileConversionInfo.ConversionType = conversionType;
                newEdoc2FileConversionInfo.PreviewPath = "";
                newEdoc2FileConversionInfo.ThumbnailPath = "";
                newEdoc2FileConversionInfo.ConversionError = "";
                newEdoc2FileConversionInfo.ConvFileLength = 0;
                newEdoc2FileConversionInfo.FileId = this.FileId;
                newEdoc2FileConversionInfo.SystemType = currentSystemType;
                newEdoc2FileConversionInfo.IsUseStorage = 1;
                newEdoc2FileConversionInfo.HaveChild = (int)EnumBoolean.False;
                newEdoc2FileConversionInfo.IsPaging = (int)EnumBoolean.False;
                completedFlag = WebsiteUtility.Instance.ConversionManagement.UpdateFileConversion(newEdoc2FileConversionInfo, isPreview);
            }
            return completedFlag;
        }

        /// <summary>
        /// 下一级处理
        /// </summary>
        public override IPreviewLogicalor NextLogicalor { get; set; }
        /// <summary>
        /// 预览处理
        /// </summary>
        /// <param name="previewResult"></param>
        /// <returns></returns>
        public override PreviewResult PreviewLogical(PreviewResult previewResult)
        {
            // Must come first, because FillEDoc2ConverterList and every later step read paramInfo.
            this.paramInfo = PreviewContext.GetPreviewParam();
            if (previewResult.data == null)
            {
                previewResult.data = new PreviewPara();
            }
            // Loads the file, version, both converter lists, the earlier version field, the
            // existing record and two flags by reference into this instance. A non-zero result or
            // an empty current list is handled as a failed load.
            int intResult = WebsiteUtility.Instance.ConversionManagement.FillEDoc2ConverterList(paramInfo, ref this._edoc2File, ref this._edoc2FileVer, ref this._converterList, ref this._allConverterList, ref this._atEDoc2FileVer, ref this.conversion, ref this.previewByFileId, ref this.isViewDraft);
            if (intResult != 0 || this.ConverterList.Count == 0)
            {
                WebsiteUtility.Log.Error("FillEDoc2ConverterList intResult = " + intResult);
                if (this.conversion != null)
                {
                    this.ConverterList.Add(this.AllConverterList.Find(o => o.Type == this.conversion.ConversionType)); //转化记录的预览器已经被管理员禁用， 但是需要首先保证转化记录到预览器的映射关系，不影响之前转化过的文件的重复利用。 
                }
                else
                {
                    // Without a record there is nothing to fall back on, so the handler stops with
                    // status "error" and does not render.
                    previewResult.status = "error";
                    return previewResult;
                }
            }
            // Keeps a converter that is already chosen, so a repeat call on the same instance does
            // not reselect; otherwise it picks by platform flag.
            if (this.currentPreviewConverter == null)
            {
                this.currentPreviewConverter = GetCurrentConverterByPlatform(paramInfo.BrowserPlatform);
            }

            // Plugins, the PdfJs and Text converters, and extensions listed in NotConvertExtNames
            // are shown from the raw file, so NewRenderToPage skips the conversion-record flow.
            // Example: NotConvertExtNames "txt,log" and extension "log" match as ",log," inside
            // ",txt,log,".
            if (this.currentPreviewConverter != null && (this.currentPreviewConverter.IsPlugin ||
                this.currentPreviewConverter.Type == "PdfJsConverter" ||
                this.currentPreviewConverter.Type == "TextConverter" ||
                ("," + paramInfo.NotConvertExtNames + ",").IndexOf("," + this.PreviewContext.EDoc2FileVer.File_VerExtName + ",", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                paramInfo.IsNotConvert = true;
            }

            if (previewResult.data == null)
            {
                previewResult.data = new PreviewPara();
            }
            // Exposes the record on the context before rendering, so later steps of the chain see
            // the same record.
            PreviewContext.Conversion = this.conversion;
            previewResult = this.FindConversion(paramInfo.ShareCode, paramInfo.Code, previewResult);
            // Render is skipped while the file waits for conversion. A render exception is logged
            // to both logs, and the result is still returned unchanged.
            if (previewResult.data.controller != "preview/controllers/status/waittingpreview")
            {
                try
                {
                    base.Render(currentPreviewConverter, paramInfo.NotConvertExtNames);
                }
                catch (Exception ex)
                {
                    LogManager.Error("base.Render() = ", ex.Message + Environment.NewLine + ex.StackTrace, null);
                    WebsiteUtility.Log.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            return previewResult;
        }
        /// <summary>
        /// When no record is loaded and a message id is present, one is looked up by file, version
        /// and platform. The result is marked "error" in both cases, but NewRenderToPage still runs
        /// and sets the status it reaches. The version id here comes from PreviewContext.FileVer,
        /// not EDoc2FileVer, and paramInfo must already be set by PreviewLogical.
        /// </summary>
        public PreviewResult FindConversion(string shareCode, string publishCode, PreviewResult previewResult)
        {
            if (this.conversion == null)
            {
                if (paramInfo.MsgId > 0)
                {
                    this.conversion = WebsiteUtility.Instance.ConversionManagement.GetFileConversion(this.FileId, this.PreviewContext.FileVer.File_VerId, paramInfo.BrowserPlatform);
                }
                WebsiteUtility.Log.Error(string.Format("conversion is null, fileId:{0},fileVerId:{1}", this.FileId, this.PreviewContext.FileVer.File_VerId));
                previewResult.status = "error";
                previewResult.errorMsg = "conversion is null";
            }
            previewResult = this.NewRenderToPage(shareCode, publishCode, previewResult);
            return previewResult;
        }

        /// <summary>
        /// 重新渲染文件
        /// </summary>
        /// <param name="previewResult"></param>
        /// <returns></returns>
        private PreviewResult NewRenderToPage(string shareCode, string publishCode, PreviewResult previewResult)
        {
            // Chooses the controller in priority order: encrypted, decryption frozen or applied,
            // deleted, publish preview limit, no converter, then the conversion record. It then
            // fills URLs and extra data for that controller and stamps the common file fields with
            // status "ok".
            string fileExtName = this.PreviewContext.EDoc2FileVer.File_VerExtName;
            // Fails early when the current list is empty or when no configured converter lists
            // this file's extension, using the same comma wrapping as the plugin lookup.
            if ((ConverterList == null || ConverterList.Count < 1) || (AllConverterList == null || AllConverterList.Count(c => !string.IsNullOrEmpty(c.SupportExts) && ("," + c.SupportExts + ",").IndexOf("," + fileExtName + ",", StringComparison.OrdinalIgnoreCase) >= 0) < 1))
            {
                previewResult.status = "fail";
                previewResult.errorMsg = "failure";
                return previewResult;
            }
            bool isDecryption = false;  // 解密与预览共用一个AppFabric区域，防止出现只解密，AppFabric中的加密文件被AF删除数据但解密表还在的情况
            string strController = string.Empty;  // 文件预览链接
            bool morePublishPreviewTime = false;
            // Checked only for published links; a true result selects the morepreviewTime status
            // page below.
            if (!string.IsNullOrEmpty(publishCode))
            {
                morePublishPreviewTime = WebsiteUtility.Instance.DocumentManagement.MorePublishPreviewTime(publishCode, this.FileId);
            }
            // The EDoc2File state checks come before any converter logic, so an encrypted,
            // decrypting or deleted file never reaches the conversion flow.
            if (this.PreviewContext.EDoc2File != null && this.PreviewContext.EDoc2File.FileState == (int)FileStates.ENCRYPTED)
            {
                strController = "preview/controllers/status/unprepared";
            }
            else if (this.PreviewContext.EDoc2File != null && (this.PreviewContext.EDoc2File.FileState == (int)FileStates.DECRYPT_FREEZE || this.PreviewContext.EDoc2File.FileState == (int)FileStates.DECRYPT_APPLIED))
            {
                strController = "preview/controllers/status/unfiledecryption";
            }
            else if (this.PreviewContext.EDoc2File != null && this.PreviewContext.EDoc2File.IsDeleted)
            {
                strController = "preview/controllers/status/unfileremoved";
            }
            else if (morePublishPreviewTime)
            {
                strController = "preview/controllers/status/morepreviewTime";
            }
            else if (this.currentPreviewConverter == null)
            {
                // Returns without the common file fields or the URL parameters, unlike the normal
                // path.
                previewResult.status = "fail";
                previewResult.errorMsg = "failure";
                previewResult.data.controller = "preview/controllers/status/viewernofound";
                return previewResult;
            }
            else
            {
                //每次执行都 预览转化记录，尽量情况一下状态，保证运行期间预览转化记录状态能准确变化。
                if (!this.paramInfo.IsNotConvert)
                {
                    // There is no record yet, so one is looked up for this platform, and finding
                    // one here selects the error page. Otherwise a WaittingPreview record is
                    // written. Only a 0 result from that write selects the waiting page; any other
                    // result leaves the controller empty, which later becomes the error page.
                    if (this.conversion == null)
                    {
                        this.conversion = WebsiteUtility.Instance.ConversionManagement.GetFileConversion(this.FileId, this.PreviewContext.FileVer.File_VerId, paramInfo.BrowserPlatform);
                        if (this.conversion != null)
                        {
                            strController = "preview/controllers/status/previewerror";
                        }
                        else
                        {
                            if (this.AddConversionInfo((int)PreviewConversionStates.WaittingPreview, true) == 0)
                            {
                                strController = "preview/controllers/status/waittingpreview";
                            }
                        }

                    }
                    else
                    {
                        //预览转化记录存在转化信息， 根据转化预览器读取出预览器
                        int conversionState = this.conversion.ConversionState;
                        // Image records are kept out of the pending branch and always go to the
                        // ready branch, whatever their state.
                        bool isImageConverter = "ImageConverter".Equals(this.conversion.ConversionType);
                        // The pending states are the WaittingPreview to WaittingConversion range,
                        // plus ConversionFailed and FileConverting. The range test depends on the
                        // numeric order of PreviewConversionStates.
                        if (((conversionState >= (int)PreviewConversionStates.WaittingPreview && conversionState <= (int)PreviewConversionStates.WaittingConversion) || conversionState == (int)PreviewConversionStates.ConversionFailed || conversionState == (int)PreviewConversionStates.FileConverting) && !isImageConverter)
                        {
                            // A stored, paged record with child parts and at least two pages can
                            // be opened while still converting. It uses the record's converter:
                            // first the enabled one of that type, then any of that type. If
                            // neither exists, the controller stays empty and the error page
                            // follows.
                            if (this.conversion.IsUseStorage == (int)EnumBoolean.True
                                && this.conversion.HaveChild == (int)EnumBoolean.True
                                && this.conversion.IsPaging == (int)EnumBoolean.True
                                && this.conversion.PageCount >= 2)
                            {
                                this.currentPreviewConverter = GetConverterByConversionType(paramInfo.BrowserPlatform, this.conversion.ConversionType, true);
                                if (this.currentPreviewConverter == null)
                                {
                                    this.currentPreviewConverter = GetConverterByConversionType(paramInfo.BrowserPlatform, this.conversion.ConversionType, false);
                                }
                                strController = this.currentPreviewConverter != null ? this.currentPreviewConverter.PreviewCtrlUri : string.Empty;
                            }
                            else
                            {
                                // Otherwise the waiting page is shown, and the record is moved
                                // ahead through JumpFileConversion. This uses the context
                                // version's id, or the file's last version id when the context has
                                // no version.
                                strController = "preview/controllers/status/waittingpreview";
                                if (this.conversion.ConversionState >= (int)PreviewConversionStates.WaittingPreview)
                                {
                                    if (this.PreviewContext.EDoc2FileVer != null)
                                    {
                                        int fileVerId = this.PreviewContext.EDoc2FileVer.File_VerId;
                                        WebsiteUtility.Instance.ConversionManagement.JumpFileConversion(fileVerId, this.paramInfo.BrowserPlatform);
                                    }
                                    else
                                    {
                                        int fileLastVerId = this.PreviewContext.EDoc2File.FileLastVerId;
                                        WebsiteUtility.Instance.ConversionManagement.JumpFileConversion(fileLastVerId, this.paramInfo.BrowserPlatform);
                                    }
                                }
                            }
                        }
                        else if (isImageConverter || conversionState == 1 || conversionState == (int)PreviewConversionStates.FileConverted)
                        {
                            //处理图片预览器在转换过程中 版本迭代，导致 已经生成的图片没有相应值
                            if (isImageConverter && (conversionState == (int)PreviewConversionStates.WaittingPreview || conversionState == (int)PreviewConversionStates.WaittingConversion))
                            {
                                // Image records still in a waiting state are set to FileConverting
                                // for this platform before rendering.
                                WebsiteUtility.Instance.ConversionManagement.UpdateFileConversionState(this.conversion.FileVerId, (int)PreviewConversionStates.FileConverting, paramInfo.BrowserPlatform);
                            }

                            // The same two-step lookup by the record's type. A plugin converter is
                            // never adopted, so the platform choice stays current and its
                            // controller is used.
                            ConverterItem converter = GetConverterByConversionType(paramInfo.BrowserPlatform, this.conversion.ConversionType, true);
                            if (converter == null)
                            {
                                converter = GetConverterByConversionType(paramInfo.BrowserPlatform, this.conversion.ConversionType, false);
                            }
                            // If the record's conversion type matches no configured converter at
                            // all, no controller is chosen and the error page is shown.
                            if (converter != null && !converter.IsPlugin) //插件预览时不指定转换器
                            {
                                this.currentPreviewConverter = converter;
                            }
                            strController = converter != null && this.currentPreviewConverter != null ? this.currentPreviewConverter.PreviewCtrlUri : string.Empty;
                        }
                        else
                        {
                            // Any other state, including values outside the listed ranges, shows
                            // the error page unless the record is Unauthorized.
                            if (conversionState == (int)PreviewConversionStates.Unauthorized)
                            {
                                strController = "preview/controllers/status/unauthorized";
                            }
                            else
                            {
                                strController = "preview/controllers/status/previewerror";
                            }
                        }
                    }
                }
                else
                {
                    // Files that are not converted point straight at the raw data and report
                    // FileConverted, so the client renders them at once. This path needs a chosen
                    // converter and a non-null EDoc2File.
                    previewResult.data.fileUrl = this.PreviewContext.FileRawDataUrl;
                    strController = this.currentPreviewConverter.PreviewCtrlUri;
                    previewResult.data.conversionState = (int)PreviewConversionStates.FileConverted;
                    

                    // Thumbnails and extract info are requested for every raw-viewed file, except
                    // files directly under the top attachment folder and compressed views.
                    if (this.PreviewContext.EDoc2File.ParentFolderId != WebsiteUtility.Instance.TopAttachFolderId && !this.PreviewContext.IsViewCompressed)
                    {
                        WebsiteUtility.Instance.ConversionManagement.AddThumbnailAndExtractInfo(this.PreviewContext.DownloadRuleInfo.RegionId, this.PreviewContext.EDoc2FileVer.File_Id, this.PreviewContext.EDoc2FileVer.File_VerId, fileExtName, false);
                    }

                }

                #region 文件解密
                // Decryption runs after the controller is chosen and can override it with the
                // waiting-for-decryption page.
                if (WebsiteUtility.Instance.FileDecryptManagement.IsEnableDecryption())
                {
                    // Looks up a stored decryption record for this version. Without one,
                    // VerifyFileEncrypted decides whether decryption is needed and, if so, inserts
                    // a record. An existing record always counts as needing decryption.
                    FileDecryptInfo info = WebsiteUtility.Instance.FileDecryptManagement.GetDecryptFile(this.FileVerId);
                    System.Console.WriteLine("文件解密表的存储信息：" + JsonHelper.JsonSerialize(info));

                    // 不存在则解密后存储接口调取，创建一条解密存储记录，如果是 大厅加密文件且上下文确实在大厅， 不判断 

                    RegionTypes regionType = PreviewContext.DownloadRuleInfo.RegionType;
                    if (info == null)
                    {
                        isDecryption = WebsiteUtility.Instance.FileDecryptManagement.VerifyFileEncrypted(this.FileVerId, this.FileId, this.PreviewContext.EDoc2FileVer.File_VerName, PreviewContext.DownloadRuleInfo.RegionId, regionType);
                        if (isDecryption)
                        {
                            WebsiteUtility.Instance.FileDecryptManagement.Insert(this.FileVerId, PreviewContext.DownloadRuleInfo.RegionId, this.PreviewContext.EDoc2FileVer.File_VerName);
                        }
                    }
                    else
                    {
                        // 文件解密记录[如存在将在 Expire时间内，获取到的解密文件都会保存于History]
                        // 场景: 一份加密文件文件大厅被禁下载，系统区域存在解密记录； 用追加公文，挂载此文件，点击加密文件，系统会追加新的文件解密记录。 
                        isDecryption = true;
                    }

                    if (isDecryption)
                    {
                        // Decryption starts again unless the record already reports Success, and a
                        // freshly inserted record always starts it. A non-zero service code
                        // deletes the record and throws, so the caller gets an exception instead
                        // of a result.
                        if (info == null || info.DecryptState != fileDecryptState.Success)
                        {
                            System.Console.WriteLine($"文件{this.FileVerId}，RegionId={this.PreviewContext.DownloadRuleInfo.RegionId}，type={regionType.ToString()}");
                            int code = WebsiteUtility.Instance.FileDecryptManagement.StartDecryption(this.FileVerId, this.FileId, this.PreviewContext.EDoc2FileVer.File_VerName, DecryptRedisType.PreviewDecrypt, PreviewContext.DownloadRuleInfo.RegionId, regionType);
                            if (code != 0)
                            {
                                WebsiteUtility.Instance.FileDecryptManagement.DeleteDecryptFile(this.FileVerId);
                                throw new System.Exception("Failed to call decryption service");
                            }
                            previewResult.data.fileUrl = PreviewContext.FileRawDataUrl;
                            strController = "preview/controllers/status/waittingdecrypt";
                        }
                    }
                }
                #endregion

                // Any branch that left the controller empty ends on the error page.
                if (string.IsNullOrEmpty(strController))
                {
                    strController = "preview/controllers/status/previewerror";
                }
            }
            // Stored now, but the image branch below may still overwrite it with a status page.
            previewResult.data.controller = strController;

            switch (strController)
            {
                case "preview/controllers/imageviewer/imageviewer":
                    // For an extension in NotConvertExtNames the original file is used; otherwise
                    // the converted image is found by the record's key and file extension. With
                    // neither, break leaves fileUrl unset and skips the DisablePhoto handling.
                    if (("," + paramInfo.NotConvertExtNames + ",").IndexOf("," + fileExtName + ",", StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        previewResult.data.fileUrl = this.PreviewContext.PreviewOrginUrl;
                    }
                    else if (this.conversion != null)
                    {
                        previewResult.data.fileUrl = this.PreviewContext.PreviewImageUrl(this.conversion.ConversionFileKey, Path.GetExtension(this.conversion.ConversionFileName));
                        previewResult.data.imageSize = this.conversion.ImageSize;
                        previewResult.data.conversionState = this.conversion.ConversionState;
                    }
                    else
                    {
                        break;
                    }

                    // DisablePhoto starts from the environment variable. A query value that parses
                    // as a bool overrides it, and it is forced on when the platform's converter is
                    // TiffPdfJsConverter.
                    bool disablePhoto = PageHelper.GetStringValue(Environment.GetEnvironmentVariable("DisablePhoto"), false);
                    var value = PreviewContext.Request.Query["DisablePhoto"];
                    ConverterItem config;
                    bool b;
                    if (!string.IsNullOrWhiteSpace(value) && bool.TryParse(value, out b))
                    {
                        disablePhoto = b;
                    }
                    config = this.GetCurrentConverterByPlatform(paramInfo.BrowserPlatform);
                    if (config != null && config.Type.Equals("TiffPdfJsConverter", StringComparison.OrdinalIgnoreCase))
                    {
                        disablePhoto = true;
                    }

                    // If a strategy rule matches and photos are allowed, ImageLogicalor becomes
                    // the next step of the chain. With photos disabled and the record pending or
                    // failed, the waiting page is shown instead. No matching rule shows the error
                    // page.
                    if (WebsiteUtility.Instance.ConversionManagement.ConversionStrategyConfigExistRule(PreviewContext.EDoc2File.FileExtName, PreviewContext.EDoc2FileVer.File_Size, PreviewContext.EDoc2File.FilePath, false))
                    {
                        if (!disablePhoto)
                        {
                            this.NextLogicalor = new ImageLogicalor();
                        }
                        else if (this.conversion != null && (this.conversion.ConversionState == (int)PreviewConversionStates.FileConverting || this.conversion.ConversionState == (int)PreviewConversionStates.WaittingPreview || this.conversion.ConversionState == (int)PreviewConversionStates.ConversionFailed))
                        {
                            strController = "preview/controllers/status/waittingpreview";
                            previewResult.data.controller = strController;
                        }
                    }
                    else
                    {
                        strController = "preview/controllers/status/previewerror";
                        previewResult.data.controller = strController;
                    }
                    // Sent to the client in every case that reaches here, including error and
                    // waiting pages.
                    previewResult.data.DisablePhoto = disablePhoto;
                    break;
                case "preview/controllers/htmlviewer/htmlviewer":
                case "preview/controllers/textviewer/textviewer":
                    // Records of other converter types are served from raw data. Text or HTML
                    // conversions, and the case with no record, use the original text URL.
                    if (this.conversion != null && conversion.ConversionType != "TextConverter" && conversion.ConversionType != "HTMLConverter")
                    {
                        previewResult.data.fileUrl = this.PreviewContext.FileRawDataUrl;
                    }
                    else
                    {
                        previewResult.data.fileUrl = this.PreviewContext.PreviewTextOrginUrl;
                    }
                    break;
                case "preview/controllers/ofdviewer/ofdviewer":
                    // Same rule as the text viewers, but falls back to the byte form of the
                    // original text URL.
                    if (this.conversion != null && conversion.ConversionType != "TextConverter" && conversion.ConversionType != "HTMLConverter")
                    {
                        previewResult.data.fileUrl = this.PreviewContext.FileRawDataUrl;
                    }
                    else
                    {
                        previewResult.data.fileUrl = this.PreviewContext.PreviewTextOrginByteUrl;
                    }
                    break;
                case "preview/controllers/owaviewer/owaviewer":
                    // Online-editing controllers need a token and extension data from the editing
                    // service. A non-zero return fails the whole preview before URLs and common
                    // fields are filled.
                    string token = this.GetToken();
                    if (0 != OOSManager.Instance.GetOOSExtData(token, this.PreviewContext.DownloadRuleInfo.RegionId, this.PreviewContext.AbsoluteUrl, this.PreviewContext.DownloadRuleInfo.StorageId, this.FileId, this.FileVerId, shareCode, publishCode, this.currentPreviewConverter, isDecryption, out bool canedit, out string extData))
                    {
                        previewResult.status = "fail";
                        previewResult.errorMsg = "failure";
                        return previewResult;
                    }
                    previewResult.data.canEdit = canedit;
                    previewResult.data.extData = extData;
                    break;
                case "preview/controllers/webofficeviewer/webofficeviewer":
                    string token1 = this.GetToken();
                    // Passes both the context's version id and FileVerId, which can differ when
                    // FillEDoc2ConverterList loaded another version.
                    if (0 != OnlyOfficeManager.Instance.GetWebOfficeExtData(token1, this.PreviewContext.DownloadRuleInfo.RegionId, this.PreviewContext.AbsoluteUrl, this.PreviewContext.DownloadRuleInfo.StorageId, this.FileId, this.PreviewContext.FileVerId, this.FileVerId, shareCode, publishCode, this.currentPreviewConverter, isDecryption, out bool canedit1, out string extData1))
                    {
                        previewResult.status = "fail";
                        previewResult.errorMsg = "failure";
                        return previewResult;
                    }
                    previewResult.data.canEdit = canedit1;
                    previewResult.data.extData = extData1;
                    break;
                case "preview/controllers/tiffviewer/tiffviewer":
                    previewResult.data.fileUrl = this.PreviewContext.PreviewOrginUrl;
                    break;
                default:
                    // The other controllers need a record. Without one, only non-converted files
                    // get the original URL, so fileUrl can stay empty and no URL parameters are
                    // added.
                    if (this.conversion != null)
                    {
                        switch (strController)
                        {
                            case "preview/controllers/audioviewer/audioviewer":
                                // .mp3 files, compared in lower case, play from the original URL;
                                // other audio plays from raw data.
                                previewResult.data.fileUrl = conversion.FileExtName.ToLower() == ".mp3" ? this.PreviewContext.PreviewOrginUrl : this.PreviewContext.FileRawDataUrl;
                                break;
                            case "preview/controllers/videoviewer/videoviewer":
                                // An .mp4 with no converted file key plays from the original; any
                                // other video uses the raw data URL.
                                if (conversion.FileExtName.ToLower() == ".mp4" && string.IsNullOrEmpty(conversion.ConversionFileKey))
                                {
                                    previewResult.data.fileUrl = this.PreviewContext.PreviewOrginUrl;
                                }
                                else
                                {
                                    previewResult.data.fileUrl = this.PreviewContext.FileRawDataUrl;
                                }

                                break;
                            case "preview/controllers/cadviewer/cadviewer":
                                // The defaults are 12 MB for PC and 5 MB for mobile, in bytes. A
                                // positive integer attribute in MB overrides each one. Example:
                                // PCSizeLimit "20" gives 20 * 1024 * 1024 = 20971520, sent as
                                // extData "20971520|5242880". This branch reads
                                // currentPreviewConverter.ExtraAttributes, so a chosen converter
                                // is required.
                                long PCSizeLimit = 12 * 1024 * 1024;
                                long MobileSizeLimit = 5 * 1024 * 1024;
                                // cad 预览器 附加属性
                                ExtraAttribute attr1 = currentPreviewConverter.ExtraAttributes.FirstOrDefault(a => a.Name == "PCSizeLimit");
                                ExtraAttribute attr2 = currentPreviewConverter.ExtraAttributes.FirstOrDefault(a => a.Name == "MobileSizeLimit");

                                int pcLimit;
                                

                                if (attr1 != null && int.TryParse(attr1.Value, out pcLimit) && pcLimit > 0)
                                {
                                    PCSizeLimit = pcLimit * 1024 * 1024;
                                }
                                int mobileLimit;

                                if (attr2 != null && int.TryParse(attr2.Value, out mobileLimit) && mobileLimit > 0)
                                {
                                    MobileSizeLimit = mobileLimit * 1024 * 1024;
                                }
                                previewResult.data.extData = string.Format("{0}|{1}", PCSizeLimit, MobileSizeLimit);

                                previewResult.data.fileUrl = this.PreviewContext.FileRawDataUrl;
                                break;
                            default:
                                previewResult.data.fileUrl = this.PreviewContext.FileRawDataUrl;
                                break;
                        }
                        // Every record-backed controller also gets the converted file key, the
                        // extension of the converted file name, and the record state.
                        previewResult.data.convKey = this.conversion.ConversionFileKey;
                        previewResult.data.convType = Path.GetExtension(this.conversion.ConversionFileName);
                        previewResult.data.conversionState = this.conversion.ConversionState;
                    }
                    else if (paramInfo.IsNotConvert)
                    {
                        previewResult.data.fileUrl = this.PreviewContext.PreviewOrginUrl;
                    }
                    break;
            }
            if (strController == "preview/controllers/owaviewer/owaviewer" || strController == "preview/controllers/webofficeviewer/webofficeviewer")
            {
                previewResult.data.convType = "";  // 在线编辑情况，需要传空值，避免owaviewer 被 大厅预览进行替换
            }
            if (strController == "preview/controllers/videoviewer/videoviewer")
            {
                // Video always gets the VideoConverter config's OnlineEditing value as extData,
                // replacing any earlier extData.
                WebsiteUtility.Instance.ConversionManagement.GetConfigItem("VideoConverter", out var config);
                previewResult.data.extData = config.OnlineEditing.ToString();
            }

            // Parameters are always joined with "&", never "?". A share code also adds the current
            // user's cookie token, and browserPlatform is added last. Example: share "abc" on
            // platform 1 appends "&shareCode=abc&curcookietoken=<token>&browserPlatform=1".
            if (!string.IsNullOrEmpty(previewResult.data.fileUrl))
            {
                if (!string.IsNullOrWhiteSpace(shareCode))
                {
                    previewResult.data.fileUrl += "&shareCode=" + shareCode + "&curcookietoken=" +
                                                  WebsiteUtility.CurrentUserCookieToken;
                }

                if (!string.IsNullOrWhiteSpace(publishCode))
                {
                    previewResult.data.fileUrl += "&publishCode=" + publishCode;
                }

                previewResult.data.fileUrl += string.Format("&browserPlatform={0}", this.paramInfo.BrowserPlatform);
            }

            // Only paths that reach here get these common fields, because early returns leave them
            // unset. EDoc2File must be non-null at this point.
            previewResult.data.baseUrl = this.PreviewContext.DownloadRuleInfo.RegionUrl;
            previewResult.data.parentFolderId = this.PreviewContext.EDoc2File.ParentFolderId;
            previewResult.data.fileId = this.FileId;
            previewResult.data.fileVerId = this.FileVerId;
            // Falls back to the last version's extension when the file's own extension is empty.
            previewResult.data.fileExtName = string.IsNullOrEmpty(this.PreviewContext.EDoc2File.FileExtName) ? this.PreviewContext.EDoc2File.FileLastVerExtName : this.PreviewContext.EDoc2File.FileExtName;
            previewResult.data.fileName = this.PreviewContext.EDoc2File.FileName;
            previewResult.data.fileState = this.PreviewContext.EDoc2File.FileState;
            previewResult.status = "ok";
            previewResult.errorMsg = "success";
            return previewResult;
        }

        /// <summary>
        /// Asks the organization service for an attached token. A failure is rethrown as a new
        /// exception carrying only the message, and an empty result falls back to the request's
        /// "token" value.
        /// </summary>
        private string GetToken()
        {
            string token = "";
            try
            {
                token = WebsiteUtility.Instance.OrgnizationManagement.GenerateAttachedToken(token);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("GenerateAttachedToken fail,ex.Message" + ex.Message);
            }

            if (String.IsNullOrEmpty(token))
            {
                token = PageHelper.GetRequestValueExA("token");
            }

            return token;
        }
    }
}
