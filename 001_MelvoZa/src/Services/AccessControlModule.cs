namespace MelvoZa.Services
{
    public class AccessControlModule : EDoc2ServiceBase, IAccessControlModule, IBaseManagement
    {
    }
}
