using System;
using System.Collections.Generic;
using MelvoZa.Api.Region;
using MelvoZa.Conversion;
using MelvoZa.Document;
using MelvoZa.RuleStorageService;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// A preview request (values fileId, fileVerId, atFileVerId, code, shareCode, msgId, browserPlatform and the
    /// user's token): the file and version it shows, and the addresses its viewer reads them from. PreviewLogicals
    /// runs its chain of steps while none fails.
    /// </summary>
    public abstract class PreviewHandle
    {
        private IEDoc2File edoc2File;
        private IEDoc2FileVer edoc2FileVer;
        private RuleStorageResult downloadRuleInfo;
        private PreviewParamInfo paramInfo;

        public HttpRequest Request { get; set; }

        public List<IPreviewLogicalor> PreviewLogicalors { get; set; }

        /// <summary>
        /// The address of this server, which the file addresses are built on.
        /// </summary>
        public string AbsoluteUrl { get; set; }

        public IEDoc2FileConversion Conversion { get; set; }

        public string Token
        {
            get { return WebsiteUtility.CurrentUserToken; }
        }

        public int FileId
        {
            get { return GetInt("fileId"); }
        }

        public int FileVerId
        {
            get { return GetInt("fileVerId"); }
        }

        public IEDoc2File EDoc2File
        {
            get
            {
                if (edoc2File == null)
                {
                    edoc2File = RegionApi.GetDoc2File(Token, FileVerId > 0 ? 0 : FileId, FileVerId);
                }
                return edoc2File;
            }
        }

        /// <summary>
        /// The version shown: the one asked for, else the file's current one (its last while it has none).
        /// </summary>
        public IEDoc2FileVer EDoc2FileVer
        {
            get
            {
                if (edoc2FileVer == null && EDoc2File != null)
                {
                    WebsiteUtility.Instance.ConversionManagement.GetCurPreviewFileVer(Token, EDoc2File, out IEDoc2FileVer curVer);
                    edoc2FileVer = FileVerId > 0 ? RegionApi.GetFileVerById(FileVerId) : curVer;
                }
                return edoc2FileVer;
            }
        }

        public IEDoc2FileVer FileVer
        {
            get { return EDoc2FileVer; }
        }

        /// <summary>
        /// A file viewed inside a compressed package (none here: packages are not opened for preview).
        /// </summary>
        public bool IsViewCompressed
        {
            get { return false; }
        }

        public IEDoc2File AtEDoc2File
        {
            get { return EDoc2File; }
        }

        public IEDoc2FileVer AtEDoc2FileVer
        {
            get { return EDoc2FileVer; }
        }

        public int CompressedFileId
        {
            get { return FileId; }
        }

        public int CompressedFileVerId
        {
            get { return FileVerId; }
        }

        public bool IsDocShare
        {
            get { return !string.IsNullOrEmpty(GetParams().ShareCode); }
        }

        /// <summary>
        /// A preview of a published folder's file (value "code" with "isfolderpublish").
        /// </summary>
        public bool IsFolderPublish
        {
            get { return !string.IsNullOrEmpty(GetParams().Code) && GetBool("isfolderpublish"); }
        }

        public bool IsFilePublish
        {
            get { return !string.IsNullOrEmpty(GetParams().Code) && !GetBool("isfolderpublish"); }
        }

        public bool IsMailAttachment
        {
            get { return GetBool("attachment"); }
        }

        /// <summary>
        /// The region and storage the shown version is read from.
        /// </summary>
        public RuleStorageResult DownloadRuleInfo
        {
            get
            {
                if (downloadRuleInfo == null)
                {
                    downloadRuleInfo = RegionApi.GetDownloadRuleResult(Token, EDoc2FileVer.File_VerId);
                }
                return downloadRuleInfo;
            }
        }

        /// <summary>
        /// The converted file of the version's conversion.
        /// </summary>
        public string FileRawDataUrl
        {
            get
            {
                string url = FileUrl("GetConversionFile");
                if (Conversion != null)
                {
                    url += "&convStorKey=" + Uri.EscapeDataString(Conversion.ConversionFileKey ?? "") + "&convStorFileType=" + Uri.EscapeDataString(System.IO.Path.GetExtension(Conversion.ConversionFileName ?? ""));
                }
                return url;
            }
        }

        public string PreviewOrginUrl
        {
            get { return FileUrl("GetOriginFile"); }
        }

        /// <summary>
        /// The text of the version, page by page (value pageIndex), in UTF-8.
        /// </summary>
        public string PreviewTextOrginUrl
        {
            get { return FileUrl("GetOriginFile") + "&encode=utf-8"; }
        }

        public string PreviewTextOrginByteUrl
        {
            get { return FileUrl("GetOriginByteFile"); }
        }

        public string PreviewImageUrl(string convKey, string convType)
        {
            return FileUrl("GetConversionFile") + "&convStorKey=" + Uri.EscapeDataString(convKey ?? "") + "&convStorFileType=" + Uri.EscapeDataString(convType ?? "");
        }

        public PreviewParamInfo GetParams()
        {
            return GetPreviewParam();
        }

        public PreviewParamInfo GetPreviewParam()
        {
            if (paramInfo == null)
            {
                int browserPlatform = GetInt("browserPlatform");
                paramInfo = new PreviewParamInfo
                {
                    Token = Token,
                    FileId = FileId,
                    FileVerId = FileVerId,
                    AtFileVerId = GetInt("atFileVerId"),
                    BrowserPlatform = browserPlatform > 0 ? browserPlatform : WebsiteUtility.PlatformPC,
                    Code = Request.Query["code"],
                    ShareCode = Request.Query["shareCode"],
                    MsgId = GetInt("msgId"),
                    NotConvertExtNames = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("NotConvertExtNames", string.Empty)
                };
            }
            return paramInfo;
        }

        /// <summary>
        /// Runs the steps, each with the step it names after it, until one marks the result failed.
        /// </summary>
        public PreviewResult PreviewLogicals(PreviewResult previewResult, bool noPreviewLog)
        {
            foreach (IPreviewLogicalor first in PreviewLogicalors)
            {
                for (IPreviewLogicalor step = first; step != null; step = step.NextLogicalor)
                {
                    step.PreviewContext = this;
                    previewResult = step.PreviewLogical(previewResult);
                    if (previewResult.status == "error" || previewResult.status == "fail")
                    {
                        return previewResult;
                    }
                }
            }
            return previewResult;
        }

        /// <summary>
        /// The address of a file action of the preview controller for the shown version; its value x carries the file,
        /// the version and the token, DES encrypted.
        /// </summary>
        private string FileUrl(string action)
        {
            string x = string.Join(",", ConvertUtils.Encrypt(EDoc2FileVer.File_Id.ToString(), EDoc2ApiConst.PreviewEncryptKey),
                ConvertUtils.Encrypt(EDoc2FileVer.File_VerId.ToString(), EDoc2ApiConst.PreviewEncryptKey),
                ConvertUtils.Encrypt(Token, EDoc2ApiConst.PreviewEncryptKey));
            return AbsoluteUrl.TrimEnd('/') + "/Preview/" + action + "?x=" + Uri.EscapeDataString(x);
        }

        private int GetInt(string name)
        {
            int.TryParse(Request.Query[name], out int value);
            return value;
        }

        private bool GetBool(string name)
        {
            bool.TryParse(Request.Query[name], out bool value);
            return value;
        }
    }
}
