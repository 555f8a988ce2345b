using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A rule in a list of storage rules (StorageRuleType as in MelvoZa.FDFS.StorageRuleType), in RuleSort order.
    /// </summary>
    public class DmsStorageRuleDataEntity
    {
        [Key]
        public int StorageRuleId { get; set; }

        public int RuleId { get; set; }

        public string RuleName { get; set; }

        public int RuleSort { get; set; }

        public int StorageRuleType { get; set; }

        public bool IsApply { get; set; }
    }
}
