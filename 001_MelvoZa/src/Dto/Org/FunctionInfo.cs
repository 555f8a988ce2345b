namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A function (a page or command of the administration) that members are given rights on.
    /// </summary>
    public class FunctionInfo : FunctionCreateInfo
    {
        public int Sort { get; set; }
    }
}
