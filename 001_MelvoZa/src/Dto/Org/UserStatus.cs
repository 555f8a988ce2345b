namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The state of a user account.
    /// </summary>
    public enum UserStatus
    {
        Normal = 0,
        Lock = 1,
        Logoff = 2
    }
}
