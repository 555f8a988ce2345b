namespace MelvoZa.Services
{
    /// <summary>
    /// Preview conversion settings and thumbnails.
    /// </summary>
    public interface IConversionManagement
    {
    }
}
