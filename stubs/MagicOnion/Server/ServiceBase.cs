// Stand-in for MagicOnion's ServiceBase<TService>: the base class of a MagicOnion service implementation;
// TService is the service interface whose methods MapMagicOnionService binds.
namespace MagicOnion.Server
{
    public abstract class ServiceBase<TService> where TService : IService<TService>
    {
    }
}
