namespace MelvoZa.Rule.Parser.FuntionDescribe
{
    /// <summary>
    /// Whether a condition reads a property of its input object or calls one of its methods.
    /// </summary>
    public enum InputMemberType
    {
        Property = 0,
        Method = 1
    }
}
