namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Kinds of watermark.
    /// </summary>
    public enum WatermarkTypeEnum
    {
        Text = 0,
        Picture = 1
    }
}
