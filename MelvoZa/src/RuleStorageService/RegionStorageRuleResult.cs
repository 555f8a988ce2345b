using MelvoZa.FDFS;

namespace MelvoZa.RuleStorageService
{
    /// <summary>
    /// The storage of a region that new files of a kind go to.
    /// </summary>
    public class RegionStorageRuleResult
    {
        public RuleStorageCode RuleStorageCode { get; set; }

        public StoragePlatform StoragePlatform { get; set; }

        public int StorageId { get; set; }
    }
}
