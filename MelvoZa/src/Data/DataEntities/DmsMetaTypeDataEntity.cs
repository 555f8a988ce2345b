using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A metadata type; TypeRemark holds the JSON layout of its form.
    /// </summary>
    public class DmsMetaTypeDataEntity
    {
        [Key]
        public string TypeId { get; set; }

        public string TypeBaseId { get; set; }

        public string TypeName { get; set; }

        public string TypeCode { get; set; }

        public int MetaRange { get; set; }

        [StringLength(65535)]
        public string TypeRemark { get; set; }
    }
}
