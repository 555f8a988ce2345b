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

        public string Command { get; set; }

        public string func_name_cn { get; set; }

        public string func_name_en { get; set; }

        public string func_name_ja { get; set; }

        public string func_name_tw { get; set; }

        public string operation { get; set; }

        public string ParentName { get; set; }

        public int Sort { get; set; }

        public string Target { get; set; }
    }
}
