using MelvoZa.FDFS;
using MelvoZa.Region;

namespace MelvoZa.RuleStorageService
{
    /// <summary>
    /// The storage a rule chose for a file version: the region that holds it and the storage inside it.
    /// </summary>
    public class RuleStorageResult
    {
        public RuleStorageCode RuleStorageCode { get; set; }

        /// <summary>
        /// The document error code when RuleStorageCode tells a document error.
        /// </summary>
        public int DmsErrorCode { get; set; }

        public int RegionId { get; set; }

        public RegionTypes RegionType { get; set; }

        public string RegionUrl { get; set; }

        public bool IsIntranet { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public int StorageId { get; set; }

        public string StoragePath { get; set; }

        public string ErrorMsg { get; set; }
    }
}
