namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// A navigation icon as the administration lists it: its address and whether it is a system icon.
    /// </summary>
    public class IconInfo
    {
        public string Icon { get; set; }

        public bool IsSystem { get; set; }
    }
}
