namespace MelvoZa.Rule.Parser.Expression
{
    /// <summary>
    /// How a condition compares the input's value with its value.
    /// </summary>
    public enum RuleCondintionComparator
    {
        Equal = 0,
        NotEqual = 1,
        GreaterThan = 2,
        LessThan = 3,
        Contains = 4,
        StartsWith = 5
    }
}
