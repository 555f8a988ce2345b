using System;

namespace MelvoZa.Common.Cache.CacheDependency
{
    /// <summary>
    /// An entry added with this dependency expires at the given time.
    /// </summary>
    public class ExpirationCacheDependency
    {
        public ExpirationCacheDependency(DateTime expirationTime)
        {
            ExpirationTime = expirationTime;
        }

        public DateTime ExpirationTime { get; private set; }
    }
}
