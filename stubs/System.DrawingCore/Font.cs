// Stand-in for System.DrawingCore.Font, Brush and SolidBrush (ZKWeb.System.Drawing): a font of a family and a size
// in points (SkiaSharp takes a like-named family, else its default), and a one-colour brush.
namespace System.DrawingCore
{
    public sealed class Font : IDisposable
    {
        public Font(string familyName, float emSize)
        {
            Name = familyName;
            Size = emSize;
        }

        public string Name { get; private set; }

        public float Size { get; private set; }

        public void Dispose()
        {
        }
    }

    public abstract class Brush : IDisposable
    {
        internal abstract Color Color { get; }

        public void Dispose()
        {
        }
    }

    public sealed class SolidBrush : Brush
    {
        private readonly Color color;

        public SolidBrush(Color color)
        {
            this.color = color;
        }

        internal override Color Color
        {
            get { return color; }
        }
    }
}
