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

        /// <summary>
        /// The entry expires the given time after it is added.
        /// </summary>
        public ExpirationCacheDependency(TimeSpan expirationSpan)
            : this(DateTime.Now.Add(expirationSpan))
        {
        }

        public DateTime ExpirationTime { get; private set; }
    }
}
