namespace MelvoZa.Services
{
    public class EncryptionManagement : EDoc2ServiceBase, IEncryptionManagement, IBaseManagement
    {
    }
}
