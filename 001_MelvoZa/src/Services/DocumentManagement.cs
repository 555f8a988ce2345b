namespace MelvoZa.Services
{
    public class DocumentManagement : EDoc2ServiceBase, IDocumentManagement, IBaseManagement
    {
    }
}
