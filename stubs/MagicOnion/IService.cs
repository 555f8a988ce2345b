// Stand-in for MagicOnion's IService<TSelf>: the marker interface that a MagicOnion service interface extends.
namespace MagicOnion
{
    public interface IService<TSelf>
    {
    }
}
