using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A permission template (table DmsPermissionTemplate).
    /// </summary>
    public class DmsPermissionTemplateDataEntity
    {
        [Key]
        public int TemplateId { get; set; }

        public string TemplateName { get; set; }

        public int OwnerType { get; set; }

        public int OwnerId { get; set; }
    }
}
