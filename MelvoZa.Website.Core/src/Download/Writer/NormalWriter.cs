using System.IO;
using MelvoZa.Downloader.Model;
using MelvoZa.Encryption;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace MelvoZa.Website.Download.Writer
{
    /// <summary>
    /// Writes a file as it is stored. Sent straight to the client (not into a zip), the file goes out as an
    /// attachment with its name and type; a Range header that starts past byte 0 resumes it from there.
    /// </summary>
    public class NormalWriter : WriterBase
    {
        public override bool WriteData(Stream stream, Stream outputStream, string fileName, string contentType, DownloadDocInfo downloadDocInfo, EncryptedEngine encryptedEngine)
        {
            HttpContext context = Code_Expand.HttpContext.Current;
            if (context != null && outputStream == context.Response.Body)
            {
                HttpResponse response = context.Response;
                response.ContentType = contentType;
                var disposition = new ContentDispositionHeaderValue("attachment");
                disposition.SetHttpFileName(fileName);
                response.Headers[HeaderNames.ContentDisposition] = disposition.ToString();
                response.Headers[HeaderNames.AcceptRanges] = "bytes";
                if (stream.CanSeek)
                {
                    long length = stream.Length;
                    long start = 0;
                    RangeHeaderValue range;
                    if (RangeHeaderValue.TryParse(context.Request.Headers[HeaderNames.Range].ToString(), out range) && range.Ranges.Count == 1)
                    {
                        start = GetRangeStart(range);
                    }
                    if (start > 0 && start < length)
                    {
                        response.StatusCode = StatusCodes.Status206PartialContent;
                        response.Headers[HeaderNames.ContentRange] = new ContentRangeHeaderValue(start, length - 1, length).ToString();
                        stream.Position = start;
                    }
                    else
                    {
                        start = 0;
                    }
                    response.ContentLength = length - start;
                }
            }
            stream.CopyTo(outputStream);
            return true;
        }

        private static long GetRangeStart(RangeHeaderValue range)
        {
            foreach (RangeItemHeaderValue item in range.Ranges)
            {
                return item.From ?? 0;
            }
            return 0;
        }
    }
}
