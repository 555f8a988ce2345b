namespace MelvoZa.IAppService.Model
{
    /// <summary>
    /// A page asked for: its number from 1 and its rows.
    /// </summary>
    public class Page
    {
        public int page { get; set; }

        public int rows { get; set; }
    }
}
