// Stand-in for System.DrawingCore.Imaging.ImageFormat (ZKWeb.System.Drawing): the file formats an image is saved in.
using SkiaSharp;

namespace System.DrawingCore.Imaging
{
    public sealed class ImageFormat
    {
        private ImageFormat(SKEncodedImageFormat skFormat)
        {
            SkFormat = skFormat;
        }

        internal SKEncodedImageFormat SkFormat { get; private set; }

        public static ImageFormat Jpeg { get; } = new ImageFormat(SKEncodedImageFormat.Jpeg);

        public static ImageFormat Gif { get; } = new ImageFormat(SKEncodedImageFormat.Gif);

        public static ImageFormat Png { get; } = new ImageFormat(SKEncodedImageFormat.Png);
    }
}
