namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        bool MorePublishPreviewTime(string publishCode, int fileId);

        int CalculateAttachParentFilePermission(string token, int fileId, out int permission);
    }
}
