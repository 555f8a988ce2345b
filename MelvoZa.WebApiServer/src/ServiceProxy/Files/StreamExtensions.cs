using System.IO;

namespace MelvoZa.ServiceProxy.Files
{
    /// <summary>
    /// Turns streams into bytes and back.
    /// </summary>
    public static class StreamExtensions
    {
        public static byte[] StreamToBytes(this Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public static Stream BytesToStream(this byte[] bytes)
        {
            return new MemoryStream(bytes);
        }
    }
}
