namespace MelvoZa.Rule.Parser.Expression
{
    /// <summary>
    /// How a condition or group joins the ones before it.
    /// </summary>
    public enum RuleConditionAndOr
    {
        And = 0,
        Or = 1
    }
}
