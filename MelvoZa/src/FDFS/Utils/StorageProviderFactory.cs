using System;
using System.Linq;
using MelvoZa.FDFS.Storage;
using MelvoZa.Region;

namespace MelvoZa.FDFS.Utils
{
    /// <summary>
    /// Reads the settings of a storage's provider from the storage's settings list.
    /// </summary>
    public static class StorageProviderFactory
    {
        /// <summary>
        /// The object-storage settings of the storage (its "Ceph_" settings: endpoint, access key, secret key,
        /// bucket) and the storage itself; no settings for a storage that has none (a local one).
        /// </summary>
        public static Tuple<CephConfig, EDoc2RegionStorage> ParserConfig(EDoc2RegionStorage storage)
        {
            var settings = (storage?.StorageConfigList ?? new System.Collections.Generic.List<EDoc2RegionStorageConfig>())
                .Where(c => c.ConfigName != null && c.ConfigName.StartsWith("Ceph_"))
                .ToDictionary(c => c.ConfigName.Substring("Ceph_".Length), c => c.Value);
            if (settings.Count == 0)
            {
                return Tuple.Create<CephConfig, EDoc2RegionStorage>(null, storage);
            }
            string value;
            return Tuple.Create(new CephConfig
            {
                Endpoint = settings.TryGetValue("Endpoint", out value) ? value : null,
                AccessKey = settings.TryGetValue("AccessKey", out value) ? value : null,
                SecretKey = settings.TryGetValue("SecretKey", out value) ? value : null,
                BucketName = settings.TryGetValue("BucketName", out value) ? value : null
            }, storage);
        }
    }
}
