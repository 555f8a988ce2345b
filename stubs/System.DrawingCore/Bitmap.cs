// Stand-in for System.DrawingCore.Bitmap (ZKWeb.System.Drawing): a bitmap read from an image file or stream, or made
// blank, with SkiaSharp.
using SkiaSharp;
using System.DrawingCore.Imaging;
using System.IO;

namespace System.DrawingCore
{
    public sealed class Bitmap : Image
    {
        public Bitmap(string filename)
            : this(File.ReadAllBytes(filename), nameof(filename))
        {
        }

        /// <summary>
        /// Reads the image from the stream's current position.
        /// </summary>
        public Bitmap(Stream stream)
            : this(ReadAll(stream), nameof(stream))
        {
        }

        private static byte[] ReadAll(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            return data.ToArray();
        }

        public Bitmap(int width, int height, PixelFormat format)
        {
            SkBitmap = new SKBitmap(width, height, SKColorType.Rgba8888,
                format == PixelFormat.Format24bppRgb ? SKAlphaType.Opaque : SKAlphaType.Premul);
        }

        public void SetResolution(float xDpi, float yDpi)
        {
            VerticalResolution = yDpi;
        }

        private Bitmap(byte[] data, string parameter)
        {
            using (var codec = SKCodec.Create(new MemoryStream(data)))
            {
                if (codec == null)
                {
                    throw new ArgumentException("Parameter is not valid.", parameter);
                }
                EncodedFormat = codec.EncodedFormat;
            }
            EncodedData = data;
            SkBitmap = SKBitmap.Decode(data);
        }
    }
}
