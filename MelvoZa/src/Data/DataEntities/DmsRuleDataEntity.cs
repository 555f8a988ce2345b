using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A rule; RuleType as in MelvoZa.Rule.EDoc2RuleType.
    /// </summary>
    public class DmsRuleDataEntity
    {
        [Key]
        public int RuleId { get; set; }

        public int CatalogId { get; set; }

        public string RuleName { get; set; }

        [StringLength(4000)]
        public string RuleContent { get; set; }

        [StringLength(4000)]
        public string RuleDescription { get; set; }

        public string RuleValue { get; set; }

        public int RuleType { get; set; }
    }
}
