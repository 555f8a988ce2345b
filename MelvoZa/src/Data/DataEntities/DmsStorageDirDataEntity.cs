using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A directory of a storage server, in a storage area (0: none).
    /// </summary>
    public class DmsStorageDirDataEntity
    {
        [Key]
        public int DirId { get; set; }

        public int AreaId { get; set; }

        public int ServerId { get; set; }

        public string DirPath { get; set; }

        public int DirSortOrder { get; set; }

        public long DirMaxSize { get; set; }

        public string DirUserName { get; set; }

        public string DirPassword { get; set; }

        public int DirStorageType { get; set; }

        public DateTime DirModifyTime { get; set; }
    }
}
