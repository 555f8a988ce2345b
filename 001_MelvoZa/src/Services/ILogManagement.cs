namespace MelvoZa.Services
{
    /// <summary>
    /// Operation logs.
    /// </summary>
    public interface ILogManagement
    {
        int GetPublishFileDownloadCount(int fileId, string publishCode);

        int GetFilePublishPreviewCount(int fileId, string publishCode);
    }
}
