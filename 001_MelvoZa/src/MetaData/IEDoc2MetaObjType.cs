using System.Collections.Generic;

namespace MelvoZa.MetaData
{
    /// <summary>
    /// A metadata type bound to an object (ObjType 1 folder, 3 file version, 4 the files of a folder, 9 the
    /// folders of a folder) with the object's values; ObjData holds the binding's flags (4 inherited by the
    /// sub-folders, 8 required, 64 inherited from the parent).
    /// </summary>
    public class IEDoc2MetaObjType
    {
        public string TypeId { get; set; }

        public int ObjType { get; set; }

        public int ObjId { get; set; }

        public int ObjData { get; set; }

        public int IsDel { get; set; }

        public string MetaMapId { get; set; }

        public bool IsHas { get; set; } = true;

        public List<IEDoc2MetaValue> EDoc2MetaValueList { get; set; } = new List<IEDoc2MetaValue>();
    }

    public class EDoc2MetaObjType : IEDoc2MetaObjType
    {
    }
}
