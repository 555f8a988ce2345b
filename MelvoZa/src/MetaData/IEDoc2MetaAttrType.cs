namespace MelvoZa.MetaData
{
    /// <summary>
    /// A kind of attribute.
    /// </summary>
    public class IEDoc2MetaAttrType
    {
        public string AttrTypeId { get; set; }

        public string AttrTypeName { get; set; }

        public string AttrTypeAssembly { get; set; }

        public int AttrTypeSortOrder { get; set; }
    }
}
