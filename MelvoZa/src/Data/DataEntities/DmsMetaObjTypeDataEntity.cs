using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A metadata type bound to a folder or a file version.
    /// </summary>
    public class DmsMetaObjTypeDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string TypeId { get; set; }

        public int ObjType { get; set; }

        public int ObjId { get; set; }

        public int ObjData { get; set; }

        public int IsDel { get; set; }

        public string MetaMapId { get; set; }
    }
}
