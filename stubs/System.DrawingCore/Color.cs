// Stand-in for System.DrawingCore.Color (ZKWeb.System.Drawing): an ARGB colour.
using SkiaSharp;

namespace System.DrawingCore
{
    public struct Color
    {
        private Color(int alpha, int red, int green, int blue)
        {
            A = (byte)alpha;
            R = (byte)red;
            G = (byte)green;
            B = (byte)blue;
        }

        public byte A { get; private set; }

        public byte R { get; private set; }

        public byte G { get; private set; }

        public byte B { get; private set; }

        public static Color Transparent
        {
            get { return FromArgb(0, 255, 255, 255); }
        }

        public static Color White
        {
            get { return FromArgb(255, 255, 255, 255); }
        }

        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            return new Color(alpha, red, green, blue);
        }

        internal SKColor ToSk()
        {
            return new SKColor(R, G, B, A);
        }
    }
}
