using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.Region.Dto
{
    /// <summary>
    /// The storage a region gets on its first start.
    /// </summary>
    public class InitRegionStorageDto
    {
        public string StorageName { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        /// <summary>
        /// The storage's root folder.
        /// </summary>
        public string StoragePath { get; set; }

        public bool Mount { get; set; }

        /// <summary>
        /// The storage's settings as JSON.
        /// </summary>
        public string StorageConfig { get; set; }

        /// <summary>
        /// The root folders of the storages a branch region starts with (one storage each), instead of StoragePath.
        /// </summary>
        public List<string> StoragePaths { get; set; }
    }
}
