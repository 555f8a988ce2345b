namespace MelvoZa.Services
{
    public class RuleStorageManagement : EDoc2ServiceBase, IRuleStorageManagement, IBaseManagement
    {
    }
}
