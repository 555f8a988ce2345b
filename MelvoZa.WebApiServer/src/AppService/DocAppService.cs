using MelvoZa.ServiceProxy;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The document service of the SDK API; its assembly holds the application services.
    /// </summary>
    public class DocAppService : IApplicationService
    {
    }
}
