namespace MelvoZa.Services
{
    public class SharedStorageProvider : EDoc2ServiceBase, ISharedStorageProvider, IBaseManagement
    {
    }
}
