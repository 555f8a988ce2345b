// Stand-in for the System.DrawingCore.Drawing2D quality settings of a Graphics (ZKWeb.System.Drawing).
namespace System.DrawingCore.Drawing2D
{
    public enum SmoothingMode
    {
        Default,
        AntiAlias
    }

    public enum InterpolationMode
    {
        Default,
        HighQualityBicubic
    }

    public enum PixelOffsetMode
    {
        Default,
        HighQuality
    }
}
