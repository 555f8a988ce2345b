using System;
using MelvoZa.Common.Cache;

namespace MelvoZa.NetCoreApi.Entity
{
    /// <summary>
    /// The program's Redis calls, on the client that the cache module connects to.
    /// </summary>
    public static class RedisHelper
    {
        public static bool IsConnected()
        {
            try
            {
                EDoc2CacheManager.InitializeRedis();
                return global::RedisHelper.Ping();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static long IncrBy(string key, long value)
        {
            return global::RedisHelper.IncrBy(key, value);
        }

        public static long Del(params string[] keys)
        {
            return global::RedisHelper.Del(keys);
        }
    }
}
