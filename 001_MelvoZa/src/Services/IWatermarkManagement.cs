namespace MelvoZa.Services
{
    /// <summary>
    /// Watermarks of folders.
    /// </summary>
    public interface IWatermarkManagement
    {
    }
}
