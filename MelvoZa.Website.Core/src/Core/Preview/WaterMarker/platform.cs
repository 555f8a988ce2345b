namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Kinds of client a file is shown on.
    /// </summary>
    public enum platform
    {
        PC = 1
    }
}
