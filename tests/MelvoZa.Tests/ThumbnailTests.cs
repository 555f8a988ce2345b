using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A file's thumbnail: the first request queues its task, the converter makes it, later requests serve it.
    /// </summary>
    [Collection("server")]
    public class ThumbnailTests
    {
        private readonly ServerFixture server;

        public ThumbnailTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ImageThumbnailComesBackAsAJpegOfTheThumbnailSize()
        {
            int fileId = await UploadAsync("picture.bmp", Bmp(400, 300));

            byte[] thumbnail = await ThumbnailAsync(fileId);

            Assert.Equal((128, 96), JpegSize(thumbnail));
        }

        [Fact]
        public async Task FileThatIsNoImageHasNoThumbnail()
        {
            int fileId = await UploadAsync("notes.txt", Encoding.UTF8.GetBytes("no image"));

            Assert.Empty(await ThumbnailAsync(fileId));
        }

        [Fact]
        public async Task DoneThumbnailIsFoundByTheMd5OfItsSource()
        {
            byte[] image = Bmp(40, 40);
            image[60] = (byte)DateTime.Now.Ticks;
            int fileId = await UploadAsync("found.bmp", image);
            await ThumbnailAsync(fileId);
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(image));

            JsonElement tasks = await server.WebCoreAsync("StorageManager", "GetThumbnailTaskByMD5", token, ("regionId", "1"), ("fileMd5", md5));
            JsonElement stored = await server.WebCoreAsync("StorageManager", "GetThumConversionFileStorageInfo", token, ("regionId", "1"), ("fileMd5", md5));

            Assert.Equal(fileId, JsonDocument.Parse(tasks.GetProperty("edoc2ThumbnailTasks").GetString()).RootElement[0].GetProperty("FileId").GetInt32());
            Assert.Single(JsonDocument.Parse(stored.GetProperty("fileStorageInfos").GetString()).RootElement.EnumerateArray());
            Assert.Equal("[]", (await server.WebCoreAsync("StorageManager", "GetThumbnailTaskByMD5", token, ("regionId", "1"), ("fileMd5", "00"))).GetProperty("edoc2ThumbnailTasks").GetString());
        }

        private async Task<int> UploadAsync(string name, byte[] content)
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement upload = await server.UploadAsync(token, 7, Guid.NewGuid().ToString("N") + name, content);
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private async Task<byte[]> ThumbnailAsync(int fileId)
        {
            byte[] body = Array.Empty<byte>();
            for (int i = 0; i < 20 && body.Length == 0; i++)
            {
                await Task.Delay(i == 0 ? 0 : 500);
                body = await server.Client.GetByteArrayAsync($"/Thumbnails/default/{fileId}.jpg");
            }
            return body;
        }

        /// <summary>
        /// A black 24-bit BMP image (its rows of a width that is a multiple of 4 need no padding).
        /// </summary>
        internal static byte[] Bmp(int width, int height)
        {
            byte[] bmp = new byte[54 + width * height * 3];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(width).CopyTo(bmp, 18);
            BitConverter.GetBytes(height).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            return bmp;
        }

        internal static (int, int) JpegSize(byte[] jpeg)
        {
            int i = 2;
            while (jpeg[i + 1] != 0xC0 && jpeg[i + 1] != 0xC2)
            {
                i += 2 + (jpeg[i + 2] << 8 | jpeg[i + 3]);
            }
            return (jpeg[i + 7] << 8 | jpeg[i + 8], jpeg[i + 5] << 8 | jpeg[i + 6]);
        }
    }
}
