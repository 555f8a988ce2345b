using System;

namespace MelvoZa.Storage
{
    /// <summary>
    /// A directory of a storage server. DirStorageType tells what it holds: 0 documents, 1 converted files,
    /// 2 imported history data.
    /// </summary>
    public class IEDoc2StorageDirectory
    {
        public int DirId { get; set; }

        public int AreaId { get; set; }

        public int ServerId { get; set; }

        /// <summary>
        /// The directory's path on disk.
        /// </summary>
        public string DirPath { get; set; }

        public int DirSortOrder { get; set; }

        public long DirMaxSize { get; set; }

        public string DirUserName { get; set; }

        public string DirPassword { get; set; }

        public int DirStorageType { get; set; }

        public DateTime DirModifyTime { get; set; }
    }
}
