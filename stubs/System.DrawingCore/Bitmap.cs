// Stand-in for System.DrawingCore.Bitmap (ZKWeb.System.Drawing): a bitmap read from an image file with SkiaSharp.
using SkiaSharp;
using System.IO;

namespace System.DrawingCore
{
    public sealed class Bitmap : Image
    {
        public Bitmap(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            using (var codec = SKCodec.Create(new MemoryStream(data)))
            {
                if (codec == null)
                {
                    throw new ArgumentException("Parameter is not valid.", nameof(filename));
                }
                EncodedFormat = codec.EncodedFormat;
            }
            EncodedData = data;
            SkBitmap = SKBitmap.Decode(data);
        }
    }
}
