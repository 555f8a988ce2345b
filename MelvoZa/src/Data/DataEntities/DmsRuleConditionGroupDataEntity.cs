using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A condition group of a rule.
    /// </summary>
    public class DmsRuleConditionGroupDataEntity
    {
        [Key]
        public int GroupId { get; set; }

        public int RuleId { get; set; }

        public string GroupName { get; set; }

        public int RuleConditionAndOr { get; set; }
    }
}
