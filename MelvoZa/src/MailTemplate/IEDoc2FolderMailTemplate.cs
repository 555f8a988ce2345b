namespace MelvoZa.MailTemplate
{
    /// <summary>
    /// A mail template a folder sets, by category, name and language.
    /// </summary>
    public class IEDoc2FolderMailTemplate
    {
        public int FolderId { get; set; }

        public string TemplateCategory { get; set; }

        public string TemplateName { get; set; }

        public string LanguageCode { get; set; }

        public string TemplateContent { get; set; }

        public string TemplateTitle { get; set; }

        public bool Inherit { get; set; }
    }
}
