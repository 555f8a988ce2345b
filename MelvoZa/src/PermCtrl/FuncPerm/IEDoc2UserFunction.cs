namespace MelvoZa.PermCtrl.FuncPerm
{
    /// <summary>
    /// The right of a user (by its number) on a function.
    /// </summary>
    public interface IEDoc2UserFunction
    {
        int FuncId { get; }

        string FuncName { get; }

        int UserId { get; }

        string UserName { get; }

        int PermData { get; }
    }
}
