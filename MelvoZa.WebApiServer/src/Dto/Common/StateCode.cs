namespace MelvoZa.Dto.Common
{
    /// <summary>
    /// The state sent with an operation's answer.
    /// </summary>
    public enum StateCode
    {
        Success = 0,
        Exception = 1
    }
}
