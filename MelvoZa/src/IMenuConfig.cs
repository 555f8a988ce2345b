namespace MelvoZa
{
    /// <summary>
    /// An entry of the configurable menus (a top entry has ParentId 0), with its text in each language.
    /// </summary>
    public class IMenuConfig
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public int IsSystem { get; set; }

        public string Command { get; set; }

        public string Icon { get; set; }

        public string ModeleType { get; set; }

        public string Type { get; set; }

        public string Perm { get; set; }

        public string Textzhcn { get; set; }

        public string Textzhtw { get; set; }

        public string Texten { get; set; }

        public string Textjp { get; set; }
    }
}
