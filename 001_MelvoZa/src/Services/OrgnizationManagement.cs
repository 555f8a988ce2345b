namespace MelvoZa.Services
{
    public class OrgnizationManagement : EDoc2ServiceBase, IOrgnizationManagement, IBaseManagement
    {
    }
}
