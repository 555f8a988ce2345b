namespace MelvoZa.Services
{
    public class EDoc2FolderManagement : EDoc2ServiceBase, IEDoc2FolderManagement, IBaseManagement
    {
    }
}
