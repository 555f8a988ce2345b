namespace MelvoZa.Common.Cache
{
    /// <summary>
    /// How a named cache is kept.
    /// </summary>
    public class CacheConfig
    {
        public string CacheName { get; set; }

        /// <summary>
        /// The entries are kept until removed (no expiry of their own).
        /// </summary>
        public bool Appendonly { get; set; }

        /// <summary>
        /// Entries read from Redis are kept in this process too (client-side caching).
        /// </summary>
        public bool EnableCSC { get; set; }

        /// <summary>
        /// Seconds an entry lives when it is added without a dependency; 0 keeps it.
        /// </summary>
        public double ExpiredSeconds { get; set; }
    }
}
