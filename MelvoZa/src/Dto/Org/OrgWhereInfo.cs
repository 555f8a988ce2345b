namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A search of users by the numbers of their departments, groups and positions, their account, name or
    /// either, ordered by a field.
    /// </summary>
    public class OrgWhereInfo
    {
        public int[] DeptIds { get; set; }

        public int[] GroupIds { get; set; }

        public int[] PositionIds { get; set; }

        public string Account { get; set; }

        public string RealName { get; set; }

        /// <summary>
        /// Text the account or the name holds.
        /// </summary>
        public string SearchContent { get; set; }

        public string[] AllowTypes { get; set; }

        /// <summary>
        /// Also the users of the departments and positions below those named.
        /// </summary>
        public bool IsChild { get; set; }

        public bool IsLike { get; set; }

        public bool IsStartWith { get; set; }

        public string OrderBy { get; set; }

        public bool Descending { get; set; }

        public bool HideAdmin { get; set; }

        public bool DisplayExternalUser { get; set; }

        public UserStatus? Status { get; set; }
    }
}
