using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Rule;
using MelvoZa.Rule.Parser.Expression;
using MelvoZa.Rule.Parser.Expression.Evaluator;
using MelvoZa.Rule.Parser.FuntionDescribe;
using NHibernate;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    public class RuleManagement : EDoc2ServiceBase, IRuleManagement, IBaseManagement
    {
        /// <summary>
        /// The cache of each rule's content (its groups and conditions) as the engine evaluates it, by rule id;
        /// applying a rule drops its entry.
        /// </summary>
        public const string RuleContentCacheName = "ruleContentCache";

        /// <summary>
        /// Code of a region without an upload rule.
        /// </summary>
        private const int UploadRuleNotFound = 4207;

        private static readonly EDoc2CacheManager ruleContentCache = new EDoc2CacheManager(RuleContentCacheName);

        private Data.DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        /// <summary>
        /// The catalog that the rules of the storages and of the regions' uploads are made in.
        /// </summary>
        private const int StorageRuleCatalogId = 1;

        /// <summary>
        /// The instance creates its managements when the program starts: the catalog of the storage rules is made then, once.
        /// </summary>
        public override void Initialize(IEDoc2Instance instance)
        {
            base.Initialize(instance);
            if (Data.RuleCatalogDataProvider.QueryCount(c => c.CatalogId == StorageRuleCatalogId) > 0)
            {
                return;
            }
            using (ISession session = MelvoZa.Data.SessionManager.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.CreateSQLQuery("insert into DmsRuleCatalog (CatalogId, CatalogName) values (:catalogId, :catalogName)")
                    .SetParameter("catalogId", StorageRuleCatalogId)
                    .SetParameter("catalogName", "Storage")
                    .ExecuteUpdate();
                transaction.Commit();
            }
        }

        public int CreateRuleCatalog(string token, string catalogName, out EDoc2RuleCatalog ruleCatalog)
        {
            var entity = new DmsRuleCatalogDataEntity { CatalogName = catalogName };
            Data.RuleCatalogDataProvider.Insert(entity);
            ruleCatalog = new EDoc2RuleCatalog { CatalogId = entity.CatalogId, CatalogName = entity.CatalogName };
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRuleCatalog(string token, EDoc2RuleCatalog ruleCatalog)
        {
            DmsRuleCatalogDataEntity entity = Data.RuleCatalogDataProvider.SelectByPrimaryKeys(ruleCatalog.CatalogId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.CatalogName = ruleCatalog.CatalogName;
            Data.RuleCatalogDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the catalog with its rules.
        /// </summary>
        public int DeleteRuleCatalogByCatalogId(string token, int catalogId)
        {
            if (Data.RuleCatalogDataProvider.DeleteByPrimaryKeys(catalogId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsRuleDataEntity rule in Data.RuleDataProvider.Query(r => r.CatalogId == catalogId))
            {
                DeleteRule(token, rule.RuleId);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetAllRuleCatalog(out IList<EDoc2RuleCatalog> catalogList)
        {
            catalogList = Data.RuleCatalogDataProvider.Select()
                .Select(c => new EDoc2RuleCatalog { CatalogId = c.CatalogId, CatalogName = c.CatalogName })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetRuleCatalogByCatalogId(int catalogId, out EDoc2RuleCatalog catalog)
        {
            DmsRuleCatalogDataEntity entity = Data.RuleCatalogDataProvider.SelectByPrimaryKeys(catalogId);
            catalog = entity == null ? null : new EDoc2RuleCatalog { CatalogId = entity.CatalogId, CatalogName = entity.CatalogName };
            return Found(entity);
        }

        public int CreateRule(string token, EDoc2Rule rule, out int ruleId)
        {
            var entity = new DmsRuleDataEntity();
            CopyRule(rule, entity);
            Data.RuleDataProvider.Insert(entity);
            ruleId = entity.RuleId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRule(string token, EDoc2Rule rule)
        {
            DmsRuleDataEntity entity = Data.RuleDataProvider.SelectByPrimaryKeys(rule.RuleId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            CopyRule(rule, entity);
            Data.RuleDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the rule with its groups and conditions.
        /// </summary>
        public int DeleteRule(string token, int ruleId)
        {
            if (Data.RuleDataProvider.DeleteByPrimaryKeys(ruleId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DeleteRuleConditionGroupByRuleId(token, ruleId);
            ruleContentCache.Remove(ruleId.ToString());
            return (int)EDocErrorCode.Success;
        }

        public int GetRuleByRuleCatalogId(int catalogId, out IList<EDoc2Rule> ruleList)
        {
            ruleList = Data.RuleDataProvider.Query(r => r.CatalogId == catalogId).Select(ToRule).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetRuleByRuleId(int ruleId, out EDoc2Rule rule)
        {
            DmsRuleDataEntity entity = Data.RuleDataProvider.SelectByPrimaryKeys(ruleId);
            rule = entity == null ? null : ToRule(entity);
            return Found(entity);
        }

        public int CreateRuleConditionGroup(string token, EDoc2RuleConditionGroup group, out int groupId)
        {
            var entity = new DmsRuleConditionGroupDataEntity();
            CopyGroup(group, entity);
            Data.RuleConditionGroupDataProvider.Insert(entity);
            groupId = entity.GroupId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRuleConditionGroup(string token, EDoc2RuleConditionGroup group)
        {
            DmsRuleConditionGroupDataEntity entity = Data.RuleConditionGroupDataProvider.SelectByPrimaryKeys(group.GroupId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            CopyGroup(group, entity);
            Data.RuleConditionGroupDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the group with its conditions.
        /// </summary>
        public int DeleteRuleConditionGroupById(string token, int groupId)
        {
            if (Data.RuleConditionGroupDataProvider.DeleteByPrimaryKeys(groupId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            return DeleteRuleConditionByGroupId(token, groupId);
        }

        public int DeleteRuleConditionGroupByRuleId(string token, int ruleId)
        {
            foreach (DmsRuleConditionGroupDataEntity group in Data.RuleConditionGroupDataProvider.Query(g => g.RuleId == ruleId))
            {
                Data.RuleConditionGroupDataProvider.Delete(group);
            }
            return DeleteRuleConditionByRuleId(token, ruleId);
        }

        public int GetRuleConditionGroupById(int groupId, out EDoc2RuleConditionGroup group)
        {
            DmsRuleConditionGroupDataEntity entity = Data.RuleConditionGroupDataProvider.SelectByPrimaryKeys(groupId);
            group = entity == null ? null : ToGroup(entity);
            return Found(entity);
        }

        public int GetRuleConditionGroupByRuleId(int ruleId, out IList<EDoc2RuleConditionGroup> groupList)
        {
            groupList = Data.RuleConditionGroupDataProvider.Query(g => g.RuleId == ruleId).OrderBy(g => g.GroupId).Select(ToGroup).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a condition to its group (the group's rule is the condition's rule).
        /// </summary>
        public int CreateRuleCondition(string token, EDoc2RuleCondition condition, out int conditionId)
        {
            conditionId = 0;
            DmsRuleConditionGroupDataEntity group = Data.RuleConditionGroupDataProvider.SelectByPrimaryKeys(condition.GroupId);
            if (group == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            condition.RuleId = group.RuleId;
            var entity = new DmsRuleConditionDataEntity();
            CopyCondition(condition, entity);
            Data.RuleConditionDataProvider.Insert(entity);
            conditionId = entity.ConditionId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRuleCondition(string token, EDoc2RuleCondition condition)
        {
            DmsRuleConditionDataEntity entity = Data.RuleConditionDataProvider.SelectByPrimaryKeys(condition.ConditionId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            condition.GroupId = entity.GroupId;
            condition.RuleId = entity.RuleId;
            CopyCondition(condition, entity);
            Data.RuleConditionDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        public int DeleteRuleConditionById(string token, int conditionId)
        {
            return Data.RuleConditionDataProvider.DeleteByPrimaryKeys(conditionId) == 0 ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int DeleteRuleConditionByGroupId(string token, int groupId)
        {
            foreach (DmsRuleConditionDataEntity condition in Data.RuleConditionDataProvider.Query(c => c.GroupId == groupId))
            {
                Data.RuleConditionDataProvider.Delete(condition);
            }
            return (int)EDocErrorCode.Success;
        }

        public int DeleteRuleConditionByRuleId(string token, int ruleId)
        {
            foreach (DmsRuleConditionDataEntity condition in Data.RuleConditionDataProvider.Query(c => c.RuleId == ruleId))
            {
                Data.RuleConditionDataProvider.Delete(condition);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetRuleConditionById(int conditionId, out EDoc2RuleCondition condition)
        {
            DmsRuleConditionDataEntity entity = Data.RuleConditionDataProvider.SelectByPrimaryKeys(conditionId);
            condition = entity == null ? null : ToCondition(entity);
            return Found(entity);
        }

        public int GetRuleConditionByGroupId(int groupId, out IList<EDoc2RuleCondition> conditionList)
        {
            conditionList = Data.RuleConditionDataProvider.Query(c => c.GroupId == groupId).OrderBy(c => c.ConditionId).Select(ToCondition).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetRuleConditionByRuleId(int ruleId, out IList<EDoc2RuleCondition> conditionList)
        {
            conditionList = Data.RuleConditionDataProvider.Query(c => c.RuleId == ruleId).OrderBy(c => c.ConditionId).Select(ToCondition).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetInputClassInfos(out List<InputClassInfo> inputClassInfos)
        {
            inputClassInfos = RuleEvaluator.InputClasses.Select(t => new InputClassInfo(t)).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetUploadRuleByRegionId(int regionId, out EDoc2Rule rule, out int ruleSort)
        {
            IList<EDoc2StorageRule> uploadRules;
            _instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.UPLOAD, out uploadRules);
            EDoc2StorageRule uploadRule = uploadRules.FirstOrDefault(r => r.Rule != null && r.Rule.RuleType == EDoc2RuleType.HighLight && r.Rule.RuleValue == regionId.ToString());
            rule = uploadRule?.Rule;
            ruleSort = uploadRule?.RuleSort ?? uploadRules.Count;
            return uploadRule == null ? UploadRuleNotFound : (int)EDocErrorCode.Success;
        }

        public bool EvaluateRule(int ruleId, params object[] inputObjects)
        {
            var content = ruleContentCache.Get(ruleId.ToString()) as Tuple<IList<EDoc2RuleConditionGroup>, IList<EDoc2RuleCondition>>;
            if (content == null)
            {
                IList<EDoc2RuleConditionGroup> groups;
                IList<EDoc2RuleCondition> conditions;
                GetRuleConditionGroupByRuleId(ruleId, out groups);
                GetRuleConditionByRuleId(ruleId, out conditions);
                content = Tuple.Create(groups, conditions);
                ruleContentCache.Add(ruleId.ToString(), content);
            }
            return new RuleEvaluator(inputObjects).Evaluate(content.Item1, content.Item2);
        }

        private static int Found(object entity)
        {
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        private static void CopyRule(EDoc2Rule rule, DmsRuleDataEntity entity)
        {
            entity.CatalogId = rule.CatalogId;
            entity.RuleName = rule.RuleName;
            entity.RuleContent = rule.RuleContent;
            entity.RuleDescription = rule.RuleDescription;
            entity.RuleValue = rule.RuleValue;
            entity.RuleType = (int)rule.RuleType;
        }

        private static EDoc2Rule ToRule(DmsRuleDataEntity entity)
        {
            return new EDoc2Rule
            {
                RuleId = entity.RuleId,
                CatalogId = entity.CatalogId,
                RuleName = entity.RuleName,
                RuleContent = entity.RuleContent,
                RuleDescription = entity.RuleDescription,
                RuleValue = entity.RuleValue,
                RuleType = (EDoc2RuleType)entity.RuleType
            };
        }

        private static void CopyGroup(EDoc2RuleConditionGroup group, DmsRuleConditionGroupDataEntity entity)
        {
            entity.RuleId = group.RuleId;
            entity.GroupName = group.GroupName;
            entity.RuleConditionAndOr = (int)group.RuleConditionAndOr;
        }

        private static EDoc2RuleConditionGroup ToGroup(DmsRuleConditionGroupDataEntity entity)
        {
            return new EDoc2RuleConditionGroup
            {
                GroupId = entity.GroupId,
                RuleId = entity.RuleId,
                GroupName = entity.GroupName,
                RuleConditionAndOr = (RuleConditionAndOr)entity.RuleConditionAndOr
            };
        }

        private static void CopyCondition(EDoc2RuleCondition condition, DmsRuleConditionDataEntity entity)
        {
            entity.GroupId = condition.GroupId;
            entity.RuleId = condition.RuleId;
            entity.InputObject = condition.InputObject;
            entity.CompareAttr = condition.CompareAttr;
            entity.CompareValue = condition.CompareValue;
            entity.MemberType = (int)condition.MemberType;
            entity.RuleCondintionComparator = (int)condition.RuleCondintionComparator;
            entity.RuleConditionAndOr = (int)condition.RuleConditionAndOr;
            entity.MethodParameters = JsonConvert.SerializeObject(condition.MethodParameters ?? new List<EDoc2RuleParameterInfo>());
        }

        private static EDoc2RuleCondition ToCondition(DmsRuleConditionDataEntity entity)
        {
            return new EDoc2RuleCondition
            {
                ConditionId = entity.ConditionId,
                GroupId = entity.GroupId,
                RuleId = entity.RuleId,
                InputObject = entity.InputObject,
                CompareAttr = entity.CompareAttr,
                CompareValue = entity.CompareValue,
                MemberType = (InputMemberType)entity.MemberType,
                RuleCondintionComparator = (RuleCondintionComparator)entity.RuleCondintionComparator,
                RuleConditionAndOr = (RuleConditionAndOr)entity.RuleConditionAndOr,
                MethodParameters = JsonConvert.DeserializeObject<List<EDoc2RuleParameterInfo>>(entity.MethodParameters ?? "[]")
            };
        }
    }
}
