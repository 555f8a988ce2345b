namespace MelvoZa.Services
{
    public class WatermarkManagement : EDoc2ServiceBase, IWatermarkManagement, IBaseManagement
    {
    }
}
