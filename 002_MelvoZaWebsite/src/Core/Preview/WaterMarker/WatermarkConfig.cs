namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// What one watermarking run works on.
    /// </summary>
    public class WatermarkConfig
    {
    }
}
