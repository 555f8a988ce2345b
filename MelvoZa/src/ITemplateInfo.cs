namespace MelvoZa
{
    /// <summary>
    /// A mail or message template.
    /// </summary>
    public class ITemplateInfo
    {
        public string Category { get; set; }

        public string Name { get; set; }

        public string LanguageCode { get; set; }

        public string Content { get; set; }
    }
}
