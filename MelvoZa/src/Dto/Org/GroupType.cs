namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of a group.
    /// </summary>
    public enum GroupType
    {
        Normal = 0,
        SecurityAdministratorGroup = 1,
        Class = 2,
        Function = 3,
        RoleArea = 4,
        WcmArea = 5,
        Wcm_Manager = 6,

        /// <summary>
        /// The group that holds every user (Everyone).
        /// </summary>
        DuplicatedAll = 7
    }
}
