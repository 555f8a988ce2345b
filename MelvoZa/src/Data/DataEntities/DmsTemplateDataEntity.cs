using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A system template (mail text, mail title, process template ...) by category, name and language.
    /// </summary>
    public class DmsTemplateDataEntity
    {
        [Key]
        public int TemplateId { get; set; }

        public string Category { get; set; }

        public string Name { get; set; }

        public string LanguageCode { get; set; }

        [StringLength(65535)]
        public string Content { get; set; }
    }
}
