namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A member's right on a function.
    /// </summary>
    public enum FunctionPermission
    {
        None = 0,
        Authorized = 1,
        Basic = 2,
        Use = 4
    }
}
