namespace MelvoZa.Services
{
    public class ConversionManagement : EDoc2ServiceBase, IConversionManagement, IBaseManagement
    {
    }
}
