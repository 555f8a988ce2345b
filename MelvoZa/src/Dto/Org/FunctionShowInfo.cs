namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A function as the navigation shows it.
    /// </summary>
    public class FunctionShowInfo
    {
        public string command { get; set; }

        public string icon { get; set; }

        public string text { get; set; }

        public string url { get; set; }
    }
}
