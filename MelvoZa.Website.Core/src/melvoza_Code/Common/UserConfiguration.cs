namespace melvoza_Code.Common
{
    /// <summary>
    /// The website's per-user display choices.
    /// </summary>
    public class UserConfiguration
    {
        /// <summary>
        /// The folder name of the style theme in use.
        /// </summary>
        public string CurUserTheme { get; set; }
    }
}
