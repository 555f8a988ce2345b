using MelvoZa.Rule;

namespace MelvoZa.FDFS
{
    /// <summary>
    /// A rule in a list of storage rules, tried in RuleSort order once applied; Rule is the rule it names.
    /// </summary>
    public class EDoc2StorageRule
    {
        public int StorageRuleId { get; set; }

        public int RuleId { get; set; }

        public string RuleName { get; set; }

        public int RuleSort { get; set; }

        public StorageRuleType StorageRuleType { get; set; }

        public bool IsApply { get; set; }

        public EDoc2Rule Rule { get; set; }
    }
}
