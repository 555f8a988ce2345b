namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A function (a page or command of the administration) that members are given rights on.
    /// </summary>
    public class FunctionInfo
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string ParentId { get; set; }

        public string Url { get; set; }

        public string IconClass { get; set; }
    }
}
