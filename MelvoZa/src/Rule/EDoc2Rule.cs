namespace MelvoZa.Rule
{
    /// <summary>
    /// A rule: its condition groups decide whether it applies; its value is what it gives when it applies.
    /// </summary>
    public class EDoc2Rule
    {
        public int RuleId { get; set; }

        public int CatalogId { get; set; }

        public string RuleName { get; set; }

        public string RuleContent { get; set; }

        public string RuleDescription { get; set; }

        public string RuleValue { get; set; }

        public EDoc2RuleType RuleType { get; set; }
    }
}
