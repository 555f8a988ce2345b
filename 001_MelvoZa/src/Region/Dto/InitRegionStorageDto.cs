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
    }
}
