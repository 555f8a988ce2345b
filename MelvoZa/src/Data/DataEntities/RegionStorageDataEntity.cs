using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A storage of a region; the space columns hold the last measured values in bytes.
    /// </summary>
    public class RegionStorageDataEntity
    {
        [Key]
        public int StorageId { get; set; }

        public int RegionId { get; set; }

        public string StorageName { get; set; }

        public int StoragePlatform { get; set; }

        public string StoragePath { get; set; }

        public long TotalSpace { get; set; }

        public long UsedSpace { get; set; }

        public long FreeSpace { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? UpdateTime { get; set; }

        public int FileStorageType { get; set; }

        public int StorageType { get; set; }

        /// <summary>
        /// As in MelvoZa.FDFS.RegionStorageStatus.
        /// </summary>
        public int StorageStatus { get; set; }

        public long ReservedSpace { get; set; }

        public int ReservedUnit { get; set; }

        /// <summary>
        /// The storage's settings as JSON.
        /// </summary>
        [StringLength(4000)]
        public string StorageConfig { get; set; }
    }
}
