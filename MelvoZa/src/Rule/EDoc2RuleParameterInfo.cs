namespace MelvoZa.Rule
{
    /// <summary>
    /// A value given to a parameter of the method a condition calls.
    /// </summary>
    public class EDoc2RuleParameterInfo
    {
        public string ParameterName { get; set; }

        public string Value { get; set; }
    }
}
