namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// A permission of a member on a named object.
    /// </summary>
    public class PermissionEntry
    {
        public string AssignerId { get; set; }

        public string MemberId { get; set; }

        public PermissionMemberType MemberType { get; set; }

        public string ObjectId { get; set; }

        public string ObjectType { get; set; }

        public int PermissionValue { get; set; }

        /// <summary>
        /// The values of a permission that holds more than a number, as JSON (a speed limit's DownloadLimitVal and
        /// UploadLimitVal).
        /// </summary>
        public string PermissionStr { get; set; }
    }
}
