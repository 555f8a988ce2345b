namespace MelvoZa.MetaData
{
    /// <summary>
    /// The permission of a member on an attribute; IsExtend when it comes from the parent attribute.
    /// </summary>
    public class IEDoc2MetaAttrPerm
    {
        public string PermId { get; set; }

        public string AttrId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public string MemberName { get; set; }

        public int PermData { get; set; }

        public bool IsExtend { get; set; }
    }
}
