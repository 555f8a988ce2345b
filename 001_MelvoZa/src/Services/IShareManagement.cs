namespace MelvoZa.Services
{
    /// <summary>
    /// Shares of files and folders.
    /// </summary>
    public interface IShareManagement
    {
    }
}
