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
    }
}
