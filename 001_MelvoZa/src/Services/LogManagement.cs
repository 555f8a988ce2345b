namespace MelvoZa.Services
{
    public class LogManagement : EDoc2ServiceBase, ILogManagement, IBaseManagement
    {
    }
}
