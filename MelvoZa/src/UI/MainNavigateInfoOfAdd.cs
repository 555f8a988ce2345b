namespace MelvoZa.UI
{
    /// <summary>
    /// A main navigation entry to add.
    /// </summary>
    public class MainNavigateInfoOfAdd
    {
        public string ZhCn { get; set; }

        public string ZhTw { get; set; }

        public string En { get; set; }

        public string Jp { get; set; }

        public string Route { get; set; }

        public string Hash { get; set; }

        public string ModuleId { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// 1: a custom entry, 2: a plug-in entry.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// JSON of the entry's target (url, target, parameter).
        /// </summary>
        public string Setting { get; set; }

        public string token { get; set; }

        public int Nav { get; set; }

        public bool Active { get; set; }

        public bool IsShow { get; set; }

        public bool IsSystem { get; set; }

        public int Sort { get; set; }
    }
}
