// Stand-in for System.DrawingCore.Graphics (ZKWeb.System.Drawing): draws on an image's bitmap with a SkiaSharp canvas.
using SkiaSharp;
using System.DrawingCore.Drawing2D;
using System.DrawingCore.Imaging;

namespace System.DrawingCore
{
    public sealed class Graphics : IDisposable
    {
        private readonly Image image;
        private SKCanvas canvas;

        private Graphics(Image image)
        {
            this.image = image;
            canvas = new SKCanvas(image.SkBitmap);
        }

        public SmoothingMode SmoothingMode { get; set; }

        public InterpolationMode InterpolationMode { get; set; }

        public PixelOffsetMode PixelOffsetMode { get; set; }

        /// <summary>
        /// A Graphics drawing on the image; the image is saved from its pixels from then on, not as it was read.
        /// </summary>
        public static Graphics FromImage(Image image)
        {
            image.EncodedData = null;
            return new Graphics(image);
        }

        public void Clear(Color color)
        {
            canvas.Clear(color.ToSk());
        }

        public void DrawImageUnscaled(Image source, int x, int y)
        {
            using (SKImage drawn = SKImage.FromBitmap(source.SkBitmap))
            {
                canvas.DrawImage(drawn, x, y, SKSamplingOptions.Default, null);
            }
        }

        /// <summary>
        /// Draws the part srcRect of the image, scaled into destRect.
        /// </summary>
        public void DrawImage(Image source, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit)
        {
            Draw(source.SkBitmap, destRect, srcRect, null);
        }

        /// <summary>
        /// Draws a part of the image, scaled into destRect, its colours remapped and then transformed by the colour matrix.
        /// </summary>
        public void DrawImage(Image source, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight,
            GraphicsUnit srcUnit, ImageAttributes imageAttr)
        {
            using (SKBitmap remapped = imageAttr.Remap(source.SkBitmap))
            using (SKColorFilter filter = imageAttr.ColorMatrix == null ? null : SKColorFilter.CreateColorMatrix(imageAttr.ColorMatrix.ToSk()))
            {
                Draw(remapped, destRect, new Rectangle(srcX, srcY, srcWidth, srcHeight), filter);
            }
        }

        /// <summary>
        /// Draws the text with its top left corner at (x, y); the font's size is in points at the image's resolution.
        /// </summary>
        public void DrawString(string s, Font font, Brush brush, float x, float y)
        {
            using (SKTypeface typeface = SKTypeface.FromFamilyName(font.Name))
            using (var skFont = new SKFont(typeface, font.Size * image.VerticalResolution / 72))
            using (var paint = new SKPaint { Color = brush.Color.ToSk(), IsAntialias = SmoothingMode == SmoothingMode.AntiAlias })
            {
                canvas.DrawText(s, x, y - skFont.Metrics.Ascent, SKTextAlign.Left, skFont, paint);
            }
        }

        private void Draw(SKBitmap source, Rectangle destRect, Rectangle srcRect, SKColorFilter filter)
        {
            SKSamplingOptions sampling = InterpolationMode == InterpolationMode.HighQualityBicubic
                ? new SKSamplingOptions(SKCubicResampler.Mitchell) : new SKSamplingOptions(SKFilterMode.Linear);
            using (SKImage drawn = SKImage.FromBitmap(source))
            using (var paint = new SKPaint { ColorFilter = filter, IsAntialias = SmoothingMode == SmoothingMode.AntiAlias })
            {
                canvas.DrawImage(drawn, srcRect.ToSk(), destRect.ToSk(), sampling, paint);
            }
        }

        public void Dispose()
        {
            if (canvas != null)
            {
                canvas.Flush();
                canvas.Dispose();
                canvas = null;
            }
        }
    }
}
