/*
 * Exposes a hidden "union" endpoint that accepts a file upload over HTTP PUT and passes it to the
 * union sync service, either as a whole object or as one part of a multi-part upload keyed by
 * uploadId. Put checks the login token and the query and header values, builds the request, and
 * hands the service a callback that reads the request body into memory. Every outcome, including
 * failures, returns HTTP 200 with a UnionSyncResponse that carries an error code.
 */
using MelvoZa.Swagger.Extensions;
using MelvoZa.UnionSync;
using MelvoZa.Website;
using Jalravo;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;


namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// 内部内容同步
    /// </summary>
    [Route("union")]
    [HiddenApi]
    public class UnionRestApi : Controller
    {

        /// <summary>
        /// Resolved through ServiceInstance on each access, using the shared WebsiteUtility
        /// instance.
        /// </summary>
        private UnionSyncService UnionService => UnionSyncService.ServiceInstance(WebsiteUtility.Instance);

        /// <summary>
        /// 上传对象（这种单个文件上传就和S3没有啥关系了）
        /// </summary>
        /// <returns></returns>
        [HttpPut()]
        public async Task<IActionResult> Put()
        {
            var token = (string)Request.Query["token"];
            var result = WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token);
            // An invalid or missing token stops the request with error code 4 before any parameter
            // is read.
            if (!result)
            {
                return VerificationFailedResult(4, "没有登录");
            }
            // The defaults of 0 and "" mark a value as missing, which the check below relies on.
            var folderId = PageHelper.GetQueryStringValue("folderId", 0);
            var fileRemark = PageHelper.GetQueryStringValue("fileRemark", "");
            var fileSize = PageHelper.GetQueryStringValue("fileSize", 0L);
            var updateStrategy = PageHelper.GetQueryStringValue("updateStrategy", 0);
            var contentLengthStr = (string)Request.Headers["Content-Length"];
            var uploadId = PageHelper.GetQueryStringValue("uploadId", "");
            var fileName = (string)Request.Headers["fileName"];
            // A fileName header takes precedence over the fileName query value.
            if (string.IsNullOrEmpty(fileName)) fileName = PageHelper.GetQueryStringValue("fileName", "");
            long contentLength = 0L;
            // The body length must come from a Content-Length header that parses as a long,
            // because UploadData later reads exactly that many bytes.
            if (string.IsNullOrEmpty(contentLengthStr) || !long.TryParse(contentLengthStr, out contentLength))
            {
                return VerificationFailedResult(7, "You must provide the Content-Length HTTP header.");
            }
            if (folderId == 0 || fileName == "" || fileSize == 0L) return VerificationFailedResult(7, "You must provide the Content-Length HTTP header.");
            // Decoding happens after validation, so the emptiness check sees the raw values.
            fileName = System.Web.HttpUtility.UrlDecode(fileName);
            fileRemark = System.Web.HttpUtility.UrlDecode(fileRemark);
            // The integer is cast straight to the enum without a range check.
            var updateStrategyEnum = (UnionUpdateStrategy)updateStrategy;
            UnionPutObjectRequest request = null;
            // With no uploadId the whole file is sent in one request; otherwise this request is
            // one part, and isFirstPart and isLastPart default to false.
            if (string.IsNullOrEmpty(uploadId))
            {
                request = new UnionPutObjectRequest()
                {
                    ContentLength = contentLength,
                    FileName = fileName,
                    FileSize = fileSize,
                    FolderId = folderId,
                    FileRemark = fileRemark,
                    UpdateStrategy = updateStrategyEnum,
                    Token = token,
                };
            }
            else
            {
                request = new UnionUploadPartObjectRequest()
                {
                    ContentLength = contentLength,
                    FileName = fileName,
                    FileSize = fileSize,
                    FolderId = folderId,
                    UpdateStrategy = updateStrategyEnum,
                    FileRemark = fileRemark,
                    IsFirstPart = PageHelper.GetQueryStringValue("isFirstPart", false),
                    IsLastPart = PageHelper.GetQueryStringValue("isLastPart", false),
                    UploadId = uploadId,
                    Token = token,
                };
            }
            // A UnionException keeps its own error code; any other exception is reported with code
            // 1 and its message.
            try
            {
                if (string.IsNullOrEmpty(uploadId))
                {
                    // UploadData is passed as a callback, so the service decides when the body is
                    // read.
                    await UnionService.PutObject(request, UploadData);
                }
                else
                {
                    // The cast succeeds because a non-empty uploadId always builds a
                    // UnionUploadPartObjectRequest above.
                    await UnionService.UploadParkObject(request as UnionUploadPartObjectRequest, UploadData);
                }

            }
            catch (UnionException ex)
            {
                return VerificationFailedResult(ex.ErrorCode, ex.Message);
            }
            catch (Exception ex)
            {
                return VerificationFailedResult(1, ex.Message);
            }
            return SuccessResult();

        }

        /// <summary>
        /// Buffers the entire request body in memory and then gives the bytes to the service's
        /// callback.
        /// </summary>
        private async Task UploadData(Action<byte[]> action)
        {
            // Put has already checked that this header parses.
            var bodySize = long.Parse((string)Request.Headers["Content-Length"]);
            byte[] bufferContent = null;
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                // The copy repeats until the buffered length reaches the declared Content-Length.
                while (memoryStream.Length < bodySize)
                {
                    await Request.Body.CopyToAsync(memoryStream);
                }

                bufferContent = memoryStream.ToArray();

            }

            if (null != action) action(bufferContent);
        }

        /// <summary>
        /// Failures are still sent with HTTP 200; the caller must read ErrorCode and ErrorMsg.
        /// </summary>
        private IActionResult VerificationFailedResult(int errorCode, string message)
        {
            var response = new UnionSyncResponse()
            {
                ErrorCode = errorCode,
                ErrorMsg = message
            };
            return Ok(response);
        }
        /// <summary>
        /// ErrorCode 0 signals success.
        /// </summary>
        private IActionResult SuccessResult()
        {
            var response = new UnionSyncResponse()
            {
                ErrorCode = 0,
            };
            return Ok(response);
        }
    }
}
