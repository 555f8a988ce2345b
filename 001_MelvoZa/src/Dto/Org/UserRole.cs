namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The role of a user.
    /// </summary>
    public enum UserRole
    {
        User = 0,
        SystemAdministrator = 1,
        Leaders = 2
    }
}
