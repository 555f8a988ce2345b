namespace MelvoZa.PermCtrl.FuncPerm
{
    /// <summary>
    /// A function of the system that users and groups are given rights on, by its number.
    /// </summary>
    public interface IEDoc2Function
    {
        int FuncId { get; }

        string FuncName { get; }

        string FuncRemark { get; }
    }
}
