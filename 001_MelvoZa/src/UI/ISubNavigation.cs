namespace MelvoZa.UI
{
    /// <summary>
    /// A sub navigation entry.
    /// </summary>
    public class ISubNavigation
    {
        public int id { get; set; }

        public string className { get; set; }
    }
}
