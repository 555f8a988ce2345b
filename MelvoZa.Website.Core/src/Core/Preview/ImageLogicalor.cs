/*
 * Puts a JSON object describing the images around the current file version into the extData of a
 * preview result. PreviewLogical calls GetImageScriptData, which asks the conversion service for
 * up to ten entries on each side of the version in two parallel tasks and then merges the results,
 * left before right. The query parameters of the current request are appended to preview and
 * thumbnail URLs. Names and URLs are joined with "!" and ids with ",". Request flags such as
 * ispublish, sharecode and browserPlatform are parsed from the query string again on every access.
 */
using MelvoZa.Conversion;
using MelvoZa.Website.Core.Preview.WaterMarker;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelvoZa.Website.Core.Preview
{
    public class ImageLogicalor : IPreviewLogicalor
    {

        public HttpRequest Request
        {
            get { return PreviewContext.Request; }
        }

        private string _previewData;
        private string _thumbnailData;
        private string _imageNames;
        private string _imageFileIdList;
        private string _isConvStroList;
        private string _imageIndex;
        private string _imageFileVerIdList;

        public string Token
        {
            get { return PreviewContext.Token; }
        }

        /// <summary>
        /// 是否作为公众号-发布预览、应用-发布文件 预览
        /// </summary>
        public bool IsPublish
        {
            get
            {
                return GetBooleanValue("ispublish");
            }
        }

        /// <summary>
        /// 发布码
        /// </summary>
        public string PublishCode
        {
            get
            {
                return Request.Query["code"];
            }
        }

        /// <summary>
        /// 共享码
        /// </summary>
        public int ShareCode
        {
            // Yields 0 when sharecode is missing or not an integer; SharePerm below does the same
            // with shareperm.
            get
            {
                int shareCode = 0;
                int.TryParse(Request.Query["sharecode"], out shareCode);
                return shareCode;
            }
        }
        /// <summary>
        /// 共享码权限
        /// </summary>
        public int SharePerm
        {
            get
            {
                int sharePerm = 0;
                int.TryParse(Request.Query["shareperm"], out sharePerm);
                return sharePerm;
            }
        }


        /// <summary>
        /// 是否日程预览
        /// </summary>
        public bool IsCalendarPreview
        {
            get
            {
                return GetBooleanValue("calendar");
            }
        }
        /// <summary>
        /// 是否共享预览
        /// </summary>
        public bool IsDocShare
        {
            get { return GetBooleanValue("share"); }

        }
        /// <summary>
        /// 是否文件发布预览
        /// </summary>
        public bool IsFilePublish
        {
            get { return GetBooleanValue("filepub"); }
        }

        public bool IsFolderPublish
        {
            get { return GetBooleanValue("folderpub"); }
        }

        public bool IsMailAttachment
        {
            get { return GetBooleanValue("mail"); }
        }

        /// <summary>
        /// 客户端来源
        /// 0=WEB端（默认）
        /// 1=移动商务通
        /// </summary>
        private int BrowserPlatform
        {
            // Yields 0 when browserPlatform is absent or not an integer, and 0 is the web client
            // in the numbering given above.
            get
            {
                int browserPlatform = 0;
                int.TryParse(Request.Query["browserPlatform"], out browserPlatform);
                return browserPlatform;
            }
        }

        /// <summary>
        /// 消息附件预览
        /// </summary>
        public bool PreviewAttachment
        {
            get { return GetBooleanValue("attachment"); }
        }

        /// <summary>
        /// 通过文档库附件fileId获取fileVerId预览
        /// </summary>
        public bool PreviewByFileId
        {
            get { return GetBooleanValue("byid"); }
        }

        public PreviewHandle PreviewContext { get; set; }

        public IPreviewLogicalor NextLogicalor { get; set; }
        /// <summary>
        /// Returns 0 only when the x parameter names a message and a version whose attachment the
        /// message service lets the current user preview and download; in every other case it
        /// returns 8.
        /// </summary>
        private int GetRequiredPermission()
        {
            int messageId = 0, curVerId = 0;
            string token = Request.Query["x"];
            if (!string.IsNullOrEmpty(token))
            {
                // x is split on commas and needs at least five parts, of which the last two are
                // read: "a,b,c,42,7" gives message 42 and version 7. With fewer parts both stay 0
                // and the result is 8.
                var Param = token.Split(',');
                if (Param.Length >= 5)
                {
                    int.TryParse(Param[Param.Length - 2], out messageId);
                    int.TryParse(Param[Param.Length - 1], out curVerId);
                }
            }
            if (messageId > 0)
            {
                // Token is PreviewContext.Token; a null user skips the check and the method
                // returns 8.
                var curUser = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(Token);
                if (curUser != null && WebsiteUtility.Instance.MessageManagement.CheckMsgAttachIsCanPreviewAndDownload(Token, messageId, (curUser).IdentityId, PreviewContext.FileId, curVerId))
                    return 0;
            }
            return 8;
        }
        /// <summary>
        /// bool.TryParse accepts only "true" or "false" in any letter case, so a missing flag, "1"
        /// or "yes" all read as false.
        /// </summary>
        private bool GetBooleanValue(string param)
        {
            var result = false;
            bool.TryParse(Request.Query[param], out result);
            return result;
        }

        public string GetImageScriptData()
        {
            // With no version loaded, this plain marker text, not JSON, becomes extData.
            if(PreviewContext.EDoc2FileVer == null)
            {
                return "PreviewContext.EDoc2FileVer == null";
            }
            int fileId = PreviewContext.EDoc2FileVer.File_Id;
            int fileVerId = PreviewContext.EDoc2FileVer.File_VerId;
            // Each task sends one side's size and 0 for the other, and the right task also sets
            // isRightScroll, so the two calls fetch the entries on opposite sides of fileVerId.
            int leftSize = 10;
            int rightSize = 10;
            Task<ImagePhoto> leftTask = Task.Run(() =>
            {
                List<string> previewData;
                List<int> ImageIdList;
                List<string> imageNames;
                List<string> thumbnailData;
                List<int> imageFileVerIdList;
                // GetRequiredPermission runs inside each task, so the x check and any
                // message-service call happen once per task.
                WebsiteUtility.Instance.ConversionManagement.GetPreviewAndThumbailData(Token, PreviewContext.Token, fileId, fileVerId, GetRequiredPermission(), leftSize, 0, IsPublish, this.PublishCode, ShareCode, SharePerm, this.BrowserPlatform, out ImageIdList, out imageFileVerIdList, out imageNames, out thumbnailData, out previewData);
                return new ImagePhoto
                {
                    imageFileVerIdList = imageFileVerIdList,
                    ImageIdList = ImageIdList,
                    imageNameList = imageNames,
                    previewData = previewData,
                    thumbnailData = thumbnailData
                };
            });
            Task<ImagePhoto> rightTask = Task.Run(() =>
            {
                List<string> previewData;
                List<int> ImageIdList;
                List<string> imageNames;
                List<string> thumbnailData;
                List<int> imageFileVerIdList;

                WebsiteUtility.Instance.ConversionManagement.GetPreviewAndThumbailData(Token, PreviewContext.Token, fileId, fileVerId, GetRequiredPermission(), 0, rightSize, IsPublish, this.PublishCode, ShareCode, SharePerm, this.BrowserPlatform, out ImageIdList, out imageFileVerIdList, out imageNames, out thumbnailData, out previewData, isRightScroll: true);
                return new ImagePhoto
                {
                    imageFileVerIdList = imageFileVerIdList,
                    ImageIdList = ImageIdList,
                    imageNameList = imageNames,
                    previewData = previewData,
                    thumbnailData = thumbnailData
                };
            });
            // Both tasks must finish before Result is read; an exception in either comes out of
            // WaitAll as an AggregateException.
            Task.WaitAll(leftTask, rightTask);

            //获取文件名称
            List<string> imageNames2 = new List<string>();
            List<string> thumbnailData2 = new List<string>();
            List<string> previewData2 = new List<string>();
            List<int> imageFileVerIdList2 = new List<int>();
            List<int> ImageIdList2 = new List<int>();

            // Left entries go first in every combined list, so index i points at the same image in
            // ids, version ids, names, thumbnails and previews, as long as each service call
            // returns lists of equal length.
            ImageIdList2.AddRange(leftTask.Result.ImageIdList);
            ImageIdList2.AddRange(rightTask.Result.ImageIdList);

            imageFileVerIdList2.AddRange(leftTask.Result.imageFileVerIdList);
            imageFileVerIdList2.AddRange(rightTask.Result.imageFileVerIdList);

            imageNames2.AddRange(leftTask.Result.imageNameList);
            imageNames2.AddRange(rightTask.Result.imageNameList);

            //获取gif图片路径
            thumbnailData2.AddRange(from url in leftTask.Result.thumbnailData select ExtraParamsReslover.AppendExtraParams(url, Request.Query.ToDictionary(s =>
            s.Key, s => s.Value.ToString())));
            thumbnailData2.AddRange(from url in rightTask.Result.thumbnailData select ExtraParamsReslover.AppendExtraParams(url, Request.Query.ToDictionary(s =>
            s.Key, s => s.Value.ToString())));
                        

            // The query dictionary is rebuilt for every URL, and all of this request's parameters
            // go to ExtraParamsReslover each time.
            previewData2.AddRange(from url in leftTask.Result.previewData select ExtraParamsReslover.AppendExtraParams(url, Request.Query.ToDictionary(s =>
            s.Key, s => s.Value.ToString())));

            previewData2.AddRange(from url in rightTask.Result.previewData select ExtraParamsReslover.AppendExtraParams(url, Request.Query.ToDictionary(s =>
            s.Key, s => s.Value.ToString())));

            leftTask.Result.ImageIdList.AddRange(rightTask.Result.ImageIdList);
            leftTask.Result.ImageIdList.AddRange(rightTask.Result.ImageIdList);
            // For example, names a.png and b.png become "a.png!b.png", and ids 3 and 4 become
            // "3,4".
            var dict = new Dictionary<string, string>()
            {
                {"previewData",string.Join("!",previewData2.ToArray())},
                {"thumbnailData",string.Join("!",thumbnailData2.ToArray())},
                {"imageNames",string.Join("!",imageNames2.ToArray())},
                {"imageFileIdList",string.Join(",",ImageIdList2.ToArray())},
                {"imageFileVerIdList",string.Join(",",imageFileVerIdList2.ToArray())}
            };

            return JsonConvert.SerializeObject(dict);
        }
        /// <summary>
        /// previewResult.data must already exist, since extData is set on it without a null check;
        /// NextLogicalor is not called here.
        /// </summary>
        public PreviewResult PreviewLogical(PreviewResult previewResult)
        {
            previewResult.data.extData = GetImageScriptData();
            return previewResult;
        }
    }

    /// <summary>
    /// Carries the five lists from one task out of Task.Run so that both sides can be merged after
    /// WaitAll.
    /// </summary>
    public class ImagePhoto
    {
        public List<int> ImageIdList { get; set; }
        public List<string> imageNameList { get; set; }
        public List<string> thumbnailData { get; set; }
        public List<string> previewData { get; set; }
        public List<int> imageFileVerIdList { get; set; }
    }

}
