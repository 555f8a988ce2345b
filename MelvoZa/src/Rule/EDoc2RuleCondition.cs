using System.Collections.Generic;
using MelvoZa.Rule.Parser.Expression;
using MelvoZa.Rule.Parser.FuntionDescribe;

namespace MelvoZa.Rule
{
    /// <summary>
    /// A condition: a property (or method, called with MethodParameters) of an input object compared with a
    /// value. RuleConditionAndOr joins it to the conditions before it in its group.
    /// </summary>
    public class EDoc2RuleCondition
    {
        public int ConditionId { get; set; }

        public int GroupId { get; set; }

        public int RuleId { get; set; }

        public string InputObject { get; set; }

        public string CompareAttr { get; set; }

        public string CompareValue { get; set; }

        public InputMemberType MemberType { get; set; }

        public RuleCondintionComparator RuleCondintionComparator { get; set; }

        public RuleConditionAndOr RuleConditionAndOr { get; set; }

        public List<EDoc2RuleParameterInfo> MethodParameters { get; set; } = new List<EDoc2RuleParameterInfo>();
    }
}
