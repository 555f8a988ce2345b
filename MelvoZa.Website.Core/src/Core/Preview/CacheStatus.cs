namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// States of a file in the local file cache.
    /// </summary>
    public enum CacheStatus
    {
        None = 0,
        Caching = 1,
        Cached = 2
    }
}
