namespace MelvoZa.PermCtrl.FuncPerm
{
    /// <summary>
    /// The right of a group (by its number) on a function.
    /// </summary>
    public interface IEDoc2GroupFunction
    {
        int FuncId { get; }

        string FuncName { get; }

        int GroupId { get; }

        string GroupName { get; }

        int PermData { get; }
    }
}
