namespace MelvoZa.Services
{
    public class StorageManagement : EDoc2ServiceBase, IStorageManagement, IBaseManagement
    {
    }
}
