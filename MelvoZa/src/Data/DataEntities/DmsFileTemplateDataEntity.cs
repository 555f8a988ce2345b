using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A file template (IFileTemplate), kept for a file of the document store.
    /// </summary>
    public class DmsFileTemplateDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public string TemplateName { get; set; }

        public string FileName { get; set; }

        public bool IsSystem { get; set; }

        [StringLength(65535)]
        public string TempCodeRules { get; set; }

        [StringLength(65535)]
        public string CfgXml { get; set; }
    }
}
