namespace MelvoZa.Services
{
    public class FDFSManagement : EDoc2ServiceBase, IFDFSManagement, IBaseManagement
    {
    }
}
