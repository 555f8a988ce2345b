using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Log
{
    /// <summary>
    /// A log archive: the file (name, storage key) that archived logs were written to, in which region and storage.
    /// </summary>
    public class ArchiveRecordModel
    {
        [Key]
        public int Id { get; set; }

        public int RegionId { get; set; }

        public int StorageId { get; set; }

        public string FileName { get; set; }

        public string FileKey { get; set; }

        public DateTime CreateTime { get; set; }

        public int CreatorId { get; set; }
    }
}
