using System.Collections.Concurrent;
using MelvoZa.Common.Cache;
using MelvoZa.Services;

namespace MelvoZa.RuleEngine
{
    /// <summary>
    /// The rule engine of an instance (the rules that pick storages and the like), made once at start.
    /// </summary>
    public class RuleEngineApi
    {
        private static readonly ConcurrentDictionary<string, RuleEngineApi> ruleApis = new ConcurrentDictionary<string, RuleEngineApi>();

        private RuleEngineApi(IEDoc2Instance instance)
        {
            Instance = instance;
        }

        public IEDoc2Instance Instance { get; private set; }

        /// <summary>
        /// Makes the instance's rule engine.
        /// </summary>
        public static void InitRuleApi(IEDoc2Instance instance)
        {
            ruleApis[instance.Name] = new RuleEngineApi(instance);
        }

        /// <summary>
        /// The instance's rule engine.
        /// </summary>
        public static RuleEngineApi GetRuleApi(IEDoc2Instance instance)
        {
            return ruleApis.GetOrAdd(instance.Name, name => new RuleEngineApi(instance));
        }

        /// <summary>
        /// Drops the engine's content of the rule, so that its next evaluation reads its conditions again.
        /// </summary>
        public void RemoveRuleContent(int ruleId)
        {
            new EDoc2CacheManager(RuleManagement.RuleContentCacheName).Remove(ruleId.ToString());
        }
    }
}
