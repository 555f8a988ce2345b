namespace MelvoZa.UI
{
    /// <summary>
    /// A sub navigation entry of a kind (navType: 1 the web page's, 2 and 4 the virtual drive's, 3 the app's), with
    /// its name in each language, link, icon, order, and whether it is shown (nav) and the active one.
    /// </summary>
    public class ISubNavigation
    {
        public int id { get; set; }

        public string className { get; set; }

        /// <summary>
        /// The module the entry opens, as the virtual-drive client names it: its class name.
        /// </summary>
        public string moduleId
        {
            get { return className; }
        }

        public int navType { get; set; }

        public string title { get; set; }

        public string zhcn { get; set; }

        public string zhtw { get; set; }

        public string en { get; set; }

        public string ja { get; set; }

        public string navWcmLink { get; set; }

        public string iconName { get; set; }

        public bool nav { get; set; }

        public bool activity { get; set; }

        public int sort { get; set; }

        public byte[] image { get; set; }

        /// <summary>
        /// The image as a data URL, as the page shows it (not stored).
        /// </summary>
        public string baseImage { get; set; }
    }
}
