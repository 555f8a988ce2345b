using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The S3 API over the company and personal folders (the PublicRoot/PersonalRoot paths Startup rewrites to
    /// /s3/{bucket}), and its refusals.
    /// </summary>
    [Collection("server")]
    public class S3Tests
    {
        private readonly ServerFixture server;

        public S3Tests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ObjectPutUnderPublicRootIsListedReadAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string folder = "s3-" + Guid.NewGuid().ToString("N");

            Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Put, $"/PublicRoot/{folder}/a.txt", token, "first content")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Put, $"/PublicRoot/{folder}/b.txt", token, "second")).StatusCode);
            string list = await (await SendAsync(HttpMethod.Get, $"/PublicRoot?prefix={folder}/&delimiter=/", token)).Content.ReadAsStringAsync();
            Assert.Contains($"<Key>{folder}/a.txt</Key>", list);
            Assert.Contains("<Size>6</Size>", list);
            Assert.Equal("first content", await (await SendAsync(HttpMethod.Get, $"/PublicRoot/{folder}/a.txt", token)).Content.ReadAsStringAsync());

            Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Delete, $"/PublicRoot/{folder}/a.txt", token)).StatusCode);
            HttpResponseMessage gone = await SendAsync(HttpMethod.Get, $"/PublicRoot/{folder}/a.txt", token);
            Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
            Assert.Contains("<Code>NoSuchKey</Code>", await gone.Content.ReadAsStringAsync());
            Assert.DoesNotContain("a.txt", await (await SendAsync(HttpMethod.Get, $"/PublicRoot?prefix={folder}/", token)).Content.ReadAsStringAsync());

            string uploadId = Regex.Match(await (await SendAsync(HttpMethod.Post, $"/PublicRoot/{folder}/big.bin?uploads", token)).Content.ReadAsStringAsync(), "<UploadId>(.+?)</UploadId>").Groups[1].Value;
            await SendAsync(HttpMethod.Put, $"/PublicRoot/{folder}/big.bin?partNumber=1&uploadId={uploadId}", token, "part one");
            Assert.Contains("<PartNumber>1</PartNumber>", await (await SendAsync(HttpMethod.Get, $"/PublicRoot/{folder}/big.bin?uploadId={uploadId}", token)).Content.ReadAsStringAsync());
            await SendAsync(HttpMethod.Delete, $"/PublicRoot/{folder}/big.bin?uploadId={uploadId}", token);
        }

        [Fact]
        public async Task ChunkSignedObjectsAndPartsAreStoredWithoutTheirChunkHeaders()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string folder = "s3-" + Guid.NewGuid().ToString("N");
            string chunked = "5;chunk-signature=aaaa\r\nhello\r\n6;chunk-signature=bbbb\r\n world\r\n0;chunk-signature=cccc\r\n\r\n";

            Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Put, $"/PublicRoot/{folder}/a.txt", token, chunked, "11")).StatusCode);
            Assert.Equal("hello world", await (await SendAsync(HttpMethod.Get, $"/PublicRoot/{folder}/a.txt", token)).Content.ReadAsStringAsync());

            string uploadId = Regex.Match(await (await SendAsync(HttpMethod.Post, $"/PublicRoot/{folder}/b.txt?uploads", token)).Content.ReadAsStringAsync(), "<UploadId>(.+?)</UploadId>").Groups[1].Value;
            Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Put, $"/PublicRoot/{folder}/b.txt?partNumber=1&uploadId={uploadId}", token, chunked, "11")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await SendAsync(HttpMethod.Post, $"/PublicRoot/{folder}/b.txt?uploadId={uploadId}", token, "<CompleteMultipartUpload/>")).StatusCode);
            Assert.Equal("hello world", await (await SendAsync(HttpMethod.Get, $"/PublicRoot/{folder}/b.txt", token)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UnsignedRequestsOtherBucketsAndUnknownUploadsAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            HttpResponseMessage unsigned = await SendAsync(HttpMethod.Get, "/PublicRoot?prefix=", "wrong");
            Assert.Equal(HttpStatusCode.Forbidden, unsigned.StatusCode);
            Assert.Contains("<Code>AccessDenied</Code>", await unsigned.Content.ReadAsStringAsync());
            HttpResponseMessage other = await SendAsync(HttpMethod.Get, "/s3/Other?prefix=", token);
            Assert.Equal(HttpStatusCode.NotFound, other.StatusCode);
            Assert.Contains("<Code>NoSuchBucket</Code>", await other.Content.ReadAsStringAsync());
            HttpResponseMessage upload = await SendAsync(HttpMethod.Post, "/PublicRoot/x.txt?uploadId=none", token);
            Assert.Contains("<Code>NoSuchUpload</Code>", await upload.Content.ReadAsStringAsync());
        }

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, string token, string content = null, string decodedLength = null)
        {
            var request = new HttpRequestMessage(method, path);
            request.Headers.Add("token", token);
            if (content != null)
            {
                request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(content));
            }
            if (decodedLength != null)
            {
                // A body in aws-chunked encoding, as the AWS SDKs send with signed chunks.
                request.Headers.Add("X-Amz-Decoded-Content-Length", decodedLength);
                request.Content.Headers.ContentEncoding.Add("aws-chunked");
            }
            return server.Client.SendAsync(request);
        }
    }
}
