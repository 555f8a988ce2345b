namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int GetFilePermissionTemplate(int fileId, ref int templateId);
    }
}
