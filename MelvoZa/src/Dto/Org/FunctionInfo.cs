namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A function (a page or command of the administration) that members are given rights on.
    /// </summary>
    public class FunctionInfo : FunctionCreateInfo
    {
        public string operation { get; set; }

        public string ParentName { get; set; }

        public int Sort { get; set; }
    }
}
