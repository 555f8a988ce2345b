namespace MelvoZa.MetaData
{
    /// <summary>
    /// The permission of a member (MemberType 1 user, 2 department, 3 group, 4 position) on a metadata type:
    /// PermData 1 none, 2 view, 4 edit.
    /// </summary>
    public class IEDoc2MetaTypePerm
    {
        public string PermId { get; set; }

        public string TypeId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public string MemberName { get; set; }

        public int PermData { get; set; }
    }

    public class EDoc2MetaTypePerm : IEDoc2MetaTypePerm
    {
    }
}
