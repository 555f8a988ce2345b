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
        public EDoc2MetaObjType()
        {
        }

        /// <summary>
        /// A type bound to an object with its values; a source inherited from the parent sets flag 64.
        /// </summary>
        public EDoc2MetaObjType(int sourceInherited, int objId, int objType, string typeId, int objData, List<IEDoc2MetaValue> metaValues)
        {
            TypeId = typeId;
            ObjId = objId;
            ObjType = objType;
            ObjData = objData | (sourceInherited != 0 ? 64 : 0);
            EDoc2MetaValueList = metaValues ?? new List<IEDoc2MetaValue>();
        }

        /// <summary>
        /// A type as a folder's metadata form sends it: the attribute values come later, the target object and
        /// its path tell where the binding is applied.
        /// </summary>
        public EDoc2MetaObjType(int sourceInherited, int objId, int objType, string typeId, int objData, string attrs, int toObjId, bool haveInherit, string toObjPath)
            : this(sourceInherited, objId, objType, typeId, objData | (haveInherit ? 4 : 0), null)
        {
        }
    }
}
