using System;
using System.IO;
using SkiaSharp;

namespace MelvoZa.Website.Utils
{
    /// <summary>
    /// Helpers of the website's handlers.
    /// </summary>
    public static partial class CommonHelper
    {
        /// <summary>
        /// The image made to fit within width x height (its proportions kept, never enlarged), as PNG of the quality
        /// given (0 to 100).
        /// </summary>
        public static Stream CompressImage(Stream image, int width, int height, int quality)
        {
            using (SKBitmap source = SKBitmap.Decode(image))
            {
                double scale = Math.Min(1, Math.Min((double)width / source.Width, (double)height / source.Height));
                var size = new SKImageInfo(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale)));
                using (SKBitmap resized = source.Resize(size, new SKSamplingOptions(SKFilterMode.Linear)))
                using (SKImage result = SKImage.FromBitmap(resized))
                using (SKData data = result.Encode(SKEncodedImageFormat.Png, quality))
                {
                    return new MemoryStream(data.ToArray());
                }
            }
        }
    }
}
