namespace MelvoZa.Services
{
    public class MessageManagement : EDoc2ServiceBase, IMessageManagement, IBaseManagement
    {
    }
}
