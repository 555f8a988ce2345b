using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A mail template of a folder, by category, name and language (table DmsFolderMailTemplate).
    /// </summary>
    public class DmsFolderMailTemplateDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FolderId { get; set; }

        public string TemplateCategory { get; set; }

        public string TemplateName { get; set; }

        public string LanguageCode { get; set; }

        [StringLength(65535)]
        public string TemplateContent { get; set; }

        [StringLength(2000)]
        public string TemplateTitle { get; set; }
    }
}
