using System.Collections.Concurrent;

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
    }
}
