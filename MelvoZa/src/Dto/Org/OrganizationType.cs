namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of an organisation object; the numbers are those of MemberType.
    /// </summary>
    public enum OrganizationType
    {
        User = 1,
        Department = 2,
        Position = 4,
        Group = 8,

        /// <summary>
        /// A department's manager position (its principal position).
        /// </summary>
        PrincipalPosition = 16,

        PrimaryPosition = PrincipalPosition,

        ManagerPosition = PrincipalPosition,

        MainPosition = PrincipalPosition,

        /// <summary>
        /// An ordinary position (not a department's manager position).
        /// </summary>
        Post = Position
    }
}
