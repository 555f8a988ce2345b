namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One permission of a member on an organisation object.
    /// </summary>
    public class PermissionInfo
    {
        public string ObjectId { get; set; }

        public PermissionType ObjectType { get; set; }

        public string MemberId { get; set; }

        public string MemberName { get; set; }

        public MemberType MemberType { get; set; }

        /// <summary>
        /// The permission bits.
        /// </summary>
        public long Value { get; set; }

        public bool IsInherit { get; set; }
    }
}
