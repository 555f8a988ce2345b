namespace MelvoZa.Services
{
    /// <summary>
    /// Shares of files and folders.
    /// </summary>
    public interface IShareManagement
    {
        int HashSharePermission(string token, int shareId, int permission, int fileId, out bool result);
    }
}
