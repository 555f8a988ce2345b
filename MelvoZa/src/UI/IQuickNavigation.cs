namespace MelvoZa.UI
{
    /// <summary>
    /// A quick navigation entry: its module and route, order, and whether it is shown and the active one.
    /// </summary>
    public class IQuickNavigation
    {
        public int id { get; set; }

        public string moduleId { get; set; }

        public bool nav { get; set; }

        public string route { get; set; }

        public int sort { get; set; }

        public string title { get; set; }

        public string hash { get; set; }

        public bool activity { get; set; }
    }
}
