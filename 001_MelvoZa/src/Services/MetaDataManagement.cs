namespace MelvoZa.Services
{
    public class MetaDataManagement : EDoc2ServiceBase, IMetaDataManagement, IBaseManagement
    {
    }
}
