namespace MelvoZa.UI
{
    /// <summary>
    /// An entry of the information bar: the module it shows (name, hash), its icon class, titles, order, whether it is
    /// shown and whether an administrator added it.
    /// </summary>
    public class IInfoBar
    {
        public int id { get; set; }

        public string name { get; set; }

        public string hash { get; set; }

        public string classname { get; set; }

        public string title { get; set; }

        public string zhtw { get; set; }

        public string en { get; set; }

        public string jp { get; set; }

        public int sort { get; set; }

        public bool show { get; set; }

        public bool iscustom { get; set; }
    }

    /// <summary>
    /// A module that an information bar entry can show.
    /// </summary>
    public class IInfobarmoduleData
    {
        public int id { get; set; }

        public string name { get; set; }
    }

    /// <summary>
    /// An entity that an information bar entry can show.
    /// </summary>
    public class IInfobarentityData
    {
        public int id { get; set; }

        public string name { get; set; }
    }
}
