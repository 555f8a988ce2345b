namespace MelvoZa.UI
{
    /// <summary>
    /// Who may see a navigation entry.
    /// </summary>
    public class MainNavigatePermInfo
    {
        public string Id { get; set; }

        public int Type { get; set; }

        public int Value { get; set; }
    }
}
