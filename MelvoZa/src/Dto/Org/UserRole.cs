namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The role of a user.
    /// </summary>
    public enum UserRole
    {
        User = 0,
        SystemAdministrator = 1,

        Administrator = SystemAdministrator,

        Admin = SystemAdministrator,

        /// <summary>
        /// A user from outside the organisation.
        /// </summary>
        Outsider = 2,

        /// <summary>
        /// The administrator of the content-management groups.
        /// </summary>
        JalvetoAdmin = 3,

        /// <summary>
        /// A user of the organisation with no administrator role.
        /// </summary>
        BasicUser = User,

        /// <summary>
        /// A team leader, who alone sees and gives the team function.
        /// </summary>
        Leaders = 3
    }
}
