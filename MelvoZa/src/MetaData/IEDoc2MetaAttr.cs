namespace MelvoZa.MetaData
{
    /// <summary>
    /// An attribute of a metadata type; AttrType is the id of its kind (see IEDoc2MetaAttrType), ParentAttr -1 when
    /// it is a top attribute.
    /// </summary>
    public class IEDoc2MetaAttr
    {
        public int AttrId { get; set; }

        public string TypeId { get; set; }

        public string AttrName { get; set; }

        public string AttrType { get; set; }

        public string AttrCode { get; set; }

        public int ParentAttr { get; set; }

        public int AttrSortOrder { get; set; }

        public string AttrRemark { get; set; }

        public int AttrAccess { get; set; }

        public int PermData { get; set; }
    }
}
