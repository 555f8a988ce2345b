// Stand-in for System.DrawingCore.Imaging's colour adjustments (ZKWeb.System.Drawing): a pixel format, and the colour
// remap table and 5x5 colour matrix that a Graphics applies to an image it draws.
using SkiaSharp;

namespace System.DrawingCore.Imaging
{
    public enum PixelFormat
    {
        Format24bppRgb,
        Format32bppArgb
    }

    public enum ColorAdjustType
    {
        Default,
        Bitmap
    }

    public enum ColorMatrixFlag
    {
        Default
    }

    public sealed class ColorMap
    {
        public Color OldColor { get; set; }

        public Color NewColor { get; set; }
    }

    /// <summary>
    /// A 5x5 matrix a colour (red, green, blue, alpha, 1; each 0 to 1) is multiplied by, as a row.
    /// </summary>
    public sealed class ColorMatrix
    {
        private readonly float[][] matrix;

        public ColorMatrix(float[][] newColorMatrix)
        {
            matrix = newColorMatrix;
        }

        /// <summary>
        /// The same transform as SkiaSharp's 4x5 matrix: one row per result channel.
        /// </summary>
        internal float[] ToSk()
        {
            var sk = new float[20];
            for (int channel = 0; channel < 4; channel++)
            {
                for (int source = 0; source < 5; source++)
                {
                    sk[channel * 5 + source] = matrix[source][channel];
                }
            }
            return sk;
        }
    }

    public sealed class ImageAttributes : IDisposable
    {
        internal ColorMap[] RemapTable { get; private set; }

        internal ColorMatrix ColorMatrix { get; private set; }

        public void SetRemapTable(ColorMap[] map, ColorAdjustType type)
        {
            RemapTable = map;
        }

        public void SetColorMatrix(ColorMatrix newColorMatrix, ColorMatrixFlag mode, ColorAdjustType type)
        {
            ColorMatrix = newColorMatrix;
        }

        /// <summary>
        /// A copy of the bitmap with the remapped colours replaced.
        /// </summary>
        internal SKBitmap Remap(SKBitmap bitmap)
        {
            SKBitmap copy = bitmap.Copy(SKColorType.Rgba8888);
            foreach (ColorMap map in RemapTable ?? new ColorMap[0])
            {
                SKColor oldColor = map.OldColor.ToSk();
                for (int y = 0; y < copy.Height; y++)
                {
                    for (int x = 0; x < copy.Width; x++)
                    {
                        if (copy.GetPixel(x, y) == oldColor)
                        {
                            copy.SetPixel(x, y, map.NewColor.ToSk());
                        }
                    }
                }
            }
            return copy;
        }

        public void Dispose()
        {
        }
    }
}
