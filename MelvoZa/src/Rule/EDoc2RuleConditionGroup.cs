using MelvoZa.Rule.Parser.Expression;

namespace MelvoZa.Rule
{
    /// <summary>
    /// A group of conditions of a rule; RuleConditionAndOr joins the group to the groups before it.
    /// </summary>
    public class EDoc2RuleConditionGroup
    {
        public int GroupId { get; set; }

        public int RuleId { get; set; }

        public string GroupName { get; set; }

        public RuleConditionAndOr RuleConditionAndOr { get; set; }
    }
}
