using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MelvoZa.Rule.Parser.FuntionDescribe;

namespace MelvoZa.Rule.Parser.Expression.Evaluator
{
    /// <summary>
    /// Evaluates the conditions of a rule against input objects (by class name). Within a group each condition
    /// joins the ones before it by its And/Or; each group joins the groups before it the same way. A rule
    /// without conditions does not apply.
    /// </summary>
    public class RuleEvaluator
    {
        /// <summary>
        /// The input classes rules may name.
        /// </summary>
        public static readonly Type[] InputClasses = { typeof(UserInput), typeof(FolderInput), typeof(FileInput) };

        private readonly Dictionary<string, object> inputs;

        public RuleEvaluator(params object[] inputObjects)
        {
            inputs = inputObjects.ToDictionary(o => o.GetType().Name);
        }

        public bool Evaluate(IList<EDoc2RuleConditionGroup> groups, IList<EDoc2RuleCondition> conditions)
        {
            bool? ruleResult = null;
            foreach (EDoc2RuleConditionGroup group in groups)
            {
                bool? groupResult = null;
                foreach (EDoc2RuleCondition condition in conditions.Where(c => c.GroupId == group.GroupId))
                {
                    groupResult = Join(groupResult, condition.RuleConditionAndOr, Evaluate(condition));
                }
                if (groupResult.HasValue)
                {
                    ruleResult = Join(ruleResult, group.RuleConditionAndOr, groupResult.Value);
                }
            }
            return ruleResult ?? false;
        }

        private static bool Join(bool? before, RuleConditionAndOr andOr, bool value)
        {
            if (!before.HasValue)
            {
                return value;
            }
            return andOr == RuleConditionAndOr.Or ? before.Value || value : before.Value && value;
        }

        /// <summary>
        /// Compares the input's property (or the answer of its method) with the condition's value: as numbers
        /// when both are numbers, else as text ignoring case. A condition on a missing input is false.
        /// </summary>
        private bool Evaluate(EDoc2RuleCondition condition)
        {
            object input;
            if (condition.InputObject == null || !inputs.TryGetValue(condition.InputObject, out input))
            {
                return false;
            }
            object value;
            if (condition.MemberType == InputMemberType.Method)
            {
                MethodInfo method = input.GetType().GetMethod(condition.CompareAttr);
                if (method == null)
                {
                    return false;
                }
                object[] arguments = method.GetParameters()
                    .Select(p => Convert.ChangeType(condition.MethodParameters.FirstOrDefault(a => a.ParameterName == p.Name)?.Value, p.ParameterType, CultureInfo.InvariantCulture))
                    .ToArray();
                value = method.Invoke(input, arguments);
            }
            else
            {
                PropertyInfo property = input.GetType().GetProperty(condition.CompareAttr);
                if (property == null)
                {
                    return false;
                }
                value = property.GetValue(input);
            }
            string actual = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            string expected = condition.CompareValue ?? string.Empty;
            decimal actualNumber = 0, expectedNumber = 0;
            bool numbers = decimal.TryParse(actual, NumberStyles.Number, CultureInfo.InvariantCulture, out actualNumber)
                && decimal.TryParse(expected, NumberStyles.Number, CultureInfo.InvariantCulture, out expectedNumber);
            int compare = numbers ? actualNumber.CompareTo(expectedNumber) : string.Compare(actual, expected, StringComparison.OrdinalIgnoreCase);
            switch (condition.RuleCondintionComparator)
            {
                case RuleCondintionComparator.Equal:
                    return compare == 0;
                case RuleCondintionComparator.NotEqual:
                    return compare != 0;
                case RuleCondintionComparator.GreaterThan:
                    return compare > 0;
                case RuleCondintionComparator.LessThan:
                    return compare < 0;
                case RuleCondintionComparator.Contains:
                    return actual.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
                case RuleCondintionComparator.StartsWith:
                    return actual.StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                default:
                    return false;
            }
        }
    }
}
