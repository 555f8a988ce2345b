namespace MelvoZa.ServiceProxy
{
    /// <summary>
    /// Marks the application services of the SDK API (api/services/{Name}/{Method}).
    /// </summary>
    public interface IApplicationService
    {
    }
}
