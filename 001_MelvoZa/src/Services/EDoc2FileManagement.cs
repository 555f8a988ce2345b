namespace MelvoZa.Services
{
    public class EDoc2FileManagement : EDoc2ServiceBase, IEDoc2FileManagement, IBaseManagement
    {
    }
}
