using System;
using System.Collections.Generic;
using MelvoZa.FDFS.Storage;
using MelvoZa.Platform;

namespace MelvoZa.FDFS
{
    /// <summary>
    /// A storage of a region and its space in bytes.
    /// </summary>
    public class EDoc2RegionStorage
    {
        public int StorageId { get; set; }

        public int RegionId { get; set; }

        public string StorageName { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public string StoragePath { get; set; }

        public long TotalSpace { get; set; }

        public long UsedSpace { get; set; }

        public long FreeSpace { get; set; }

        /// <summary>
        /// The free space less the reserved space.
        /// </summary>
        public long AvailableSpace { get; set; }

        public FileStorageType FileStorageType { get; set; }

        public RegionStorageType StorageType { get; set; }

        public RegionStorageStatus StorageStatus { get; set; }

        public long ReservedSpace { get; set; }

        public StorageReservedUnit ReservedUnit { get; set; }

        public List<EDoc2RegionStorageConfig> StorageConfigList { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? UpdateTime { get; set; }
    }
}
