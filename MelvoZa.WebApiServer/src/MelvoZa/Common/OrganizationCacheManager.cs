/*
 * Static wrapper around one shared cache named "Organization", created lazily on first access.
 * Add, Get and Remove reject null or empty keys before touching the cache. Add chooses between a
 * plain entry and one with an absolute expiry.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;

namespace MelvoZa.Common
{
    public class OrganizationCacheManager
    {
        static readonly string cacheString = "Organization";

        /// <summary>
        /// This field is public and settable, so a manager assigned here is used by every method.
        /// </summary>
        public static EDoc2CacheManager _CacheManager;

        public static EDoc2CacheManager Cache
        {
            get
            {
                // Created on the first read of Cache, under the "Organization" name.
                if (_CacheManager == null)
                {
                    _CacheManager = new EDoc2CacheManager(cacheString, false);
                }
                return _CacheManager;
            }
        }

        public static CacheType CacheType
        {
            get
            {
                // Always returns Memcached; nothing in this class reads it.
                return CacheType.Memcached;
            }
        }

        /// <summary>
        /// 设置公共缓存
        /// </summary>
        /// <param name="cacheKey">缓存唯一标识</param>
        /// <param name="cacheValue">缓存内容</param>
        /// <returns>是否设置成功</returns>
        public static bool Add(string cacheKey, object cacheValue)
        {
            // Zero seconds means no expiration dependency.
            return Add(cacheKey, cacheValue, 0);
        }

        /// <summary>
        /// 设置公共缓存
        /// </summary>
        /// <param name="cacheKey">缓存唯一标识</param>
        /// <param name="cacheValue">缓存内容</param>
        /// <param name="expiredSeconds">缓存过期秒数</param>
        /// <returns>是否设置成功</returns>
        public static bool Add(string cacheKey, object cacheValue, int expiredSeconds)
        {
            if (string.IsNullOrEmpty(cacheKey))
            {
                return false;
            }
            // Zero or negative stores the entry with no expiry dependency. A value of 60 sets an
            // absolute expiry at local now plus 60 seconds.
            if (expiredSeconds <= 0)
            {
                Cache.Add(cacheKey, cacheValue);
            }
            else
            {
                Cache.Add(cacheKey, cacheValue, new ExpirationCacheDependency(DateTime.Now.AddSeconds(expiredSeconds)));
            }
            return true;
        }

        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <param name="cacheKey">缓存标识</param>
        /// <returns>缓存对象</returns>
        public static object Get(string cacheKey)
        {
            if (!string.IsNullOrEmpty(cacheKey))
            {
                return Cache.Get(cacheKey);
            }
            // Null or empty keys return null without a cache lookup.
            return null;
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        /// <param name="cacheKey">缓存标识</param>
        /// <returns>是否成功</returns>
        public static bool Remove(string cacheKey)
        {
            if (!string.IsNullOrEmpty(cacheKey))
            {
                Cache.Remove(cacheKey);
            }
            // Returns true in every case, including an empty key where nothing is removed.
            return true;
        }
    }
}
