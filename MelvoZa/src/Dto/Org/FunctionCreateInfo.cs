namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A function to add or to change (by its ID).
    /// </summary>
    public class FunctionCreateInfo
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string ParentId { get; set; }

        public string Url { get; set; }

        public string IconClass { get; set; }

        /// <summary>
        /// Whether the page opens in a new window.
        /// </summary>
        public bool Target { get; set; }

        public string Command { get; set; }

        public string Remark { get; set; }

        public string func_name_cn { get; set; }

        public string func_name_tw { get; set; }

        public string func_name_ja { get; set; }

        public string func_name_en { get; set; }
    }
}
