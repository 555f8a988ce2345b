namespace MelvoZa.Services
{
    public class SystemManagement : EDoc2ServiceBase, ISystemManagement, IBaseManagement
    {
    }
}
