using System.Collections.Generic;
using MelvoZa.Rule;
using MelvoZa.Rule.Parser.FuntionDescribe;

namespace MelvoZa.Services
{
    /// <summary>
    /// Rules, their catalogs, condition groups and conditions, and the input classes conditions may name.
    /// </summary>
    public interface IRuleManagement
    {
        int CreateRuleCatalog(string token, string catalogName, out EDoc2RuleCatalog ruleCatalog);

        int UpdateRuleCatalog(string token, EDoc2RuleCatalog ruleCatalog);

        int DeleteRuleCatalogByCatalogId(string token, int catalogId);

        int GetAllRuleCatalog(out IList<EDoc2RuleCatalog> catalogList);

        int GetRuleCatalogByCatalogId(int catalogId, out EDoc2RuleCatalog catalog);

        int CreateRule(string token, EDoc2Rule rule, out int ruleId);

        int UpdateRule(string token, EDoc2Rule rule);

        int DeleteRule(string token, int ruleId);

        int GetRuleByRuleCatalogId(int catalogId, out IList<EDoc2Rule> ruleList);

        int GetRuleByRuleId(int ruleId, out EDoc2Rule rule);

        int CreateRuleConditionGroup(string token, EDoc2RuleConditionGroup group, out int groupId);

        int UpdateRuleConditionGroup(string token, EDoc2RuleConditionGroup group);

        int DeleteRuleConditionGroupById(string token, int groupId);

        int DeleteRuleConditionGroupByRuleId(string token, int ruleId);

        int GetRuleConditionGroupById(int groupId, out EDoc2RuleConditionGroup group);

        int GetRuleConditionGroupByRuleId(int ruleId, out IList<EDoc2RuleConditionGroup> groupList);

        int CreateRuleCondition(string token, EDoc2RuleCondition condition, out int conditionId);

        int UpdateRuleCondition(string token, EDoc2RuleCondition condition);

        int DeleteRuleConditionById(string token, int conditionId);

        int DeleteRuleConditionByGroupId(string token, int groupId);

        int DeleteRuleConditionByRuleId(string token, int ruleId);

        int GetRuleConditionById(int conditionId, out EDoc2RuleCondition condition);

        int GetRuleConditionByGroupId(int groupId, out IList<EDoc2RuleCondition> conditionList);

        int GetRuleConditionByRuleId(int ruleId, out IList<EDoc2RuleCondition> conditionList);

        int GetInputClassInfos(out List<InputClassInfo> inputClassInfos);

        /// <summary>
        /// The upload rule of the region and its place in the upload rules; 4207, with the number of upload
        /// rules as the place, when the region has none.
        /// </summary>
        int GetUploadRuleByRegionId(int regionId, out EDoc2Rule rule, out int ruleSort);

        /// <summary>
        /// Whether the rule applies to the input objects, from the rule's conditions as they were when the rule
        /// was last applied.
        /// </summary>
        bool EvaluateRule(int ruleId, params object[] inputObjects);
    }
}
