using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An attribute of a metadata type with its settings.
    /// </summary>
    public class DmsMetaAttrDataEntity
    {
        [Key]
        public int AttrId { get; set; }

        public string TypeId { get; set; }

        public string AttrName { get; set; }

        public string AttrType { get; set; }

        public string AttrCode { get; set; }

        public int ParentAttr { get; set; }

        public int AttrSortOrder { get; set; }

        public string AttrRemark { get; set; }

        public int AttrAccess { get; set; }

        public bool AttrMandatory { get; set; }

        [StringLength(4000)]
        public string AttrDefaultValue { get; set; }

        [StringLength(65535)]
        public string AttrConfig { get; set; }
    }
}
