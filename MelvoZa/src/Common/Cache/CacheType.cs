namespace MelvoZa.Common.Cache
{
    public enum CacheType
    {
        Local,
        Memcached,
        Redis
    }
}
