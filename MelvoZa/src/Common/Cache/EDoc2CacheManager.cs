using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using MelvoZa.Api.Configuration;
using MelvoZa.Common.Cache.CacheDependency;
using Newtonsoft.Json;

namespace MelvoZa.Common.Cache
{
    /// <summary>
    /// A named cache. Setting "CacheModule" chooses where entries live: "local" (default) keeps them in this
    /// process, shared by every manager of the same name; "redis" keeps them in Redis (setting "Redis:ConnectionString",
    /// default "127.0.0.1:6379"), under the key "{CacheName}:{key}".
    /// </summary>
    public class EDoc2CacheManager
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Entry>> localCaches = new ConcurrentDictionary<string, ConcurrentDictionary<string, Entry>>();
        private static readonly JsonSerializerSettings redisJson = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
        private static readonly object redisLocker = new object();
        private static bool redisInitialized;

        private readonly CacheConfig config;
        private readonly ConcurrentDictionary<string, Entry> local;

        public EDoc2CacheManager(CacheConfig config)
        {
            this.config = config;
            local = localCaches.GetOrAdd(config.CacheName, name => new ConcurrentDictionary<string, Entry>());
            if (IsRedis)
            {
                InitializeRedis();
            }
        }

        public EDoc2CacheManager(string cacheName) : this(new CacheConfig { CacheName = cacheName })
        {
        }

        public EDoc2CacheManager(string cacheName, bool enableCSC) : this(new CacheConfig { CacheName = cacheName, EnableCSC = enableCSC })
        {
        }

        /// <summary>
        /// "local" or "redis".
        /// </summary>
        /// <summary>
        /// The time as seconds since 1970-01-01 UTC, the stamp the cache keeps of a user's changes.
        /// </summary>
        public static long? GetUserChangeTimestamp(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        public static string CacheModule
        {
            get { return ConfigManager.Get("CacheModule", "local"); }
        }

        public static string RedisConnectionString
        {
            get { return ConfigManager.Get("Redis:ConnectionString", "127.0.0.1:6379"); }
        }

        private static bool IsRedis
        {
            get { return CacheModule.ToLower() == "redis"; }
        }

        public object this[string key]
        {
            get { return Get(key); }
            set { Add(key, value); }
        }

        public object this[string key, ExpirationCacheDependency dependency]
        {
            set { Add(key, value, dependency); }
        }

        public void Add(string key, object value)
        {
            Add(key, value, config.ExpiredSeconds > 0 ? new ExpirationCacheDependency(DateTime.Now.AddSeconds(config.ExpiredSeconds)) : null);
        }

        public void Add(string key, object value, ExpirationCacheDependency dependency)
        {
            DateTime? expiration = dependency?.ExpirationTime;
            if (IsRedis)
            {
                string redisKey = RedisKey(key);
                if (expiration.HasValue)
                {
                    int seconds = Math.Max(1, (int)(expiration.Value - DateTime.Now).TotalSeconds);
                    global::RedisHelper.Set(redisKey, JsonConvert.SerializeObject(value, redisJson), seconds);
                }
                else
                {
                    global::RedisHelper.Set(redisKey, JsonConvert.SerializeObject(value, redisJson));
                }
                if (!config.EnableCSC)
                {
                    return;
                }
            }
            local[key] = new Entry { Value = value, Expiration = expiration };
        }

        public object Get(string key)
        {
            Entry entry;
            if (local.TryGetValue(key, out entry))
            {
                if (!entry.Expiration.HasValue || entry.Expiration.Value > DateTime.Now)
                {
                    return entry.Value;
                }
                local.TryRemove(key, out entry);
            }
            if (IsRedis)
            {
                string json = global::RedisHelper.Get(RedisKey(key));
                return json == null ? null : JsonConvert.DeserializeObject(json, redisJson);
            }
            return null;
        }

        public bool ContainsKey(string key)
        {
            return Get(key) != null;
        }

        public void Remove(string key)
        {
            Entry entry;
            local.TryRemove(key, out entry);
            if (IsRedis)
            {
                global::RedisHelper.Del(RedisKey(key));
            }
        }

        /// <summary>
        /// The same as ClearAll.
        /// </summary>
        public void Clear()
        {
            ClearAll();
        }

        public void ClearAll()
        {
            local.Clear();
            if (IsRedis)
            {
                string[] keys = global::RedisHelper.Keys(RedisKey("*"));
                if (keys.Length > 0)
                {
                    global::RedisHelper.Del(keys.Select(k => k.Substring(global::RedisHelper.Prefix?.Length ?? 0)).ToArray());
                }
            }
        }

        /// <summary>
        /// Whether a TCP connection to host:port opens.
        /// </summary>
        public static bool ValidateTcpIsConnection(string host, int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(host, port).Wait(3000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void InitializeRedis()
        {
            lock (redisLocker)
            {
                if (!redisInitialized)
                {
                    global::RedisHelper.Initialization(new CSRedis.CSRedisClient(RedisConnectionString));
                    redisInitialized = true;
                }
            }
        }

        private string RedisKey(string key)
        {
            return config.CacheName + ":" + key;
        }

        private class Entry
        {
            public object Value;
            public DateTime? Expiration;
        }
    }
}
