namespace MelvoZa.AppService
{
    /// <summary>
    /// The file service of the SDK API, served as a controller by the dynamic modelling (api/services/File/...).
    /// </summary>
    public class FileAppService : MelvoZa.ServiceProxy.IApplicationService
    {
    }
}
