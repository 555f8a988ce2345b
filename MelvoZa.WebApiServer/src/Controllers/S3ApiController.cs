using MelvoZa.S3;
using MelvoZa.S3.Helper;
using MelvoZa.S3.Model;
using MelvoZa.Swagger.Extensions;
using MelvoZa.WebApiServer.Filters;
using MelvoZa.Website;
using Jalravo;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// S3 csharp API完全遵循AmazonN S3 API接口实现https://docs.aws.amazon.com/AmazonS3/latest/API/Welcome.html
    /// </summary>
    [Route("s3")]
    [S3ApiFilerAttribute(Order = 1)]
    [HiddenApi]
    public class S3ApiController : Controller
    {
        private S3Service S3Service => S3Service.S3ServiceInstance(WebsiteUtility.Instance);

        private const int chunkSize = 1024 * 1024 * 10;//分片大小10MB

        /// <summary>
        /// 返回存储桶列表
        /// </summary>
        /// <returns></returns>
        [HttpGet()]
        public async Task<IActionResult> GetService()
        {
            var result = await S3Service.GetService();
            return Ok(result.XmlSerialize());
        }

        /// <summary>
        /// 对象下载，以及ListObject操作
        /// </summary>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        [HttpGet("{bucketName}"), S3BucketFilerAttribute(Order = 1)]
        public async Task<IActionResult> Get(string bucketName)
        {
            var token = Request.Headers["token"];
            var objectKey = (string)Request.Query["objectKey"];
            if (Request.Query.ContainsKey("acl"))
            {
                try
                {
                    var result = await S3Service.GetACL(new S3GetACLRequest(token)
                    {
                        BucketName = bucketName,
                        ObjectKey = objectKey,
                    });

               
                    return Ok(result.XmlSerialize());
                }
                catch (EDoc2S3Exception s3Ex)
                {
                    return VerificationFailedResult(s3Ex.ErrorCode, s3Ex.StatusCode, s3Ex.Message);
                }
                catch (Exception ex)
                {
                    return InternalErrorResult(ex);
                }

            }
            if (string.IsNullOrEmpty(objectKey))
            {
                if (Request.Query.ContainsKey("location")) return AccessDeniedResult();
                if (Request.Query.ContainsKey("versioning")) return AccessDeniedResult();
                if (Request.Query.ContainsKey("uploads")) return AccessDeniedResult();
            }
            else
            {
                objectKey = System.Web.HttpUtility.UrlDecode(objectKey);
            }

            if (!string.IsNullOrEmpty(objectKey))
            {
                if (Request.Query.ContainsKey("tagging") || Request.Query.ContainsKey("torrent")) return AccessDeniedResult();
                if (Request.Query.Keys.Contains("uploadId"))
                {
                    var uploadId = (string)Request.Query["uploadId"];
                    var partNumberMarker = (string)Request.Headers["part-number-marker"];
                    var maxParts = (string)Request.Headers["max-parts"];
                    var request = new S3ListPartsRequest(token)
                    {
                        BucketName = bucketName,
                        ObjectKey = objectKey,
                        UploadId = uploadId,
                        MaxParts = 1000
                    };
                    if (int.TryParse(maxParts, out var maxPartsValue)) request.MaxParts = maxPartsValue;
                    if (int.TryParse(partNumberMarker, out var partNumberMarkerValue)) request.PartNumberMarker = partNumberMarkerValue;
                    try
                    {
                        var result = await S3Service.ListParts(request);
                        return Ok(result.XmlSerialize());
                    }
                    catch (EDoc2S3Exception s3Ex)
                    {
                        return VerificationFailedResult(s3Ex.ErrorCode, s3Ex.StatusCode, s3Ex.Message);
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }
                }
                else
                {
                    var range = Request.Headers["Range"].ToString();
                    try
                    {
                        var result = await S3Service.GetObject(new S3GetObjectRequest(token)
                        {

                            BucketName = bucketName,
                            ObjectKey = objectKey,
                            Range = range
                        });
                        var headers = Response.Headers;
                        headers["ETag"] = result.ETag;
                        headers["Last-Modified"] = result.LastModified.ToString("r");
                        headers["Content-Type"] = result.ContentType;
                        headers["Content-Length"] = result.ContentLength.ToString();
                        headers["Accept-Ranges"] = "bytes";
                        var statusCode = HttpStatusCode.OK;
                        if (!string.IsNullOrEmpty(result.ContentRange))
                        {
                            headers["Content-Range"] = result.ContentRange;
                            statusCode = HttpStatusCode.PartialContent;
                        }
                        return new S3ObjectStreamResult(DownloadData, result.Content, result.ContentType, statusCode);
                    }
                    catch (EDoc2S3Exception s3Ex)
                    {
                        var error = new S3ErrorResult()
                        {
                            Code = s3Ex.ErrorCode.ToString(),
                            Message = s3Ex.Message,
                            RequestId = HttpContext.TraceIdentifier,
                            Resource = objectKey,
                        };
                        return new ObjectResult(error.XmlSerialize()) { StatusCode = (int)s3Ex.StatusCode };
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }

                }

            }
            else
            {
                if (Request.Query.Count == (Request.Query.ContainsKey("objectKey") ? 1 : 0) || Request.Query.ContainsKey("delimiter") || Request.Query.ContainsKey("marker") || Request.Query.ContainsKey("max-keys") || Request.Query.ContainsKey("prefix"))
                {
                    var delimiter = PageHelper.GetQueryStringValue("delimiter", "");
                    var marker = PageHelper.GetQueryStringValue("marker", "");
                    var maxKeys = PageHelper.GetQueryStringValue("max-keys", 100);
                    var prefix = PageHelper.GetQueryStringValue("prefix", "");
                    delimiter = System.Web.HttpUtility.UrlDecode(delimiter);
                    prefix = System.Web.HttpUtility.UrlDecode(prefix);
                    if (maxKeys < 0 || maxKeys > 1000)
                    {
                        var error = new S3ErrorResult()
                        {
                            Code = S3ErrorCode.InvalidArgument.ToString(),
                            Message = "Invalid Argument.",
                            RequestId = HttpContext.TraceIdentifier,
                            Resource = ""
                        };

                        var result = new ObjectResult(error.XmlSerialize()) { StatusCode = (int)HttpStatusCode.BadRequest };
                        return result;
                    }
                    var request = new S3ListObjectRequest(token)
                    {

                        BucketName = bucketName,
                        Delimiter = delimiter,
                        Prefix = prefix,
                        Marker = marker,
                        MaxKeys = maxKeys
                    };
                    try
                    {
                        var result = await S3Service.ListObjects(request);
                        return Ok(result.XmlSerialize());
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }
                }
                else
                {
                    return Ok();
                }
            }
        }

        /// <summary>
        /// 对象上传（PUT）
        /// </summary>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        [HttpPut("{bucketName}"), S3BucketFilerAttribute(Order = 1)]
        public async Task<IActionResult> Put(string bucketName)
        {
            var objectKey = (string)Request.Query["objectKey"];
            var token = (string)Request.Headers["token"];
            if (string.IsNullOrEmpty(objectKey))
            {
                if (Request.Query.ContainsKey("website"))
                {
                    return AccessDeniedResult();
                }
                else if (Request.Query.ContainsKey("acl"))
                {
                    return AccessDeniedResult();
                }
                else if (Request.Query.ContainsKey("versioning"))
                {
                    return AccessDeniedResult();
                }
                else
                {
                    return AccessDeniedResult();
                }
            }

            objectKey = System.Web.HttpUtility.UrlDecode(objectKey);
            //拷贝对象
            if (Request.Headers.Keys.Contains("x-amz-copy-source") || Request.Headers.Keys.Contains("x-oss-copy-source"))
            {
                var objName = Request.Headers.Keys.Contains("x-amz-copy-source")
                    ? (string)Request.Headers["x-amz-copy-source"]
                    : (string)Request.Headers["x-oss-copy-source"];

                objName = System.Web.HttpUtility.UrlDecode(objName);

                //源bucketName和ObjectKey
                if (objName.StartsWith("/")) objName = objName.Substring(1);
                var index = objName.IndexOf("/");
                var sourceBucketName = objName.Substring(0, index);
                var sourceObjectKey = objName.Substring(index + 1);

                //目标bucketName和ObjectKey
                var request = new S3CopyObjectRequest(token)
                {
                    DestBucketName = bucketName,
                    DestObjectKey = objectKey,
                    SourceBucketName = sourceBucketName,
                    SourceObjectKey = sourceObjectKey
                };

                try
                {
                    var result = await S3Service.CopyObject(request);
                    return Ok(result.XmlSerialize());
                }
                catch (EDoc2S3Exception s3Ex)
                {
                    return VerificationFailedResult(s3Ex.ErrorCode, s3Ex.StatusCode, s3Ex.Message);
                }
                catch (Exception ex)
                {
                    return InternalErrorResult(ex);

                }
            }

            //获取Http Context中的Content-Length
            var contentLengthString = (string)Request.Headers["Content-Length"];
            var contentLength = 0L;
            if (Request.Query.ContainsKey("acl"))
            {
                long.TryParse(contentLengthString, out contentLength);
                var stream = Request.Body;
                await stream.CopyToAsync(Stream.Null);
                return Ok();
            }
            //Content-MD5
            var contentMD5 = (string)Request.Headers["Content-MD5"];

            //aws使用分片上传时需要获取X-Amz-Decoded-Content-Length获取真正的数据内容长度；而aliOSS上传分片时候直接设置了Content-Length
            if (Request.Headers.Keys.Contains("X-Amz-Decoded-Content-Length"))
            {
                contentLengthString = (string)Request.Headers["X-Amz-Decoded-Content-Length"];
            }

            if (Request.Query.Keys.Contains("uploadId") && Request.Query.Keys.Contains("partNumber"))
            {
                //分块上传
                if (string.IsNullOrEmpty(contentLengthString) || !long.TryParse(contentLengthString, out contentLength))
                {
                    return VerificationFailedResult(S3ErrorCode.MissingContentLength, HttpStatusCode.LengthRequired, "You must provide the Content-Length HTTP header.");
                }
                int partNumber = 0;
                int.TryParse((string)Request.Query["partNumber"], out partNumber);
                try
                {
                    var request = new S3UploadPartRequest(token)
                    {
                        BucketName = bucketName,
                        ContentLength = contentLength,
                        UploadId = (string)Request.Query["uploadId"],
                        PartNumber = partNumber,
                        ObjectKey = objectKey,
                    };
                    //判断数据大小
                    if (contentLength == 0) return Ok();
                    try
                    {
                        var etag = await S3Service.UploadPart(request, UploadData);
                        Response.Headers["ETag"] = etag;
                        return Ok();
                    }
                    catch (EDoc2S3Exception s3ex)
                    {
                        return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }
                }
                catch (EDoc2S3Exception s3ex)
                {
                    return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                }
                catch (Exception ex)
                {
                    return InternalErrorResult(ex);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(contentLengthString) || !long.TryParse(contentLengthString, out contentLength))
                {
                    return VerificationFailedResult(S3ErrorCode.MissingContentLength, HttpStatusCode.LengthRequired, "You must provide the Content-Length HTTP header.");
                }

                try
                {
                    var request = new S3PutObjectRequest(token)
                    {
                        BucketName = bucketName,
                        ContentMD5 = contentMD5,
                        ContentLength = contentLength,
                        ObjectKey = objectKey,
                    };
                    if (objectKey.EndsWith("/"))
                    {
                        await S3Service.CreateFolder(request);
                    }
                    else
                    {
                        await S3Service.PutObject(request, UploadData);
                    }


                    Response.Headers["ETag"] = "";
                    Response.Headers["Content-Length"] = "0";
                    return Ok();
                }
                catch (EDoc2S3Exception s3ex)
                {
                    return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                }
                catch (Exception ex)
                {
                   return  InternalErrorResult(ex);
                }
            }
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        [HttpDelete("{bucketName}"), S3BucketFilerAttribute(Order = 1)]
        public async Task<IActionResult> Delete(string bucketName)
        {
            var token = (string)Request.Headers["token"];
            var objectKey = (string)Request.Query["objectKey"];
            if (string.IsNullOrEmpty(objectKey))
            {
                return AccessDeniedResult();
            }
            objectKey = System.Web.HttpUtility.UrlDecode(objectKey);

            if (Request.Query.Keys.Contains("uploadId"))
            {
                //取消分块上传
                try
                {
                    var uploadId = (string)Request.Query["uploadId"];
                    await S3Service.AbortMultipartUpload(token, uploadId);
                    return Ok();
                }
                catch (EDoc2S3Exception s3ex)
                {
                    return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                }
                catch (Exception ex)
                {
                    return InternalErrorResult(ex);
                }
            }
            else
            {
                if (Request.Query.Keys.Contains("tagging"))
                {

                    return AccessDeniedResult();
                }
                else
                {
                    try
                    {
                        await S3Service.DeleteObject(token, bucketName, objectKey);
                        return Ok();
                    }
                    catch (EDoc2S3Exception s3ex)
                    {
                        return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }

                }
            }
        }

        /// <summary>
        /// 对象头部获取
        /// </summary>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        [HttpHead("{bucketName}"), S3BucketFilerAttribute(Order = 1)]
        public async Task<IActionResult> Head(string bucketName)
        {
            var token = (string)Request.Headers["token"];
            var objectKey = (string)Request.Query["objectKey"];

            if (!string.IsNullOrEmpty(objectKey))
            {
                objectKey = System.Web.HttpUtility.UrlDecode(objectKey);
                var request = new S3HeadObjectRequest(token)
                {
                    BucketName = bucketName,
                    ObjectKey = objectKey
                };
                try
                {
                    var result = await S3Service.HeadObject(request);

                    var reponse = Response.Headers;
                    reponse["ETag"] = result.ETag;
                    reponse["Last-Modified"] = result.LastModified.ToString("r");
                    reponse["Content-Length"] = result.ContentLength.ToString();
                    return Ok();

                }
                catch (EDoc2S3Exception)
                {
                    return NotFound();
                }
                catch (Exception ex)
                {
                    return InternalErrorResult(ex);
                }

            }
            else
            {
                return AccessDeniedResult();
            }
        }

        /// <summary>
        /// 调用Post
        /// </summary>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        [HttpPost("{bucketName}"), S3BucketFilerAttribute(Order = 1)]
        public async Task<IActionResult> Post(string bucketName)
        {
            var token = (string)Request.Headers["token"];

            if (Request.Query.Keys.Contains("delete"))
            {
                //删除多个对象
                var contentLengthStr = Request.Headers["Content-Length"];

                long contentLength = 0L;
                if (string.IsNullOrEmpty(contentLengthStr) || !long.TryParse(contentLengthStr, out contentLength))
                {
                    return VerificationFailedResult(S3ErrorCode.MissingContentLength, HttpStatusCode.LengthRequired, "You must provide the Content-Length HTTP header.");
                }
                var stream = Request.Body;
                string content;
                using (var reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true))
                {
                    content = await reader.ReadToEndAsync();
                }
                try
                {
                    var request = S3XMLHelper.XmlDeserializeDeleteObjectsRequest(content);
                    request.Token = token;
                    request.BucketName = bucketName;
                    var result = await S3Service.DeleteMultipleObjects(request);
                    if (result != null)
                    {
                        return Ok(result.XmlSerialize());
                    }
                    return Ok();
                }
                catch (EDoc2S3Exception s3ex)
                {
                    return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                }
                catch (Exception ex)
                {
                    return InternalErrorResult(ex);
                }
            }
            else
            {
                var objectKey = (string)Request.Query["objectKey"];

                if (!string.IsNullOrEmpty(objectKey))
                {
                    objectKey = System.Web.HttpUtility.UrlDecode(objectKey);
                }

                if (Request.Query.Keys.Contains("uploadId"))
                {
                    //完成上传
                    var request = new S3CompleteMultipartUploadRequest(token)
                    {
                        BucketName = bucketName,
                        ObjectKey = objectKey,
                        UploadId = (string)Request.Query["uploadId"]
                    };
                    try
                    {
                        var result = await S3Service.CompleteMultipartUpload(request);
                        return Ok(result.XmlSerialize());
                    }
                    catch (EDoc2S3Exception s3ex)
                    {
                        return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }

                }
                else if (Request.Query.ContainsKey("uploads"))
                {

                    //开始上传
                    var request = new S3PutObjectRequest(token)
                    {
                        BucketName = bucketName,
                        ObjectKey = objectKey,
                    };
                    try
                    {
                        var result = await S3Service.InitiatedMultipartUpload(request);
                        return Ok(result.XmlSerialize());
                    }
                    catch (EDoc2S3Exception s3ex)
                    {
                        return VerificationFailedResult(s3ex.ErrorCode, s3ex.StatusCode, s3ex.Message);
                    }
                    catch (Exception ex)
                    {
                        return InternalErrorResult(ex);
                    }

                }
                else
                {
                    return AccessDeniedResult();
                }
            }
        }

        #region 方法

        /// <summary>
        /// 上传数据
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private async Task UploadData(Action<byte[]> action)
        {
            var bodySize = long.Parse((string)Request.Headers["Content-Length"]);
            var contentLeng = 0L;
            if (Request.Headers.Keys.Contains("X-Amz-Decoded-Content-Length"))
            {
                contentLeng = long.Parse((string)Request.Headers["X-Amz-Decoded-Content-Length"]);
            }
            else
            {
                contentLeng = bodySize;
            }
            byte[] bufferContent = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                while (memoryStream.Length < bodySize)
                {
                    await Request.Body.CopyToAsync(memoryStream);
                }
                if (memoryStream.Length <= contentLeng)
                {
                    bufferContent = memoryStream.ToArray();
                }
                else
                {
                    //aws分片签名上传：每块为"大小(16进制);chunk-signature=...\r\n数据\r\n"，只取各块的数据
                    byte[] body = memoryStream.ToArray();
                    bufferContent = new byte[contentLeng];
                    for (int position = 0, length = 0; length < contentLeng;)
                    {
                        int lineEnd = Array.IndexOf(body, (byte)'\n', position);
                        int size = Convert.ToInt32(Encoding.ASCII.GetString(body, position, lineEnd - position).Split(';')[0].Trim(), 16);
                        Array.Copy(body, lineEnd + 1, bufferContent, length, size);
                        length += size;
                        position = lineEnd + 1 + size + 2;
                    }
                }
            }

            if (null != action) action(bufferContent);
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="data"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        private async Task DownloadData(System.IO.Stream stream, byte[] data, CancellationToken cancel)
        {
            await stream.WriteAsync(data, 0, data.Length, cancel);
            await stream.FlushAsync(cancel);
        }

        private ObjectResult InternalErrorResult(Exception ex)
        {
            var message = "We encountered an internal error.Please try again，ex:" + ex.Message;
            return VerificationFailedResult(S3ErrorCode.InternalError, HttpStatusCode.BadRequest, message);
        }

        private ObjectResult VerificationFailedResult(S3ErrorCode s3ErrorCode, HttpStatusCode httpStatusCode, string message)
        {
            var error = new S3ErrorResult()
            {
                Code = s3ErrorCode.ToString(),
                Message = message,
                RequestId = HttpContext.TraceIdentifier,
                Resource = ""
            };
            var errorResult = new ObjectResult(error.XmlSerialize()) { StatusCode = (int)httpStatusCode };
            return errorResult;

        }

        private ObjectResult AccessDeniedResult()
        {
            //返回错误提示
            var message = "Access Denied";
            return VerificationFailedResult(S3ErrorCode.AccessDenied, HttpStatusCode.Forbidden, message);
        }

        #endregion

    }




}
