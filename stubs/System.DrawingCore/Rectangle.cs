// Stand-in for System.DrawingCore.Rectangle and GraphicsUnit (ZKWeb.System.Drawing): a rectangle in pixels.
using SkiaSharp;

namespace System.DrawingCore
{
    public struct Rectangle
    {
        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        internal SKRect ToSk()
        {
            return SKRect.Create(X, Y, Width, Height);
        }
    }

    public enum GraphicsUnit
    {
        Pixel = 2
    }
}
