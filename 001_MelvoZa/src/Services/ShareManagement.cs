namespace MelvoZa.Services
{
    public class ShareManagement : EDoc2ServiceBase, IShareManagement, IBaseManagement
    {
    }
}
