namespace MelvoZa.Rule
{
    /// <summary>
    /// Kinds of rule: one the rule engine evaluates, a custom one, and the rule of a storage (its value is the
    /// storage id), and the upload rule of a region (HighLight; its value is the region id).
    /// </summary>
    public enum EDoc2RuleType
    {
        RuleEngine = 0,
        CustomRule = 1,
        Storage = 2,
        HighLight = 3
    }
}
