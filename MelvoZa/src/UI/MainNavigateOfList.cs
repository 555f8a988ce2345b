namespace MelvoZa.UI
{
    /// <summary>
    /// A main navigation entry as listed.
    /// </summary>
    public class MainNavigateOfList
    {
        public string NavId { get; set; }

        public string ZhCn { get; set; }

        public string ZhTw { get; set; }

        public string En { get; set; }

        public string Jp { get; set; }

        public string ModuleId { get; set; }

        public bool Active { get; set; }
    }
}
