using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A condition of a rule's group; MethodParameters holds the parameter values as JSON.
    /// </summary>
    public class DmsRuleConditionDataEntity
    {
        [Key]
        public int ConditionId { get; set; }

        public int GroupId { get; set; }

        public int RuleId { get; set; }

        public string InputObject { get; set; }

        public string CompareAttr { get; set; }

        [StringLength(4000)]
        public string CompareValue { get; set; }

        public int MemberType { get; set; }

        public int RuleCondintionComparator { get; set; }

        public int RuleConditionAndOr { get; set; }

        [StringLength(4000)]
        public string MethodParameters { get; set; }
    }
}
